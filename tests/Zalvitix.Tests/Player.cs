// Runs the player's own host in the test process: the scene is built once by the player's
// SceneBuilder, and each test drives it with the lines a user would type, reading back the output.
using System;
using System.IO;
using Draverix;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Player
{
    static Host host;

    public static Host Host
    {
        get
        {
            if (host == null)
            {
                host = new Host { FrameSeconds = 0f };
                host.Start();
                // The start ends in coroutines (the saved settings are taken after 0.3 s): frames run until it has.
                while (Time.time < 2f) host.Frames(1);
            }
            return host;
        }
    }

    /// <summary>Runs the lines (as the player reads them) and returns what was printed.</summary>
    public static string Run(params string[] lines)
    {
        Host h = Host;
        var output = new StringWriter();
        TextWriter old = Console.Out;
        Console.SetOut(TextWriter.Synchronized(output));
        h.Out = Console.Out;
        try
        {
            foreach (string line in lines) h.Execute(line);
        }
        finally
        {
            Console.SetOut(old);
            h.Out = old;
        }
        return output.ToString();
    }

    /// <summary>Runs frames until the condition holds (at most 10 s of real time); returns what was printed (kept in printed
    /// as it comes, if given).</summary>
    public static string Until(Func<bool> done, System.Text.StringBuilder printed = null, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0)
    {
        printed ??= new System.Text.StringBuilder();
        DateTime end = DateTime.UtcNow.AddSeconds(10);
        while (!done() && DateTime.UtcNow < end) printed.Append(Run("frames 1"));
        Assert.True(done(), "not done by line " + line);
        return printed.ToString();
    }

    /// <summary>The scene's component of a type.</summary>
    public static T Get<T>() where T : UnityEngine.Component => Host.Scene.Get<T>();

    /// <summary>A frame as ws_script hands it on (16 bytes a point: x, y, z, a fourth float, and 4 extra
    /// ints a point: channel, scan line, index, ROI), then one frame run; the mesh instance it filled.</summary>
    public static PointsMeshInstance Feed(Vector3[] pts, int topic = 1, int[] refl = null, int[] extra = null, PointAttributes pa = null, int frameIndex = 7)
    {
        var bytes = new byte[pts.Length * 16];
        for (int i = 0; i < pts.Length; i++) Buffer.BlockCopy(new[] { pts[i].x, pts[i].y, pts[i].z }, 0, bytes, i * 16, 12);
        pa ??= new PointAttributes(pts.Length) { upperLimit = 0 };
        PointCloud.Instance.LoadMeshFromWSWithTopic(bytes, bytes.Length, extra, extra?.Length ?? 0, topic, 0, frameIndex, refl ?? new int[pts.Length], extra != null, pa, 0);
        Host.Frames(1);
        return PointCloud.Instance.CurrentFramePMI;
    }

    /// <summary>A new empty folder for a test's files.</summary>
    public static string TempDir(string name)
    {
        string dir = Path.Combine(Path.GetTempPath(), "zalvitix-tests", name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
        Directory.CreateDirectory(dir);
        return dir;
    }
}
