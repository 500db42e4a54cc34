// Stand-in for smaller parts of the Unity engine and its packages: Resources (text assets read from a
// "Resources" folder beside the host's build output), TextAsset, SystemInfo (this machine's values;
// no GPU: a stand-in renderer), ParticleSystem (keeps its particles, does not simulate them),
// Animator (keeps its state and parameters, plays no clips), UnityEngine.Video's VideoPlayer (a
// player state, no decoding), UnityEngine.Profiling's Profiler (memory figures of this process),
// the post-processing package's PostProcessLayer and the standard assets' Bloom (settings only:
// the renderer is not rebuilt). Unity is not on this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public byte[] bytes => (byte[])m_Bytes.Clone();
        public string text => new StreamReader(new MemoryStream(m_Bytes), System.Text.Encoding.UTF8, true).ReadToEnd();
        public override string ToString() => text;
    }

    public static class Resources
    {
        /// <summary>A TextAsset from the file Resources/path.* beside the build output, else null.</summary>
        public static Object Load(string path)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").Concat(Directory.GetFiles(dir, Path.GetFileName(path))).FirstOrDefault() : null;
            return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
        }
        /// <summary>A TextAsset as Load gives it; any other asset type: a blank one (no art here).</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T).IsAssignableFrom(typeof(TextAsset))) return Load(path) as T;
            var blank = (T)Activator.CreateInstance(typeof(T), true);
            blank.name = Path.GetFileName(path);
            return blank;
        }
    }

    public enum BatteryStatus { Unknown, Charging, Discharging, NotCharging, Full }

    public static class SystemInfo
    {
        static string CpuInfo(string key) => File.Exists("/proc/cpuinfo")
            ? File.ReadLines("/proc/cpuinfo").Where(l => l.StartsWith(key)).Select(l => l.Substring(l.IndexOf(':') + 1).Trim()).FirstOrDefault() : null;
        static string Read(string file) => File.Exists(file) ? File.ReadAllText(file).Trim() : null;

        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static string deviceModel => Read("/sys/devices/virtual/dmi/id/product_name") ?? "n/a";
        public static string processorType => CpuInfo("model name") ?? Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER") ?? RuntimeInformation.ProcessArchitecture.ToString();
        public static int processorCount => Environment.ProcessorCount;
        /// <summary>In MHz; 0 when the system does not tell.</summary>
        public static int processorFrequency
        {
            get
            {
                if (float.TryParse(CpuInfo("cpu MHz"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float mhz)) return (int)mhz;
                return int.TryParse(Read("/sys/devices/system/cpu/cpu0/cpufreq/cpuinfo_max_freq"), out int khz) ? khz / 1000 : 0;
            }
        }
        /// <summary>In MB: the memory this process may use (the machine's, or its container's limit).</summary>
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static string graphicsDeviceName => "Stand-in renderer";
        public static string graphicsDeviceVendor => "n/a";
        public static string graphicsDeviceVersion => "n/a";
        public static int graphicsDeviceID => 0;
        public static int graphicsMemorySize => 0;
        public static Rendering.GraphicsDeviceType graphicsDeviceType => Rendering.GraphicsDeviceType.Null;
        /// <summary>0..1, or -1 without a battery.</summary>
        public static float batteryLevel => int.TryParse(Read("/sys/class/power_supply/BAT0/capacity"), out int p) ? p / 100f : -1f;
        public static BatteryStatus batteryStatus => Enum.TryParse(Read("/sys/class/power_supply/BAT0/status")?.Replace(" ", ""), true, out BatteryStatus s) ? s : BatteryStatus.Unknown;
    }

    public sealed class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
            public Color32 startColor { get; set; }
            public float startSize { get; set; }
            public float remainingLifetime { get; set; }
        }
        public struct MinMaxCurve
        {
            public float constant { get; set; }
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
        /// <summary>The main settings, writing through to the system as Unity's module does.</summary>
        public struct MainModule
        {
            readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem system) { m_System = system; }
            public MinMaxCurve startSpeed { get => m_System.m_StartSpeed; set => m_System.m_StartSpeed = value; }
            public MinMaxCurve startLifetime { get => m_System.m_StartLifetime; set => m_System.m_StartLifetime = value; }
            public int maxParticles { get => m_System.m_MaxParticles; set => m_System.m_MaxParticles = Mathf.Max(0, value); }
        }

        MinMaxCurve m_StartSpeed = 5f, m_StartLifetime = 5f;
        int m_MaxParticles = 1000;
        List<Particle> m_Particles = new List<Particle>();
        public MainModule main => new MainModule(this);
        /// <summary>Adds particles at the system's origin, white, size 1, up to maxParticles.</summary>
        public void Emit(int count)
        {
            for (int i = 0; i < count && m_Particles.Count < m_MaxParticles; i++)
                m_Particles.Add(new Particle { startColor = Color.white, startSize = 1f, remainingLifetime = m_StartLifetime.constant });
        }
        public int GetParticles(Particle[] particles)
        {
            int n = Mathf.Min(particles.Length, m_Particles.Count);
            m_Particles.CopyTo(0, particles, 0, n);
            return n;
        }
        public void SetParticles(Particle[] particles, int size) => m_Particles = particles.Take(Mathf.Min(size, m_MaxParticles)).ToList();
    }

    public struct AnimatorStateInfo
    {
        readonly string m_Name;
        internal AnimatorStateInfo(string name) { m_Name = name; }
    }

    /// <summary>Keeps the state played and the parameters set; no clips are played.</summary>
    public class Animator : Behaviour
    {
        List<(string name, object value)> m_Params = new List<(string, object)>();
        string m_State = "";
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => m_State = stateName;
        void Set(string name, object value) { m_Params.RemoveAll(p => p.name == name); m_Params.Add((name, value)); }
        T Get<T>(string name) { foreach (var p in m_Params) if (p.name == name && p.value is T v) return v; return default; }
        public void SetBool(string name, bool value) => Set(name, value);
        public void SetFloat(string name, float value) => Set(name, value);
        public float GetFloat(string name) => Get<float>(name);
        public void SetInteger(string name, int value) => Set(name, value);
        public int GetInteger(string name) => Get<int>(name);
    }
}

namespace UnityEngine.Video
{
    /// <summary>A player state only: nothing is decoded.</summary>
    public sealed class VideoPlayer : Behaviour
    {
        public string url { get; set; }
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Pause() => isPlaying = false;
        public void Stop() => isPlaying = false;
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
    }
}

namespace UnityEngine.Rendering.PostProcessing
{
    public sealed class PostProcessLayer : MonoBehaviour
    {
        public enum Antialiasing { None, FastApproximateAntialiasing, SubpixelMorphologicalAntialiasing, TemporalAntialiasing }
        public Antialiasing antialiasingMode = Antialiasing.None;
    }
}

namespace UnityStandardAssets.ImageEffects
{
    /// <summary>The standard assets' bloom effect on the main camera: only switched on and off here.</summary>
    public class Bloom : UnityEngine.MonoBehaviour { }
}
