/*
 * Keeps a WebSocket link to a server at Ip:Port and exchanges fence and other coordinate records
 * with it as JSON. Editing code calls the CheckAndRecord and Delete methods, which round
 * coordinates to two decimals into shared fields and raise a changed flag for each kind of record;
 * while connected, Update calls CheckB4Send every frame to send each flagged record and clear its
 * flag. Awake reads lidarId, apolloId, userId and mergeId from the page URL's query string; these
 * are stamped onto new fences and decide whether an incoming fence list is accepted. Connected and
 * ConnectDelaying carry the connection state: ConnectToServer and Initialize start an attempt, the
 * socket callbacks end it, and Update closes the socket or schedules a reconnect from those two
 * flags. An accepted fence list replaces the local one and is passed to ElectronicFenceGenerator
 * to rebuild.
 */
using BestHTTP.JSON.LitJson;
using BestHTTP.WebSocket;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Michsky.UI.Shift;

namespace BestHTTP.Examples.Websockets
{
    public class WebConnection : MonoBehaviour
    {
        public string Ip;
        public string Port;
        /// <summary>
        /// When false, Update never reconnects, and the only attempt is the one Start makes for the
        /// Zalvitix edition.
        /// </summary>
        public bool DelayReconnect;
        /// <summary>
        /// Seconds counted while disconnected; a reconnect starts only once this exceeds
        /// DelayReconnectTime, so with the default of 3 it takes just over three seconds of frames.
        /// </summary>
        float DelayReconnectTimer;
        public int DelayReconnectTime = 3;
        private WebSocket webSocket;
        public static WebConnection Instance;
        /// <summary>
        /// Set true only by OnWebSocketOpen, and set false by the close and error callbacks or by
        /// Update when the connection is disabled.
        /// </summary>
        [HideInInspector]public bool Connected;
        public string ErrorString;
        /// <summary>
        /// Read every frame by Update: false closes any socket and marks the link down, true allows
        /// sending and reconnecting.
        /// </summary>
        public bool EnableWebConnection;
        public GameObject DisconnectedInfo;
        public GameObject ConnectedInfo;
        public SwitchManager ZalvitixSwitch;
        /// <summary>
        /// Dirty flags raised by the record methods and cleared by CheckB4Send once the matching
        /// record has been sent.
        /// </summary>
        public bool EFChanged;
        public bool ACChanged;
        public bool DCChanged;
        /// <summary>
        /// Record and delete methods use the list position as the fence index; the stored EFIndex
        /// is a separate value that removals do not renumber.
        /// </summary>
        public List<EFInfo> _EFInfo = new List<EFInfo>();
        /// <summary>
        /// Holds the last fence list parsed from the server; after an accepted message, _EFInfo
        /// refers to this same list object.
        /// </summary>
        public List<EFInfo> ReceivedEFInfo = new List<EFInfo>();
        public string ReceiveData_HAngle;
        public string ReceiveData_VAngle;

        /// <summary>
        /// One fence as serialized by LitJson, whose public field names become the JSON keys; the
        /// id fields are copied from the URL values when a fence is first created here.
        /// </summary>
        [Serializable]
        public class EFInfo
        {
            public string apolloId;
            public string command_type;
            public string mergeId;
            public string regionType;
            public string userId;
            public string lidarId;
            public int EFID;
            public int EFIndex;
            public string EFName;
            public List<EFPInfo> _EFPInfo = new List<EFPInfo>();
        }

        /// <summary>
        /// One fence point; EFPIndex is whatever index the caller gave, which need not match its
        /// position in the list.
        /// </summary>
        [Serializable]
        public class EFPInfo
        {
            public int EFPIndex;
            public float EFPPX;
            public float EFPPY;
            public float EFPPZ;
        }

        /// <summary>
        /// A single point that each ACInfoCheckAndRecord call overwrites, so only the latest value
        /// is sent.
        /// </summary>
        public ACInfo _ACInfo = new ACInfo();
        public class ACInfo
        {
            public float ACPPX;
            public float ACPPY;
            public float ACPPZ;
        }

