using System;
using System.Collections;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// Scene singleton for the LiDAR's TCP text commands (port 8002). ConnectionDiagnostic runs
/// Dual_IP_Check on a worker task and GetLidarReturnedMsg_lite as a coroutine beside it; the
/// coroutine moves the reply into LiDARMsg on the main thread, where the diagnostic reads it.
/// </summary>
public class LidarUtils : MonoBehaviour
{
    public static LidarUtils Instance;

    /// <summary>
    /// Port of the LiDAR's text command server.
    /// </summary>
    public int CommandPort = 8002;
    /// <summary>
    /// Seconds allowed for connecting and for the reply, on the worker and in the coroutine.
    /// </summary>
    public float ReplyTimeout = 2f;

    /// <summary>
    /// The last reply handed over by GetLidarReturnedMsg_lite, e.g.
    /// "IP=192.168.1.10 netmask=255.255.255.0 gateway=192.168.1.1". Null while waiting or when
    /// the LiDAR did not answer.
    /// </summary>
    [HideInInspector]
    public string LiDARMsg;

    // Written by the worker task, taken by the coroutine.
    private string ReturnedMsg;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    /// <summary>
    /// Asks the LiDAR at IP for its network settings ("get_network") and keeps the reply for
    /// GetLidarReturnedMsg_lite. Blocking, so it is meant for a worker task. Returns true when a
    /// reply came; a refused or silent connection returns false and leaves no reply.
    /// </summary>
    public bool Dual_IP_Check(string IP)
    {
        Interlocked.Exchange(ref ReturnedMsg, null);
        string reply = SendCommand(IP, "get_network", 2);
        if (string.IsNullOrEmpty(reply))
        {
            Debug.Log("Dual IP check: no reply from " + IP + ":" + CommandPort);
            return false;
        }
        Interlocked.Exchange(ref ReturnedMsg, reply);
        return true;
    }

    /// <summary>
    /// Clears LiDARMsg, then waits up to ReplyTimeout for the reply of the running check and
    /// puts it in LiDARMsg. On timeout LiDARMsg stays empty.
    /// </summary>
    public IEnumerator GetLidarReturnedMsg_lite()
    {
        LiDARMsg = null;
        float waited = 0;
        while (waited < ReplyTimeout)
        {
            string reply = Interlocked.Exchange(ref ReturnedMsg, null);
            if (reply != null)
            {
                LiDARMsg = reply;
                yield break;
            }
            yield return null;
            waited += Time.deltaTime;
        }
        // A reply that lands between the last poll and the timeout is still taken.
        LiDARMsg = Interlocked.Exchange(ref ReturnedMsg, null);
    }

    /// <summary>
    /// Sends one command line and reads up to Lines reply lines (fewer if the LiDAR closes the
    /// connection or stays silent past ReplyTimeout). Returns "" when nothing could be read.
    /// </summary>
    private string SendCommand(string IP, string Command, int Lines)
    {
        StringBuilder response = new StringBuilder();
        int timeout = (int)(ReplyTimeout * 1000);
        try
        {
            using (TcpClient client = new TcpClient())
            {
                if (!client.ConnectAsync(IP, CommandPort).Wait(timeout))
                {
                    return "";
                }
                client.ReceiveTimeout = timeout;
                client.SendTimeout = timeout;
                using (NetworkStream stream = client.GetStream())
                using (StreamWriter writer = new StreamWriter(stream))
                using (StreamReader reader = new StreamReader(stream))
                {
                    writer.AutoFlush = true;
                    writer.WriteLine(Command);
                    for (int i = 0; i < Lines; i++)
                    {
                        string line = reader.ReadLine();
                        if (line == null)
                        {
                            break;
                        }
                        response.AppendLine(line);
                    }
                }
            }
        }
        catch (Exception e)
        {
            // A timeout after the first line keeps what was read; anything else is logged.
            Debug.Log("LiDAR command " + Command + " to " + IP + ":" + CommandPort + " failed: " + e.GetBaseException().Message);
        }
        return response.ToString();
    }
}
