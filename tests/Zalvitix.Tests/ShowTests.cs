// Screen recording (Recorder over the VideoCapture stand-in and Debian's ffmpeg), camera
// flythrough routes (PegasusControl over the Pegasus stand-in), ShowCase, the banner, the effects the
// scene places, and the demo scripts' computations, driven with the player's lines and read back.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Evereal.VideoCapture;
using Maskable;
using Pegasus;
using Seldario.Utils;
using TMPro;
using UnityEngine;
using Xunit;

public class ShowTests
{
    static string Show(string path) => Player.Run("show " + path).Trim().Split('\n').Last().Split(" = ", 2)[1].Trim();

    static bool Near(Vector3 a, Vector3 b, float eps = 1e-3f) => Vector3.Distance(a, b) < eps;

    /// <summary>Three camera poses captured (P) between orbit drags, built into a route (B).</summary>
    static readonly string[] ThreePoseRoute = { "key P", "drag 900 500 1200 500", "key P", "drag 900 500 1200 700", "key P", "key B" };

    [Fact]
    public void RecordingWritesTheNamedVideoWithTheChosenSettings()
    {
        Recorder rec = Player.Get<Recorder>();
        string name = "clip_" + Guid.NewGuid().ToString("N").Substring(0, 6);
        string file = Path.Combine(Application.streamingAssetsPath, "Recorder", name + ".mp4");
        try
        {
            string output = Player.Run("click Recorder.UI_SetRecordResolution 0", "click Recorder.UI_SetRecordFrameRate 1", "click Recorder.UI_SetRecordBitrate 0",
                "click Recorder.UI_SetSavePath 2", "set VideoFileName " + name, "click Recorder.UI_CheckFFmpeg");
            var clock = Stopwatch.StartNew();
            output += Player.Run("click Recorder.UI_StartRecording", "wait 1.5");
            double recorded = clock.Elapsed.TotalSeconds;
            output += Player.Run("click Recorder.UI_StartRecording");
            // The bitrate notification tells the bitrate chosen, and the typed name reaches the video file.
            Assert.Contains("800kbps", output);
            Assert.Contains("video saved to " + file, output);
            // The video lasts as long as the recording ran, whatever the frames run meanwhile.
            using Process probe = Process.Start(new ProcessStartInfo("ffprobe", "-v error -show_entries format=duration -of csv=p=0 \"" + file + "\"") { RedirectStandardOutput = true });
            Assert.Equal(recorded, double.Parse(probe.StandardOutput.ReadToEnd(), CultureInfo.InvariantCulture), 0.2);
            VideoCapture vc = rec.GetComponent<VideoCapture>();
            Assert.Equal((854, 480, 20, 800), (vc.frameWidth, vc.frameHeight, vc.frameRate, vc.bitrate));
            Assert.False(rec.NoFFmpegTip.activeSelf);
        }
        finally
        {
            if (rec.GetComponent<VideoCapture>().isCapturing) Player.Run("click Recorder.UI_StartRecording");
            Player.Run("click Recorder.UI_SetRecordResolution 4", "click Recorder.UI_SetRecordFrameRate 3", "click Recorder.UI_SetRecordBitrate 3");
            File.Delete(file);
        }
    }

    [Fact]
    public void RouteIsSavedReloadedAfterResetAndPlayed()
    {
        PegasusControl pc = Player.Get<PegasusControl>();
        string data = Path.Combine(Application.streamingAssetsPath, "DirectorData.json");
        string shipped = File.ReadAllText(data);
        try
        {
            // Backspace first: R, P and B must work again once the capture is put back.
            Player.Run("key Backspace", "key R");
            Player.Run(ThreePoseRoute);
            PegasusManager built = pc.pegasusManagerList.Single();
            built.m_autoRollMaxSpeed = 3f;
            foreach (PegasusPoi p in built.m_poiList) p.m_startSpeed = 60f;
            Vector3[] poses = built.m_poiList.Select(p => p.transform.position).ToArray();
            Player.Run("key M", "key Backspace", "frames 1", "click PegasusControl.LoadPegasusManagerFromManager");
            PegasusManager loaded = pc.pegasusManagerList.Single();
            Assert.NotSame(built, loaded);
            Assert.All(poses.Zip(loaded.m_poiList, (a, p) => Near(a, p.transform.position)), Assert.True);
            // The roll speed goes back where it was saved from; the route speed keeps its default.
            Assert.Equal((3f, 8f), (loaded.m_autoRollMaxSpeed, loaded.m_speed));
            Player.Run("click PegasusControl.Play");
            Player.Until(() => loaded.m_currentState == PegasusConstants.FlythroughState.Stopped);
            Assert.True(Near(Camera.main.transform.position, poses.Last()));
            // No routes save as an empty list that loads again.
            Player.Run("key Backspace", "key M");
            Assert.DoesNotContain("Exception", Player.Run("click PegasusControl.LoadPegasusManagerFromManager"));
            Assert.Empty(pc.pegasusManagerList);
        }
        finally
        {
            File.WriteAllText(data, shipped);
            Player.Run("key Backspace", "frames 1");
        }
    }