        /// <summary>
        /// Holds two points, A and B, which DCInfoCheckAndRecord updates one at a time while
        /// keeping the other.
        /// </summary>
        public DCInfo _DCInfo = new DCInfo();
        public class DCInfo
        {
            public float DCPAPX;
            public float DCPAPY;
            public float DCPAPZ;
            public float DCPBPX;
            public float DCPBPY;
            public float DCPBPZ;
        }
        /// <summary>
        /// Two x/y pairs that BSInfoCheckAndRecord always writes together.
        /// </summary>
        public BSInfo _BSInfo = new BSInfo();
        public bool BSChanged;
        public class BSInfo
        {
            public float MDPX;
            public float MDPY;
            public float MUPX;
            public float MUPY;
        }

        #region Web URL Variables

        /// <summary>
        /// Filled by CheckURLInfo and left null when the query string lacks the key.
        /// </summary>
        string lidarId;
        string apolloId;
        string userId;
        string mergeId;
        string regionType;
        string command_type;

        #endregion

        #region Unity event functions

        void Awake()
        {
            // The first instance to wake becomes the static Instance; later ones still run but are
            // not reachable through it.
            if (Instance == null)
            {
                Instance = this;
            }

            // Runs in Awake, before any Start, so the ids are set before the first connection or
            // fence record.
            CheckURLInfo(true);
        }

        // Use this for initialization
        void Start()
        {
            // The connected indicator stays hidden until OnWebSocketOpen shows it.
            ConnectedInfo.SetActive(false);

            // Only the Zalvitix edition connects automatically, after a one-second delay.
            if (EditionController.Instance.CurrentEdition == EditionController.Edition.Zalvitix)
            {
                // The chained assignment turns on both the UI switch and the flag that Update
                // checks.
                EnableWebConnection = ZalvitixSwitch.isOn = true;
                StartCoroutine(ConnectToServer(1));
            }
        }

        // Update is called once per frame
        void Update()
        {
            #region Online Check 

            if (EnableWebConnection)
            {
                if (Connected == true)
                {
                    // Pending changes are flushed every frame while the link is up, so a record
                    // changed while offline is sent right after reconnecting.
                    CheckB4Send();
                }
                else
                {
                    // The last error is cleared, and the socket closed unless an attempt is under way.
                    ErrorString = null;
                    // Skipping Close while ConnectDelaying is set keeps Update from closing the
                    // socket that Initialize is still opening.
                    if (webSocket != null && !ConnectDelaying)
                        webSocket.Close();
                    if (DelayReconnect)
                    {
                        if (ConnectDelaying == true)
                        {
                            Debug.Log("Connect Delaying!");
                            return;
                        }
                        else if (DelayReconnectTimer <= DelayReconnectTime)
                        {
                            DelayReconnectTimer += Time.deltaTime;
                            Debug.Log("Ready to connect in " + (DelayReconnectTime - DelayReconnectTimer) + " Seconds");
                        }
                        else
                        {
                            Debug.Log("Try reconnection now!");
                            // The coroutine sets ConnectDelaying before its first yield, so from
                            // the next frame Update returns early instead of starting a second
                            // attempt.
                            StartCoroutine(ConnectToServer(0));
                            DelayReconnectTimer = 0;
                        }
                    }
                }
            }
            else
            {
                // Runs every frame while disabled, so turning the switch off drops the link on the
                // next frame.
                if (webSocket != null)
                    webSocket.Close();
                Connected = false;
            }
            #endregion
        }

        void OnApplicationQuit()
        {
            if (webSocket != null)
            {
                Close();
            }
        }

    #endregion

        #region JSON Method

        /// <summary>
        /// Serializes with LitJson, logs any failure and rethrows it, so callers such as
        /// CheckB4Send stop at that point.
        /// </summary>
        public string InfoToJSON(object obj)
        {
            try
            {
                return JsonMapper.ToJson(obj);
            }
            catch (Exception e)
            {
                Debug.Log("Error! " + e.Message);
                throw;
            }
        }

