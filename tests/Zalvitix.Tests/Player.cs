// Runs the player's own host in the test process: the scene is built once by the player's
// SceneBuilder, and each test drives it with the lines a user would type, reading back the output.
using System;
using System.IO;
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

    /// <summary>The scene's component of a type.</summary>
    public static T Get<T>() where T : UnityEngine.Component => Host.Scene.Get<T>();

    /// <summary>A new empty folder for a test's files.</summary>
    public static string TempDir(string name)
    {
        string dir = Path.Combine(Path.GetTempPath(), "zalvitix-tests", name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
        Directory.CreateDirectory(dir);
        return dir;
    }
}
