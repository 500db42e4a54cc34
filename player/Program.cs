// The start. Unity is the host that loads these scripts; here this short program does its part:
// builds the scene (SceneBuilder), runs the frame loop and turns typed lines into what a user's
// clicks, keys and terminal commands would do (Host).
using System;
using System.IO;
using System.Linq;

static class Program
{
    static readonly string[] DataFiles = { ".csv", ".pcd", ".pcap", ".beltarix_pc", ".beltarix_pc_xyz", ".bag", ".record" };

    static int Main(string[] args)
    {
        // A data file as first argument is for the program itself (LocalDataPlayer.DoByCommandLine);
        // any other argument is a script of host lines.
        string script = args.FirstOrDefault(a => !DataFiles.Contains(Path.GetExtension(a)));
        TextReader input = script != null ? File.OpenText(script) : Console.In;
        var host = new Host();
        host.Start();
        host.Run(input);
        return 0;
    }
}