        /// <summary>
        /// Expects a JSON array at the top level and returns its elements as a List&lt;T&gt;.
        /// </summary>
        List<T> ProJsonToObject<T>(string jsonStr)
        {
            return JsonMapper.ToObject<List<T>>(jsonStr);
        }
        #endregion

        #region WebSocket Methods

        public void Open()
        {
            webSocket.Open();
            Debug.Log("WebSocket now Opening");
        }

        public void Close()
        {
            webSocket.Close();
            Debug.Log("WebSocket now closed");
        }

        /// <summary>
        /// Joins head and payload with a colon; for example "AC" and {"ACPPX":1.5,...} are sent as
        /// AC:{"ACPPX":1.5,...}.
        /// </summary>
        public void Send(string head, string str)
        {
            webSocket.Send(head + ":" + str);
        }

        /// <summary>
        /// Sets the flag and the UI switch together, whereas the Toggle overload sets only the
        /// flag.
        /// </summary>
        public void EnableWebconnection(bool state)
        {
            EnableWebConnection = state;
            ZalvitixSwitch.isOn = state;
            Debug.Log("EnableWebConnection " + state);
        }

        public void EnableWebconnection(Toggle toggle)
        {
            EnableWebConnection = toggle.isOn;
            Debug.Log("EnableWebConnection " + toggle.isOn);
        }

        #endregion

        #region Check

        public void CheckB4Send() 
        {
            if (EFChanged)
            {
                if(_EFInfo.Count > 0)
                {
                    // The head and payload are chosen so that the colon from Send completes a JSON
                    // object: {"EF" + ":" + [..] + "}" gives {"EF":[..]}.
                    Send("{\"EF\"" , InfoToJSON(_EFInfo) + "}");
                    Debug.Log("{\"EF\":" + InfoToJSON(_EFInfo) + "}");
                }
                // The flag is cleared even when the list is empty, so an empty fence list is never
                // sent.
                EFChanged = false;
            }
            if (ACChanged) 
            {
                Send("AC" , InfoToJSON(_ACInfo));
                Debug.Log("AC | "+ InfoToJSON(_ACInfo));
                ACChanged = false;
            }
            if (DCChanged) 
            {
                Send("DC" , InfoToJSON(_DCInfo));
                Debug.Log("DC | " + InfoToJSON(_DCInfo));
                DCChanged = false;
            }
            if (BSChanged) 
            {
                Send("BS" , InfoToJSON(_BSInfo));
                Debug.Log("BS | " + InfoToJSON(_BSInfo));
                BSChanged = false;
            }
        }