    [Fact]
    public void PathDropdownTipsAndPoiHandlersFollowTheSelectedRoute()
    {
        PegasusControl pc = Player.Get<PegasusControl>();
        try
        {
            Player.Run("key Backspace", "key R");
            Player.Run(ThreePoseRoute);
            Player.Run(new[] { "key R" }.Concat(ThreePoseRoute.Skip(1)).ToArray());
            Assert.Equal(2, pc.dropDown.options.Count);
            // Option i is route i.
            Player.Run("set PegasusControl.dropDown 1");
            Assert.Same(pc.pegasusManagerList[1], pc.selectedPegasusManager);
            Player.Run("set PegasusControl.dropDown 0");
            PegasusManager route = pc.pegasusManagerList[0];
            Assert.Same(route, pc.selectedPegasusManager);
            // Each tip stands on the path and faces the next point along it.
            Player.Run("frames 2");
            foreach (GameObject tip in pc.tipList)
            {
                int i = Array.IndexOf(pc.pathTipPosList, tip.transform.position);
                Assert.True(Near(tip.transform.forward, (pc.pathTipPosList[i + 1] - pc.pathTipPosList[i]).normalized));
            }
            // The POI slider moves the camera to the POI; deleting it leaves the route without it.
            PegasusPoi poi = route.m_poiList[1];
            Player.Run("set PegasusControl.slider 0", "set PegasusControl.slider 1");
            Assert.True(Near(Camera.main.transform.position, poi.transform.position));
            Player.Run("click PegasusControl.DeleteCurrentPoi", "frames 1");
            Assert.Equal(2, route.m_poiList.Count);
            Assert.DoesNotContain(poi, route.m_poiList);
            Assert.Equal(1f, pc.slider.maxValue);
            Player.Run("click PegasusControl.AddPoiBefore_Afterp_CurrentPoi after");
            Assert.Equal(3, route.m_poiList.Count);
            // The scrubber moves along the route; deleting the route drops its option.
            Player.Run("set PegasusControl.scrubberSlider 0", "set PegasusControl.scrubberSlider 1");
            Assert.True(Near(Camera.main.transform.position, route.m_poiList.Last().transform.position));
            Player.Run("click PegasusControl.DeleteCurrentPegasusManager");
            Assert.Equal(1, pc.dropDown.options.Count);
            Assert.DoesNotContain(route, pc.pegasusManagerList);
        }
        finally { Player.Run("key Backspace", "frames 1"); }
    }

    [Fact]
    public void ShowCaseClicksStepTheShownChildAndTheBannerTakesTextSizeAndColour()
    {
        Transform cases = Player.Get<ShowCase>().transform;
        int Shown() => Enumerable.Range(0, cases.childCount).Single(i => cases.GetChild(i).gameObject.activeSelf);
        Player.Run("set ShowCase.index 0", "frames 1");
        Assert.Equal(0, Shown());
        Player.Run("drag 100 100 100 100 0");
        Assert.Equal(1, Shown());
        Player.Run("drag 100 100 100 100 1");
        Assert.Equal(0, Shown());

        TextMeshProUGUI banner = Player.Get<BannerController>().BannerText;
        Player.Run("set BannerInput Welcome to LiDAR", "set BannerSize 48", "set BannerColor 1");
        Assert.Equal(("Welcome to LiDAR", 48f, Color.red), (banner.text, banner.fontSize, banner.color));
    }

    [Fact]
    public void SceneEffectsTurnMirrorAndShadeTheirObjectsAndTheListenerHearsItsSelection()
    {
        Transform rot = Player.Get<Rotator>().transform, cam = Camera.main.transform;
        Quaternion before = rot.rotation;
        // Snow and dissolve on a new object: each frame shows the value for the time run before it.
        var fx = new GameObject("Effects", typeof(MeshRenderer), typeof(U10PS_SnowOverTime), typeof(U10PS_DissolveOverTime));
        fx.GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
        Player.Run("frames 1");
        float start = Time.time - Time.deltaTime;
        Player.Run("wait 0.2");
        float t = Time.time - Time.deltaTime - start;
        Assert.True(Quaternion.Angle(before, rot.rotation) > 0.05f);
        Transform look = Player.Get<AlwaysLookAt>().transform;
        Assert.True(Near(look.forward, (cam.position - look.position).normalized));
        Vector3 probe = Player.Get<LOGO_RefelectionProbe>().transform.position;
        Assert.True(Near(probe, new Vector3(cam.position.x, -cam.position.y, cam.position.z)));
        Material shaded = fx.GetComponent<MeshRenderer>().sharedMaterial;
        Assert.Equal((Mathf.Sin(4.71f + 0.6f * t) + 1) / 2, shaded.GetFloat("_SnowAmount"), 1e-3f);
        Assert.Equal(Mathf.Sin(0.5f * t), shaded.GetFloat("_Cutoff"), 1e-3f);
        UnityEngine.Object.Destroy(fx);
        try
        {
            Player.Run("select MyRTEditorEventListener");
            Assert.Equal("True", Show("MyRTEditorEventListener.Selected"));
            Player.Run("select Rotator");
            Assert.Equal("False", Show("MyRTEditorEventListener.Selected"));
        }
        finally { Player.Run("select"); }
    }

