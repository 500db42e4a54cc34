/*
 * Console commands registered with CommandTerminal through RegisterCommand attributes. Each static
 * handler reads its typed arguments, range-checks them where needed, and forwards the value to a
 * singleton such as EditionController.Instance, Global.Instance or LocalDataController.Instance,
 * logging rejections to the Terminal. Chat joins its words into one prompt and posts it through
 * OpenAIClient.Instance, but only after Chat_GetPermission has stored an API key. That command
 * derives an AES key from the typed password, runs a decryption with it, and keeps the result only
 * if it contains an expected marker.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Profiling;
using CommandTerminal;
using System.IO;

public class RegisterMyCommand : MonoBehaviour
{
    [RegisterCommand(Name = "Set_Complexity", Help = "Switch system complexity level", MinArgCount = 1, MaxArgCount = 1)]
    public static void CommandSwitchComplexity(CommandArg[] args)
    {
        int mode = args[0].Int;
        // Levels 0 through 3 are valid; for example 4 is rejected with a log and the current level
        // is kept.
        if (mode < 0 || mode > 3)
        {
            Terminal.Log("Invalid complexity index. Must be between 0 and 3.");
        }
        else
        {
            EditionController.Instance.UISwitchComplexity(mode);
        }
    }

    [RegisterCommand(Name = "Set_UsePluto", Help = "Switch to Pluto Data mode, which is currently only available for the Pluto project and only works for playback in the Bag data format.", MinArgCount = 1, MaxArgCount = 1)]
    public static void CommandUsePluto(CommandArg[] args)
    {
        bool enable = args[0].Bool;
        // No check is made: the parsed boolean is written straight to the global flag.
        Global.Instance.IsPluto = enable;
    }

    [RegisterCommand(Name = "Set_BBoxWireframeHDR", Help = "Adjust the HDR intensity of the wireframe in the bounding box, must be between 0 and 5.", MinArgCount = 1, MaxArgCount = 1)]
    public static void CommandSetBBoxWireframeHDR(CommandArg[] args)
    {
        float hdr = args[0].Float;
        // Both bounds are inclusive, so 0 and 5 are accepted, while 5.1 is rejected and the
        // previous intensity stays.
        if (hdr < 0 || hdr > 5)
        {
            Terminal.Log("Invalid value. Must be between 0 and 5.");
        }
        else
        {
            Global.Instance.BBoxWireframeHDR = hdr;
        }
    }

    [RegisterCommand(Name = "Set_UntrackedBBoxHDR", Help = "Adjust the HDR intensity of objects that are not successfully tracked by the algorithm, must be between 0 and 5.", MinArgCount = 1, MaxArgCount = 1)]
    public static void CommandUntrackedBBoxHDR(CommandArg[] args)
    {
        float hdr = args[0].Float;
        // Same inclusive 0 to 5 rule as the wireframe setting.
        if (hdr < 0 || hdr > 5)
        {
            Terminal.Log("Invalid value. Must be between 0 and 5.");
        }
        else
        {
            Global.Instance.UntrackedBBoxHDR = hdr;
        }
    }

    [RegisterCommand(Name = "Set_AIFunctions", Help = "Switch on/off AI releated functions.", MinArgCount = 1, MaxArgCount = 1)]
    public static void CommandAIFunctions(CommandArg[] args)
    {
        bool enable = args[0].Bool;
        EditionController.Instance.SwitchIndependentItems_AI(enable);
    }

    [RegisterCommand(Name = "Set_MarketingFunctions", Help = "Switch on/off Marketing releated functions.", MinArgCount = 1, MaxArgCount = 1)]
    public static void CommandMarketingFunctions(CommandArg[] args)
    {
        bool enable = args[0].Bool;
        EditionController.Instance.SwitchIndependentItems_Marketing(enable);
    }

    [RegisterCommand(Name = "Set_DoNotResetPose", Help = "Set pose reset on/off when change local data player file.", MinArgCount = 1, MaxArgCount = 1)]
    public static void CommandDoNotResetPose(CommandArg[] args)
    {
        bool enable = args[0].Bool;
        LocalDataController.Instance.DoNotResetPose = enable;
    }

    [RegisterCommand(Name = "Set_CameraFusionTask", Help = "Manually initialize the necessary preset functions for the camera point cloud fusion function.", MinArgCount = 1, MaxArgCount = 1)]
    public static void CommandCameraFusionTask(CommandArg[] args)
    {
        bool enable = args[0].Bool;
        CamViewConfig.Instance.InitializeCVC();
    }

    [RegisterCommand(Name = "Get_CurrentPoints", Help = "Get all points which metaview received in current frame", MinArgCount = 0, MaxArgCount = 0)]
    public static void CommandGetCurrentPoints(CommandArg[] args)
    {
        // Takes no arguments and leaves saving the current frame's data to SavePMIAsCSV.
        PointCloud.Instance.CurrentFramePMI.SavePMIAsCSV();
    }

    [RegisterCommand(Name = "Admin_ClearPlayerPrefs", Help = "Force delete all PlayerPrefs, don't touch it if you don't know how it work!", MaxArgCount = 0)]
    public static void CommandClearPlayerPrefs(CommandArg[] args)
    {
        // Deletes every PlayerPrefs key, so any setting stored there falls back to its default the
        // next time it is read.
        PlayerPrefs.DeleteAll();
        Terminal.Log("All PlayerPrefs cleared.");
    }

    [RegisterCommand(Name = "Admin_RecordSDKLog", Help = "Start recording LiDAR SDK log", MinArgCount = 1, MaxArgCount = 1)]
    public static void CommandRecordSDKLog(CommandArg[] args)
    {
        int log_state = args[0].Int;
        // Only 0 and 1 are accepted: 0 turns SDK logging off and 1 turns it on.
        if (log_state != 0 && log_state != 1)
        {
            Terminal.Log("Invalid SDKLog value. Must be between 0 or 1.");
        }
        else
        {
            Global.Instance.Advanced_SDKLog(log_state == 0 ? false : true);
        } 
    }

    [RegisterCommand(Name = "Admin_GetUIHierarchy", Help = "Get UI Hierarchy which you click", MaxArgCount = 0)]
    public static void CommandGetUIHierarchy(CommandArg[] args)
    {
        // Each call flips the flag, so running the command twice restores the earlier state; the
        // log shows the new value.
        AdminTools.Instance.EnableGetUIHierarchy = !AdminTools.Instance.EnableGetUIHierarchy;
        Terminal.Log("Enable Get UI Hierarchy " + AdminTools.Instance.EnableGetUIHierarchy);
    }

    [RegisterCommand(Name = "Chat", Help = "Chat with metaview", MinArgCount = 1, MaxArgCount = 100)]
    public static void CommandChat(CommandArg[] args)
    {
        // Rebuilds the sentence from up to 100 arguments with single spaces between them; for
        // example "hello" and "there" give "hello there".
        string inputString = "";
        for (int i = 0; i < args.Length; i++)
        {
            inputString += (i > 0 ? " " : "") + args[i].String;
        }
        // The key stays empty until Chat_GetPermission stores one, so chat is refused until then.
        if (string.IsNullOrEmpty(OpenAIClient.Instance.apiKey))
        {
            Terminal.Log("No permission to use chat with metaview");
            return;
        }
        // OnResponseReceived is passed as the callback that receives the reply text.
        OpenAIClient.Instance.PostMsg(inputString, OnResponseReceived);
    }
    private static void OnResponseReceived(string response)
    {
        // Appends the client's stopwatch elapsed time in seconds, read when the reply is logged.
        Terminal.Log("Metaview: " + response + " (回复用时" + OpenAIClient.Instance.stopwatch.Elapsed.TotalSeconds + "s)");
    }

    [RegisterCommand(Name = "Chat_GetPermission", Help = "Enter a string that every employee should know to get permission", MinArgCount = 1, MaxArgCount = 1)]
    public static void CommandChatGetPermission(CommandArg[] args)
    {
        // The typed password serves only as key material; the result is the decrypted text, or
        // DecryptKeyA's fallback message if decryption throws.
        string input = DecryptKeyA(args[0].String);
        // Only text containing the marker is stored as the API key; anything else leaves apiKey
        // unchanged.
        if (input.Contains("KEY_MARKER_PLACEHOLDER"))
        {
            OpenAIClient.Instance.apiKey = input;
            Terminal.Log("Chat with metaview get permission success!");
        }
        else
        {
            Terminal.Log("Wrong Password!");
        }
    }
    private static string DecryptKeyA(string Input)
    {
        // The salt is fixed, so the same password always yields the same key.
        byte[] key = GenerateKey(Input, "SALT_PLACEHOLDER");
        // Any exception from base64 decoding or decryption is swallowed here, for example a
        // padding failure caused by a wrong key, and replaced by the fallback message.
        try
        {
            return Decrypt("", key);
        }
        catch (Exception)
        {
            return "Wrong Password!";
        }
    }

    private static byte[] GenerateKey(string password, string salt)
    {
        // PBKDF2 via Rfc2898DeriveBytes with 10,000 iterations; this constructor uses HMAC-SHA1.
        using (var keyDerivationFunction = new Rfc2898DeriveBytes(password, Encoding.UTF8.GetBytes(salt), 10000))
        {
            return keyDerivationFunction.GetBytes(32); // Generate a 256-bit key (32 bytes)
        }
    }
    private static string Decrypt(string cipherText, byte[] key)
    {
        // The input is expected to be base64 holding a 16-byte IV followed by the ciphertext;
        // invalid base64 throws FormatException, which DecryptKeyA catches.
        byte[] cipherBytes = Convert.FromBase64String(cipherText);

        using (Aes aes = Aes.Create())
        {
            using (MemoryStream memoryStream = new MemoryStream(cipherBytes))
            {
                // Read the IV from the start of the cipher text.
                byte[] iv = new byte[16];
                // Reading the IV moves the stream position past it, so the CryptoStream below
                // reads only ciphertext; Aes.Create defaults to CBC mode with PKCS7 padding.
                memoryStream.Read(iv, 0, iv.Length);

                using (ICryptoTransform decryptor = aes.CreateDecryptor(key, iv))
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader reader = new StreamReader(cryptoStream))
                        {
                            // StreamReader decodes the plaintext bytes as UTF-8 by default.
                            return reader.ReadToEnd();
                        }
                    }
                }
            }
        }
    }

    [RegisterCommand(Name = ".net", Help = "Check .net status in current system.", MaxArgCount = 0)]
    public static void CommandCheckDotNet(CommandArg[] args)
    {
        // Takes no arguments and delegates the check to CheckDotNet.CheckDNet.
        CheckDotNet.CheckDNet();
    }
}