        /// <summary>
        /// When Index names an existing fence, its name and ID are updated and the point at PIndex
        /// is overwritten, or a new point is appended when PIndex is beyond the point list;
        /// otherwise a new fence with one point and the URL ids is appended. This overload does not
        /// set EFChanged, so nothing is sent until something else raises that flag.
        /// </summary>
        public void EFInfoCheckAndRecord(int Index, string Name, int PIndex, float PPX , float PPY , float PPZ , int ID) 
        {
            EFInfo eFInfo = new EFInfo();
            EFPInfo ePFInfo = new EFPInfo();

            if (_EFInfo.Count > Index && _EFInfo.Count != 0)
            {
                for (int i = 0; i < _EFInfo.Count; i++)
                {
                    if(i == Index)
                    {
                        _EFInfo[Index].EFIndex = Index;
                        _EFInfo[Index].EFName = Name;
                        _EFInfo[Index].EFID = ID;

                        if(_EFInfo[Index]._EFPInfo.Count > PIndex && _EFInfo[Index]._EFPInfo.Count != 0)
                        {
                            for (int j = 0; j < _EFInfo[Index]._EFPInfo.Count; j++)
                            {
                                _EFInfo[Index]._EFPInfo[PIndex].EFPPX = Round(PPX , 2);
                                _EFInfo[Index]._EFPInfo[PIndex].EFPPY = Round(PPY , 2);
                                _EFInfo[Index]._EFPInfo[PIndex].EFPPZ = Round(PPZ , 2);
                            }
                        }
                        else
                        {
                            ePFInfo.EFPIndex = PIndex;
                            ePFInfo.EFPPX = Round(PPX , 2);
                            ePFInfo.EFPPY = Round(PPY , 2);
                            ePFInfo.EFPPZ = Round(PPZ , 2);
                            // Appended at the end, so its list position equals PIndex only when
                            // PIndex equals the point count, e.g. a PIndex of 5 on two points
                            // lands at position 2.
                            _EFInfo[Index]._EFPInfo.Add(ePFInfo);
                        }
                    }
                }
            }
            else
            {
                // EFIndex takes the requested Index even when it is beyond the list end, so it can
                // differ from the fence's actual position.
                eFInfo.EFIndex = Index;
                eFInfo.EFName = Name;
                eFInfo.EFID = ID;
                eFInfo.lidarId = lidarId;
                eFInfo.apolloId = apolloId;
                eFInfo.userId = userId;
                eFInfo.mergeId = mergeId;
                ePFInfo.EFPIndex = PIndex;
                ePFInfo.EFPPX = Round(PPX , 2);
                ePFInfo.EFPPY = Round(PPY , 2);
                ePFInfo.EFPPZ = Round(PPZ , 2);
                eFInfo._EFPInfo.Add(ePFInfo);
                _EFInfo.Add(eFInfo);
            }
        }

        /// <summary>
        /// Only renames an existing fence and marks the list changed, which makes the next
        /// CheckB4Send send the whole list; an Index beyond the list is ignored.
        /// </summary>
        public void EFInfoCheckAndRecord(int Index, string Name)
        {
            if (_EFInfo.Count > Index) 
            {
                _EFInfo[Index].EFName = Name;
                EFChanged = true;
                Debug.Log("录入围栏 " + Index + " 的新围栏名: " + Name);
            }
        }

        public void DeleteEFInfo(int Index) 
        {
            if (_EFInfo.Count > Index) 
            {
                // Later fences move down one position while keeping their old EFIndex values, and
                // the change is not marked for sending.
                _EFInfo.RemoveAt(Index);
                Debug.Log("移除围栏数据; 原围栏序号:" + Index);
            }
        }

        public void DeleteEFPInfo(int Index , int PIndex)
        {
            if (_EFInfo.Count > Index) 
            {
                if(_EFInfo[Index]._EFPInfo.Count > PIndex) 
                {
                    // Out-of-range point indexes are ignored, though the removal message is still
                    // logged for any existing fence.
                    _EFInfo[Index]._EFPInfo.RemoveAt(PIndex);
                }
                Debug.Log("移除点数据: 围栏序号:" + Index + " 原点序号:" + PIndex);
            }
        }

        public void ACInfoCheckAndRecord(float PPX, float PPY, float PPZ)
        {
            _ACInfo.ACPPX = Round(PPX , 2);
            _ACInfo.ACPPY = Round(PPY , 2);
            _ACInfo.ACPPZ = Round(PPZ , 2);
            ACChanged = true;
        }

        /// <summary>
        /// APoint true writes point A, false writes point B; either way the whole record is marked
        /// for sending.
        /// </summary>
        public void DCInfoCheckAndRecord(bool APoint, float PPX, float PPY, float PPZ)
        {
            if (APoint)
            {
                _DCInfo.DCPAPX = Round(PPX, 2);
                _DCInfo.DCPAPY = Round(PPY, 2);
                _DCInfo.DCPAPZ = Round(PPZ, 2);
            }
            else
            {
                _DCInfo.DCPBPX = Round(PPX, 2);
                _DCInfo.DCPBPY = Round(PPY, 2);
                _DCInfo.DCPBPZ = Round(PPZ, 2);
            }
            DCChanged = true;
        }