    [Fact]
    public void DemoScriptsBuildTheirMeshesParticlesTrianglesSpringsAndChains()
    {
        var cube = new GameObject("WireCube", typeof(MeshFilter), typeof(WireframeCubeGen));
        var cloud = new GameObject("Cloud", typeof(ParticleSystem));
        cloud.AddComponent<GeneratePointCloud>().PS = cloud.GetComponent<ParticleSystem>();
        Player.Run("frames 1");
        try
        {
            // 12 distinct edges of the cube, each 2 long.
            Mesh mesh = cube.GetComponent<MeshFilter>().sharedMesh;
            int[] ix = mesh.GetIndices(0);
            var edges = Enumerable.Range(0, 12).Select(e => (Math.Min(ix[2 * e], ix[2 * e + 1]), Math.Max(ix[2 * e], ix[2 * e + 1]))).ToList();
            Assert.Equal(12, edges.Distinct().Count());
            Assert.All(edges, e => Assert.Equal(2f, Vector3.Distance(mesh.vertices[e.Item1], mesh.vertices[e.Item2]), 4));
            // 255 points up the diagonal in a grey ramp.
            var ps = new ParticleSystem.Particle[300];
            Assert.Equal(255, cloud.GetComponent<ParticleSystem>().GetParticles(ps));
            Assert.True(Near(ps[50].position, Vector3.one));
            Assert.Equal(254f / 255f, ((Color)ps[254].startColor).r, 3);
        }
        finally { UnityEngine.Object.Destroy(cube); UnityEngine.Object.Destroy(cloud); }

        // An L-shaped hexagon (area 3) in 4 triangles that cover it, wound clockwise.
        Vector2[] l = { new Vector2(0, 0), new Vector2(2, 0), new Vector2(2, 1), new Vector2(1, 1), new Vector2(1, 2), new Vector2(0, 2) };
        int[] tri = new Triangulator(l).Triangulate();
        Assert.Equal(12, tri.Length);
        float[] areas = Enumerable.Range(0, 4).Select(t => Cross(l[tri[3 * t]], l[tri[3 * t + 1]], l[tri[3 * t + 2]]) / 2f).ToArray();
        Assert.All(areas, a => Assert.True(a < 0f));
        Assert.Equal(-3f, areas.Sum(), 4);

        // The implicit spring step of the worked example, and a spring stepping toward its target in a 50 ms frame.
        EngineLoop.Frame(0.05f);
        float x = 0f, v = 0f;
        new GameObjectUtils().Spring(ref x, ref v, 1f, 1f, 1f, 1f);
        Assert.Equal((0.25f, 0.25f), (x, v));
        foreach (Springs.ParameterMode mode in Enum.GetValues(typeof(Springs.ParameterMode)))
        {
            var spring = new FloatSpring();
            float s = new Springs { type = mode }.UpdateSpring(ref spring, 1f);
            Assert.InRange(s, 0.01f, 1f);
        }
        Assert.Equal(new Color(2f, -1f, 0.5f, 0.25f), new Vector4(2f, -1f, 0.5f, 0.25f).ToColor());

        // The lowest order is asked first; a decline passes on to the next; all declining gives null.
        Material a = new Material((Shader)null), b = new Material((Shader)null);
        var chain = new MaterialReplacerChain(new[] { new Replacer(5, b), new Replacer(1, null) }, new Replacer(3, a));
        Assert.Equal((1, a), (chain.order, chain.Replace(null)));
        Assert.Null(new MaterialReplacerChain(new IMaterialReplacer[0], new Replacer(0, null)).Replace(null));
    }

    static float Cross(Vector2 a, Vector2 b, Vector2 c) => (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);

    class Replacer : IMaterialReplacer
    {
        readonly Material result;
        public Replacer(int order, Material result) { this.order = order; this.result = result; }
        public int order { get; }
        public Material Replace(Material material) => result;
    }
}
