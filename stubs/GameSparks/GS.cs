// Stand-in for the GameSparks SDK's client core (GS, GSTypedRequest, GSTypedResponse, GSMessage): requests go to the
// in-process game-server stand-in (GameSparks.Platform.GSServerStandIn); callbacks and pushed messages come in the next frame.
using System;
using System.Collections.Generic;
using GameSparks.Platform;
using UnityEngine;

namespace GameSparks.Core
{
    public static class GS
    {
        const string TokenKey = "gamesparks.authtoken";
        static bool available = true;

        public static bool Available { get { return available; } }
        public static bool Authenticated { get { return available && PlayerPrefs.HasKey(TokenKey); } }
        public static void Disconnect() { available = false; }
        public static void Reconnect() { available = true; }
        public static void Reset() { PlayerPrefs.DeleteKey(TokenKey); }

        internal static GSObject Send(GSRequestData request)
        {
            if (!available)
                return new GSObject(new Dictionary<string, object> { { "@class", "ClientError" }, { "error", new Dictionary<string, object> { { "error", "timeout" } } } });
            var response = GSServerStandIn.Handle(request, PlayerPrefs.GetString(TokenKey, null));
            string token = response.GetString("authToken");
            if (token != null && !response.ContainsKey("error")) PlayerPrefs.SetString(TokenKey, token);
            return response;
        }

        internal static void DeliverMessages()
        {
            while (GSServerStandIn.messages.Count > 0)
            {
                var message = new GSMessage(GSServerStandIn.messages.Dequeue());
                if (GameSparks.Api.Messages.GSMessageHandler._AllMessages != null) GameSparks.Api.Messages.GSMessageHandler._AllMessages(message);
            }
        }
    }

    public abstract class GSTypedRequest<TRequest, TResponse> where TRequest : GSTypedRequest<TRequest, TResponse> where TResponse : GSTypedResponse
    {
        protected GSRequestData request = new GSRequestData();

        protected GSTypedRequest(string requestType) { request.AddString("@class", "." + requestType); }

        protected abstract GSTypedResponse BuildResponse(GSObject response);

        public void Send(Action<TResponse> callback) { Send(callback, callback); }

        public void Send(Action<TResponse> successCallback, Action<TResponse> errorCallback, int timeoutSeconds = 0)
        {
            var response = (TResponse)BuildResponse(GS.Send(request));
            var callback = response.HasErrors ? errorCallback : successCallback;
            Host.NextFrame(() => { if (callback != null) callback(response); GS.DeliverMessages(); });
        }
    }

    public class GSTypedResponse
    {
        protected GSData response;

        public GSTypedResponse(GSData data) { response = data; }

        public GSData BaseData { get { return response; } }
        public string JSONString { get { return response.JSON; } }
        public bool HasErrors { get { return response.ContainsKey("error"); } }
        public GSData Errors { get { return response.GetObject("error"); } }
        public GSData ScriptData { get { return response.GetObject("scriptData"); } }
    }

    public class GSMessage : GSTypedResponse
    {
        public GSMessage(GSData data) : base(data) { }
    }
}

namespace GameSparks.Api.Messages
{
    public static class GSMessageHandler
    {
        public static Action<GameSparks.Core.GSMessage> _AllMessages;
    }
}
