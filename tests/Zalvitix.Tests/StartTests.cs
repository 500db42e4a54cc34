// The start: the player program itself, as `dotnet run --project player` runs it with typed lines.
using System.Diagnostics;
using System.IO;
using Xunit;

public class StartTests
{
    [Fact]
    public void PlayerStartsRunsFramesAnswersACommandAndQuits()
    {
        // player.dll is looked for in the folder of the assembly that holds Host, so the player
        // build must sit beside the test output.
        string dll = Path.Combine(Path.GetDirectoryName(typeof(Host).Assembly.Location), "player.dll");
        var start = new ProcessStartInfo("dotnet", "\"" + dll + "\"") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
        using Process p = Process.Start(start);
        p.StandardInput.Write("frames 30\nSet_UsePluto 1\nshow Global.IsPluto\nSet_UsePluto 0\nquit\nframes 1000000\n");
        // Standard output is read to its end before waiting, so the child cannot block on a full
        // output pipe while the wait runs.
        string output = p.StandardOutput.ReadToEnd();
        // Lines follow quit, yet the program must exit within two minutes with code 0.
        Assert.True(p.WaitForExit(120000));
        Assert.Equal(0, p.ExitCode);
        Assert.Contains("Global.IsPluto = True", output);
    }
}
