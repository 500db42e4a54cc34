/*
 * Installs the app's native plugin files on macOS by running shell commands through bash with
 * sudo. Start records the process architecture, whether the target library folder exists, and a
 * stored password that is kept only when RecordPcap accepts it, and then destroys its own
 * GameObject. UI_CopyPlugin uses that state: it creates the folder when needed, then copies the
 * arm or x64 folder from StreamingAssets and clears the quarantine attribute. Sudo gets the
 * password through standard input.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Diagnostics;
using System.IO;
using System.Text;
using System;
public class MacTerminal : MonoBehaviour
{
    void Start()
    {
        // Lower-cased architecture name such as "arm64" or "x64"; UI_CopyPlugin matches it by
        // substring.
        cpuType = System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString().ToLower();
        sysDirectory = "/usr/local/lib";
        // 0 means the folder already exists and 1 means it is missing; only 1 lets UI_CopyPlugin
        // try to create it.
        comparisonResult = Directory.Exists(sysDirectory) ? 0 : 1;
        // Cleared first so that a missing key or a rejected password both leave it empty.
        Global.Instance.UserPW = "";
        if (PlayerPrefs.HasKey("rootpwd"))
        {
            Global.Instance.UserPW = PlayerPrefs.GetString("rootpwd");
            if (!RecordPcap.Instance.CheckPasswordIsWright())
            {
                Global.Instance.UserPW = "";
            }
        }
        // Runs only after Global has been filled in, so the password state outlives this object.
        Destroy(gameObject);
    }
    public IEnumerator LaterShowWindow()
    {
        // Short delay before Global's password prompt is shown.
        yield return new WaitForSeconds(0.3f);
        Global.Instance.PW_GetUserPassword();
    }
    int comparisonResult;
    string cpuType;
    string sysDirectory;
    /// <summary>
    /// One Process object runs every command. sudo -S reads the password from standard input, so it
    /// is written there and the stream is closed before output is read.
    /// </summary>
    public void UI_CopyPlugin()
    {
        Process process1 = new Process();
        process1.StartInfo.FileName = "/bin/bash";

        if (comparisonResult > 0)
        {
            // Checked again because the result from Start may be out of date.
            if (!Directory.Exists("/usr/local/lib"))
            {
                process1.StartInfo.Arguments = "-c \"" + "sudo -S mkdir /usr/local/lib" + "\"";
                process1.StartInfo.UseShellExecute = false;
                process1.StartInfo.RedirectStandardOutput = true;
                process1.StartInfo.RedirectStandardInput = true;
                process1.Start();
                process1.StandardInput.WriteLine(Global.Instance.UserPW);
                process1.StandardInput.Close();
                // ReadToEnd returns only when the command closes its output, so the next command
                // starts after this one has finished.
                process1.StandardOutput.ReadToEnd();
            }
        }

        // "arm64" contains "arm". An architecture that matches neither branch copies nothing.
        if (cpuType.Trim().Contains("arm"))
        {
            //先申请读写权限，否则可能没有复制权限
            string path = Application.streamingAssetsPath + "/arm";
            // The path is quoted but the glob is not, so the folder's contents are copied rather
            // than the folder itself.
            process1.StartInfo.Arguments = "-c \"" + "sudo -S cp -R '" + path + "'/* " + sysDirectory + ";" + "sudo xattr -d com.apple.quarantine " + sysDirectory + "/*" + "\"";
            process1.StartInfo.UseShellExecute = false;
            process1.StartInfo.RedirectStandardOutput = true;
            process1.StartInfo.RedirectStandardInput = true;
            process1.Start();
            process1.StandardInput.WriteLine(Global.Instance.UserPW);
            process1.StandardInput.Close();
            process1.StandardOutput.ReadToEnd();
        }
        else if (cpuType.Trim().Contains("x64"))
        {
            string path = Application.streamingAssetsPath + "/x64";
            process1.StartInfo.Arguments = "-c \"" + "sudo -S cp -R '" + path + "'/* " + sysDirectory + ";" + "sudo xattr -d com.apple.quarantine " + sysDirectory + "/*" + "\"";
            process1.StartInfo.UseShellExecute = false;
            process1.StartInfo.RedirectStandardOutput = true;
            process1.StartInfo.RedirectStandardInput = true;
            process1.Start();
            process1.StandardInput.WriteLine(Global.Instance.UserPW);
            process1.StandardInput.Close();
            process1.StandardOutput.ReadToEnd();
        }
        process1.WaitForExit();
    }

    [ContextMenu("Hierarchy")]
    public void GetAllSceneObjectsWithInactive()
    {
    }
}
