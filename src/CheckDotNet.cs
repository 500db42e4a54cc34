/*
 * Checks for .NET by launching the dotnet command with --version and logging the outcome to the
 * Unity console, either from the component's context menu or through the static CheckDNet.
 */
using System;
using System.Diagnostics;
using UnityEngine;

public class CheckDotNet : MonoBehaviour
{
    void Start()
    {
        
    }

    [ContextMenu("DotNetCheck")]
    private void CheckDNetFromMenu()
    {
        CheckDNet();
    }

    public static void CheckDNet()
    {
        if (!IsDotNetInstalled())
        {
            UnityEngine.Debug.LogError(".NET is not installed on this system.");
            return;
        }
        else
        {
            UnityEngine.Debug.Log(".NET is installed on this system.");
        }
    }



    private static bool IsDotNetInstalled()
    {
        try
        {
            using (Process process = new Process())
            {
                process.StartInfo.FileName = "dotnet";
                process.StartInfo.Arguments = "--version";
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;

                process.Start();

                // Standard output is read to the end before WaitForExit, so a full output pipe
                // cannot keep the child process from exiting.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();

                // A failed start, such as no dotnet executable on the PATH, throws into the catch;
                // that case and a non-zero exit code both return false.
                if (process.ExitCode == 0)
                {
                    UnityEngine.Debug.Log(".NET version: " + output.Trim());
                    return true;
                }
            }
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError("Error checking .NET installation: " + ex.Message);
        }

        return false;
    }
}