        public void BSInfoCheckAndRecord(float MDPX , float MDPY , float MUPX , float MUPY)
        {
            _BSInfo.MDPX = Round(MDPX , 2);
            _BSInfo.MDPY = Round(MDPY , 2);
            _BSInfo.MUPX = Round(MUPX , 2);
            _BSInfo.MUPY = Round(MUPY , 2);
            BSChanged = true;
        }

        #endregion

        #region Math Method
        /// <summary>
        /// Scales by 10^AfterPoint, rounds to a whole number and scales back: 1.2345 with 2 gives
        /// 123.45, then 123, then 1.23. Mathf.Round sends exact halves to the even neighbour, and
        /// the result is the nearest float, not an exact decimal.
        /// </summary>
        public float Round(float Origin , int AfterPoint)
        {
            float Round = Mathf.Pow(10 , AfterPoint);
            return (float)(Mathf.Round(Origin * Round) / Round);
        }
        #endregion

        #region Connection Methods

        bool ConnectDelaying;
        /// <summary>
        /// ConnectDelaying stops Update from starting another attempt, or closing the socket being
        /// opened, while the wait and the attempt run. OnWebSocketOpen sets Connected; OnError and
        /// OnWebSocketClosed set it back to false and end the attempt.
        /// </summary>
        IEnumerator ConnectToServer(float Delay)
        {
            ConnectDelaying = true;
            yield return new WaitForSeconds(Delay);
            // The delay only adds a log line; both paths go on to Initialize.
            if(Delay > 0) 
            {
                Debug.Log("--- Delay connect zalvitix ---"); 
            }
            StartCoroutine(Initialize());
            yield return 0;
        }

        IEnumerator Initialize()
        {
            // A new socket is built for each attempt, carrying the current Ip and Port.
            webSocket = new WebSocket(new Uri("ws://" + Ip + ":" + Port));
            webSocket.StartPingThread = true;

            if (HTTPManager.Proxy != null)
                webSocket.OnInternalRequestCreated = (ws, internalRequest) => internalRequest.Proxy = new HTTPProxy(HTTPManager.Proxy.Address, HTTPManager.Proxy.Credentials, false);

            webSocket.OnOpen += OnWebSocketOpen;
            webSocket.OnMessage += OnMessageReceived;
            webSocket.OnBinary += OnBinaryMessageReceived;
            webSocket.OnClosed += OnWebSocketClosed;
            webSocket.OnError += OnError;

            Debug.Log("WebSocket initialize finished");
            // Open only starts the handshake; Connected is set later by OnWebSocketOpen, or the
            // attempt ends in OnError or OnWebSocketClosed.
            Open();

            yield return 0;
        }

        void OnWebSocketOpen(WebSocket webSocket)
        {
            Connected = true;
            // Ending the attempt here lets Update close the socket again if the link later drops.
            ConnectDelaying = false;
            Debug.Log("Connect zalvitix success !!!!");
            ConnectedInfo.SetActive(true);
            DisconnectedInfo.SetActive(false);
            Debug.Log("WebSocket is now Open!");
        }

        void OnMessageReceived(WebSocket webSocket, string message)
        {
            Debug.Log("Text Message received from server: " + message);
            if(message.Contains("'"))
            {        
                // Single quotes become double quotes so that LitJson can parse the message.
                message = message.Replace("'" , "\"");
            }
            if(message.Contains("{\"EF\":"))
            {
                // Removing the {"EF": prefix and then the last character leaves the array, e.g.
                // {"EF":[{..}]} becomes [{..}].
                message = message.Replace("{\"EF\":" , "");
                message = message.Substring(0 , message.Length - 1);
                ReceivedEFInfo = ProJsonToObject<EFInfo>(message);

                // The list is accepted only when its first fence carries the userId read from the
                // URL; otherwise it is logged and the local list is kept.
                if (userId == ReceivedEFInfo[0].userId) 
                {
                    // Received fences replace the local list without setting EFChanged, so they
                    // are not sent back to the server.
                    _EFInfo = ReceivedEFInfo;
                    ElectronicFenceGenerator.Instance.ReceivedEFInfo = ReceivedEFInfo;
                    ElectronicFenceGenerator.Instance.GenerateEFByNet();
                }
                else
                {
                    Debug.Log("This message is from user: " + ReceivedEFInfo[0].userId);
                }
                message = "";
            }
        }

