using System;
using BestHTTP.Examples.Helpers;
using BestHTTP.WebSocket;
using UnityEngine;

namespace BestHTTP.Examples.Websockets
{
    /// <summary>
    /// Minimal client that opens one connection to address on Start and only logs events. It never
    /// sends, and it never reconnects after a close or error.
    /// </summary>
    public class wstest: SampleBase
    {
        private WebSocket webSocket;
        
        #region Editor Fields
        
        [SerializeField, TooltipAttribute("The WebSocket address to connect")]
        private string address = "ws://203.0.113.18:8800";
        #endregion

        // Use this for initialization
        void Start()
        {
            Connect();
        }

        // Update is called once per frame
        void Update()
        {
            
        }

        #region Window Functions
        
        private void Connect()
        {
            webSocket = new WebSocket(new Uri(this.address));

            // Makes BestHTTP send periodic pings on a background thread while the socket is open.
            webSocket.StartPingThread = true;

            // A configured global HTTPManager proxy is copied onto the socket's internal request.
            if (HTTPManager.Proxy != null)
                webSocket.OnInternalRequestCreated = (ws, internalRequest) => internalRequest.Proxy = new HTTPProxy(HTTPManager.Proxy.Address, HTTPManager.Proxy.Credentials, false);

            webSocket.OnOpen += OnOpen;
            webSocket.OnMessage += OnMessageReceived;
            webSocket.OnClosed += OnClosed;
            webSocket.OnError += OnError;

            webSocket.Open();
        }
        #endregion
        
        #region WebSocket Event Handlers

        /// <summary>
        /// Called when an error occured on client side
        /// </summary>
        private void OnError(WebSocket webSocket, string reason)
        {
            Debug.Log("OnError");
        }

        /// <summary>
        /// Called when the web socket closed
        /// </summary>
        private void OnClosed(WebSocket webSocket, UInt16 code, string message)
        {
            Debug.Log("OnClosed");
        }

        /// <summary>
        /// Called when we received a text message from the server
        /// </summary>
        private void OnMessageReceived(WebSocket webSocket, string message)
        {
            Debug.Log(message);
        }

        /// <summary>
        /// Called when the web socket is open, and we are ready to send and receive data
        /// </summary>
        private void OnOpen(WebSocket webSocket)
        {
            Debug.Log("OnOpen");
        }
        #endregion
    }
}