        /// <summary>
        /// Applies the same EF parsing and user check to a given string, with no socket or receive
        /// log.
        /// </summary>
        void TESTONLY(string message)
        {
            if(message.Contains("'"))
            {        
                message = message.Replace("'" , "\"");
            }

            if(message.Contains("{\"EF\":"))
            {
                message = message.Replace("{\"EF\":" , "");
                message = message.Substring(0 , message.Length - 1);
                ReceivedEFInfo = ProJsonToObject<EFInfo>(message);

                if (userId == ReceivedEFInfo[0].userId) 
                {
                    _EFInfo = ReceivedEFInfo;
                    ElectronicFenceGenerator.Instance.ReceivedEFInfo = ReceivedEFInfo;
                    ElectronicFenceGenerator.Instance.GenerateEFByNet();
                }
                else
                {
                    Debug.Log("This message is from user: " + ReceivedEFInfo[0].userId);
                }

                message = "";
            }
        }

        void OnBinaryMessageReceived(WebSocket webSocket, byte[] message)
        {
            Debug.Log("Binary Message received from server. Length: " + message.Length);
        }

        void OnWebSocketClosed(WebSocket webSocket, UInt16 code, string message)
        {
            // Clearing both flags lets Update begin its reconnect countdown on the next frame.
            Connected = ConnectDelaying = false;
            ConnectedInfo.SetActive(false);
            DisconnectedInfo.SetActive(true);
            Debug.Log("WebSocket is now Closed!");
        }

        void OnError(WebSocket ws, string error)
        {
            // While the connection is enabled, Update clears this again on the next frame.
            ErrorString = error;
            Connected = ConnectDelaying = false;
            ConnectedInfo.SetActive(false);
            DisconnectedInfo.SetActive(true);
            Debug.Log("Conection broken because: " + error);
        }

        #endregion

        #region WS Region

        public void CheckURLInfo(bool IsAwake)
        {
            // At Awake the page URL is parsed; otherwise the string is ws_script.Instance's ip and
            // port, and ids are read only if it contains a '?'.
            string Url = IsAwake ? Application.absoluteURL : ws_script.Instance.ip + ":" + ws_script.Instance.port;

            if (Url != null && Url != "" && Url != string.Empty)
            {
                int num = Url.LastIndexOf('?');
                if (num != -1)
                {
                    // Takes the text after the last '?' and splits it into key=value items, e.g.
                    // ?userId=7&mergeId=3 gives userId 7 and mergeId 3.
                    string[] ss = Url.Substring(num).Remove(0, 1).Split('&');
                    foreach (var item in ss)
                    {
                        // Keys are tested in this order and the first match wins for each item;
                        // the value is the text between the first and second '=', and an item with
                        // no '=' is never matched.
                        if (item.Contains("lidarId=")) 
                        {
                            string[] tempStr = item.Split('=');
                            lidarId = tempStr[1];
                            Debug.Log("lidarId = " + lidarId);
                        }
                        else if (item.Contains("apolloId="))
                        {
                            string[] tempStr = item.Split('=');
                            apolloId = tempStr[1];
                            Debug.Log("apolloId = " + apolloId);
                        }
                        else if (item.Contains("userId="))
                        {
                            string[] tempStr = item.Split('=');
                            userId = tempStr[1];
                            Debug.Log("userId = " + userId);
                        }
                        else if (item.Contains("mergeId="))
                        {
                            string[] tempStr = item.Split('=');
                            mergeId = tempStr[1];
                            Debug.Log("mergeId = " + mergeId);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
