/*
 * Wraps the GameSparks connection for the game. Each frame, Update turns the library's connection
 * and authentication state into events that fire only on a change. The class sends log-event
 * requests and routes both their script data and pushed server messages to subscribers keyed by a
 * "type" string. Authentication counts only when GameSparks reports it and a PlayerPrefs flag set
 * by a successful auth response is also "true". Event requests either go out at once, counted in
 * waitingResponses to drive the busy panel, or wait in a static queue that Update sends one at a
 * time. Both paths end in ForwardMessage, which calls every delegate registered with
 * SubscribeEvent for that type.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using GameSparks;
using GameSparks.Api;
using GameSparks.Api.Messages;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public class GameClient : MonoBehaviour
{
    /// <summary>
    /// The first GameClient to wake becomes the shared instance; the static send methods read and
    /// write waitingResponses and canPopQueue through it, so one must exist before they run.
    /// </summary>
    private static GameClient _instance;

    /// <summary>
    /// Set while Update keeps the busy panel blocked because too many replies were pending; cleared
    /// only once waitingResponses falls back to 0.
    /// </summary>
    private bool waiting;
    /// <summary>
    /// Last seen connection and authentication states; Update compares them with GameSparks every
    /// frame so events fire only on a change.
    /// </summary>
    private bool connected;
    private bool authenticated;
    /// <summary>
    /// Count of requests sent through the full SendEventRequest overload that are still unanswered:
    /// it is incremented before the send and decremented in either callback.
    /// </summary>
    private int waitingResponses;
    public bool debug = true;
    public bool shouldWait = true;
    
    public static GameClient instance {
        get { return _instance; }
    }

    public bool IsWaiting
    {
        get { return waiting; }
    }

    public delegate void BoolDelegate(bool authenticated);
    public static event BoolDelegate OnAuthenticated;

    public delegate void VoidDelegate();
    public static event VoidDelegate OnConnected;
    public static event VoidDelegate OnDisconnected;
    public static event VoidDelegate OnLoginError;



    private List<GSData> messageQueue = new List<GSData>();
    /// <summary>
    /// False while a queued event request awaits its reply, so the queue never has two requests in
    /// flight.
    /// </summary>
    private bool canPopQueue = true;

    public static bool IsConnected
    {
        get
        { 
            return GS.Available;
        }
    }

    public static bool IsAuthenticated
    {
        get
        {
            // If GameSparks still holds a session but the stored flag is "false", this reports not
            // authenticated.
            return GS.Authenticated && doubleCheckAuthen;
        }
    }

    private static bool doubleCheckAuthen
    {
        get 
        {
            // The flag is stored as text; a missing key reads as "false".
            return Boolean.Parse(PlayerPrefs.GetString("doubleCheckAuthen", "false")); 
        }
    }

    #region MonoBehavior methods

    void Awake()
    {
        // Later copies do not replace the shared instance.
        if (_instance == null) _instance = this;

        if (LevelLoader.instance != null && LevelLoader.instance.offline)
            Destroy(gameObject);
    }

    // Use this for initialization
    void Start()
    {
        // Routes every pushed GameSparks message to this instance's handler.
        GSMessageHandler._AllMessages = HandleGameSparksMessageReceived;
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Clearing the cached flags makes Update raise OnConnected, and OnAuthenticated(true),
        // again after resume if the session is still up.
        if (LevelLoader.reloadOnPause && pauseStatus)
        {
            connected = false;
            authenticated = false;
        }
    }

    /// <summary>
    /// The flags are cleared before disconnecting, so Update sees no true-to-false change and fires
    /// neither OnDisconnected nor OnAuthenticated(false) for this disconnect.
    /// </summary>
    public void Reset()
    {
        connected = false;
        authenticated = false;
        GS.Disconnect();
        GS.Reset();
    }

    // Update is called once per frame
    void Update()
    {
        // OnConnected fires on a false-to-true change and OnDisconnected on a true-to-false
        // change; nothing fires while the state holds.
        if (GS.Available)
        {
            if (!connected)
            {
                connected = true;
                if (OnConnected != null) OnConnected();
            }
        }
        else
        {
            if (connected)
            {
                connected = false;
                if (OnDisconnected != null) OnDisconnected();
            }
        }


        // Authentication is re-evaluated only while connected. A lost connection leaves the cached
        // authenticated value as it was, so no OnAuthenticated(false) fires until a later
        // connected frame finds auth gone.
        if (connected)
        {
            if (GS.Authenticated && doubleCheckAuthen)
            {
                if (!authenticated)
                {
                    authenticated = true;
                    if (OnAuthenticated != null)
                    {
                        Debug.Log("GameClient: OnAuthenticated(true) " + GS.Authenticated);
                        OnAuthenticated(authenticated);
                    }
                }
            }
            else
            {
                
                if (authenticated)
                {
                    authenticated = false;
                    
                    if (OnAuthenticated != null)
                    {
                        Debug.Log("GameClient: OnAuthenticated(false)");
                        OnAuthenticated(authenticated);
                    }
                }
            }
        }

        // Entries are forwarded in order, then the list is emptied.
        if (messageQueue.Count > 0)
        {
            foreach (GSData message in messageQueue)
            {
                ForwardMessage(message);
            }
            
            messageQueue.Clear();
        }

        // At most one branch runs per frame. While waiting, the panel is unblocked only when every
        // reply is in. Otherwise, more than 5 pending replies blocks the panel (for example, a
        // sixth unanswered request) if shouldWait is set. Only when neither applies is one queued
        // request sent, so queued requests stall while the panel is blocked.
        if (waiting)
        {
            if (waitingResponses == 0)
            {
                waiting = false;
                BusyPanel.Unblock();
            }
        }
        else if (waitingResponses > 5 && shouldWait)
        {
            waiting = true;
            BusyPanel.Block();
        }
        else if (canPopQueue && eventRequestQueue.Count > 0)
        {
            Debug.Log("Dequeued Message. Remaining: " + eventRequestQueue.Count);
            EventRequestQueueItem queuedRequest = eventRequestQueue.Dequeue();
            SendQueuedEventRequest(queuedRequest);
        }
    }

    #endregion

    #region static methods

    public static void RequestDeviceAuthentication()
    {
        // On success, the handler sets the PlayerPrefs flag that IsAuthenticated requires; on
        // failure, it raises OnLoginError.
        DeviceAuthenticationRequest request = new DeviceAuthenticationRequest();

        request.Send((response) => {HandleAuthRequestResponse(response);},
                     (response) => {HandleAuthRequestError(response);});
    }

    public static void RequestAuthentication(string username, string password)
    {
        AuthenticationRequest request = new AuthenticationRequest();
        request.SetUserName(username);
        request.SetPassword(password);
        
        request.Send((response) => {HandleAuthRequestResponse(response);},
                     (response) => {HandleAuthRequestError(response);});
    }

    private static void HandleAuthRequestResponse(GSTypedResponse response)
    {
        Debug.Log("[GameClient]: HandleAuthRequestResponse");
        
        // Update combines this flag with GS.Authenticated; nothing in this class sets it back to
        // "false".
        PlayerPrefs.SetString("doubleCheckAuthen", "true");
    }

    private static void HandleAuthRequestError(GSTypedResponse response)
    {
        Debug.Log("[GameClient]: HandleAuthRequestError");
        
        if (OnLoginError != null) OnLoginError();
    }

    public static void SendEventRequest(string eventName)
    {
        // This form is fire-and-forget: it is not counted in waitingResponses and does not touch
        // the busy panel, but reply script data still reaches subscribers.
        if (LevelLoader.instance.offline) return;

        LogEventRequest request = new LogEventRequest();
        request.SetEventKey(eventName);

        request.Send(
            (response) => {HandleEventRequestResponse(response);},
            (response) => {HandleEventRequestError(response);});
    }

    /// <summary>
    /// A deferred log-event request; either callback may be null.
    /// </summary>
    public class EventRequestQueueItem
    {
        public string eventName;
        public string attribute;
        public GSRequestData data;
        public Action<LogEventResponse> responseCallback;
        public Action<LogEventResponse> errorCallback;
    }
    private static Queue<EventRequestQueueItem> eventRequestQueue = new Queue<EventRequestQueueItem>();

    /// <summary>
    /// The request is queued without callbacks and sent later by Update once the previous queued
    /// request has been answered.
    /// </summary>
    public static void QueueEventRequest(string eventName, string attribute, GSRequestData data)
    {

        EventRequestQueueItem queuedItem = new EventRequestQueueItem();
        queuedItem.eventName = eventName;
        queuedItem.attribute = attribute;
        queuedItem.data = data;
        queuedItem.responseCallback = null;
        queuedItem.errorCallback = null;
        eventRequestQueue.Enqueue(queuedItem);
    }

    public static void QueueEventRequest(string eventName, string attribute, GSRequestData data, Action<LogEventResponse> responseCallback, Action<LogEventResponse> errorResponseCallback)
    {

        EventRequestQueueItem queuedItem = new EventRequestQueueItem();
        queuedItem.eventName = eventName;
        queuedItem.attribute = attribute;
        queuedItem.data = data;
        queuedItem.responseCallback = responseCallback;
        queuedItem.errorCallback = errorResponseCallback;
        eventRequestQueue.Enqueue(queuedItem);
    }

    private static void SendQueuedEventRequest(GameClient.EventRequestQueueItem queuedRequest)
    {
        if (LevelLoader.instance != null && LevelLoader.instance.offline) return;
        
        LogEventRequest request = new LogEventRequest();
        request.SetEventKey(queuedRequest.eventName);
        // The attribute is attached only when its name is non-empty and the data is non-null;
        // otherwise only the event key is sent.
        if (!string.IsNullOrEmpty(queuedRequest.attribute) && queuedRequest.data != null)
        {
            request.SetEventAttribute(queuedRequest.attribute, queuedRequest.data);
        }

        // Locks the queue until this request's success or error callback runs; the offline early
        // return above leaves the lock untouched.
        _instance.canPopQueue = false;
        request.Send(
            (GameSparks.Api.Responses.LogEventResponse responseMsg) => {
            _instance.canPopQueue = true;
            // The caller's callback runs before subscribers receive the reply's script data.
            if (queuedRequest.responseCallback != null) queuedRequest.responseCallback(responseMsg);
            HandleEventRequestResponse(responseMsg);
        },
            (GameSparks.Api.Responses.LogEventResponse errorResponseMsg) => {
            _instance.canPopQueue = true;
            if (queuedRequest.errorCallback != null) queuedRequest.errorCallback(errorResponseMsg);
            HandleEventRequestError(errorResponseMsg);
        }, 60);
    }

    public static void SendEventRequest(string eventName, string attribute, GSRequestData data, Action<LogEventResponse> responseCallback, Action<LogEventResponse> errorResponseCallback, bool block = true)
    {
        if (LevelLoader.instance != null && LevelLoader.instance.offline) return;
        
        LogEventRequest request = new LogEventRequest();
        request.SetEventKey(eventName);
        if (!string.IsNullOrEmpty(attribute) && data != null)
        {
            request.SetEventAttribute(attribute, data);
        }

        // block only controls the busy panel for this request; waitingResponses is counted either
        // way, so many unblocked requests can still trip Update's block once more than 5 are
        // pending.
        if (block)
            BusyPanel.Block();
        ++_instance.waitingResponses;

        // Both callbacks undo the increment and the optional block before anything else; 60 is
        // passed as the request timeout.
        request.Send(
            (GameSparks.Api.Responses.LogEventResponse responseMsg) => {
                --_instance.waitingResponses;
            if (block)
                BusyPanel.Unblock();

            if (responseCallback != null) 
                responseCallback(responseMsg);

            HandleEventRequestResponse(responseMsg);
        },
            (GameSparks.Api.Responses.LogEventResponse errorResponseMsg) => {
                --_instance.waitingResponses;
            if (block)
                BusyPanel.Unblock();

            if (errorResponseCallback != null) 
                errorResponseCallback(errorResponseMsg);

            HandleEventRequestError(errorResponseMsg);
        }, 60);
    }

    public static void SendEventRequest(string eventName, string attribute, GSRequestData data, bool block = false)
    {
        // This short form defaults block to false, while the full overload defaults it to true.
        SendEventRequest(eventName, attribute, data, null, null, block);
    }

    private static void HandleEventRequestResponse(GSTypedResponse response)
    {
        // A reply's script data goes through the same dispatch as pushed messages, keyed by its
        // "type".
        ForwardMessage(response.ScriptData);
    }

    private static void HandleEventRequestError(GSTypedResponse response)
    {
        // The response's "@class" decides the handling: "ClientError" is handled as a timeout,
        // showing an alert and restarting through LevelLoader. Every error is also logged with its
        // full JSON.
        string errorMsg = response.BaseData.GetString("@class");
        if(errorMsg.Equals("ClientError"))
        {
            Debug.LogError("Client Error. Timeout");
            AlertPanel.Show("ネットワーク中断", "サーバーと連絡ができませんでした。電波を確認してください。直らない場合はアプリを再起動してください。");
            LevelLoader.instance.Restart();
        }
        Debug.LogError("[GameClient]: HandleEventRequestError " + response.JSONString);
    }

    private static void GetPlayerInfo()
    {
    }
    #endregion

    #region EventHandlers

    // allow components to subscribe to messages
    public delegate void EventDelegate(GSData data);
    /// <summary>
    /// Maps each message type to its delegates; a type's list is created on its first subscribe,
    /// unsubscribe or forward.
    /// </summary>
    private static Dictionary<string, List<EventDelegate>> subscriptionList = new Dictionary<string, List<EventDelegate>>();
    public static void SubscribeEvent(EventDelegate subscriber, string message)
    {
        if (!subscriptionList.ContainsKey(message)) subscriptionList[message] = new List<EventDelegate>();
        
        List<EventDelegate> subscribers = subscriptionList[message];
        // There is no duplicate check, so subscribing the same delegate twice calls it twice per
        // message.
        subscribers.Add(subscriber);
    }

    public static void UnsubscribeEvent(EventDelegate subscriber, string message)
    {
        if (!subscriptionList.ContainsKey(message)) subscriptionList[message] = new List<EventDelegate>();
        
        List<EventDelegate> subscribers = subscriptionList[message];
        // Removes only the first matching occurrence.
        subscribers.Remove(subscriber);
    }

    /// <summary>
    /// Handles ProcessMessage messages from the server and routes them to delegates.
    /// MessageData Parameters:
    /// 	"type":		the name of registered subscriber list
    /// 	"data":		data passed to subscribers
    /// </summary>
    private void HandleGameSparksMessageReceived(GSMessage message)
    {
        // Pushed messages carry their payload under "data"; a message without it, or without a
        // "type" inside it, is logged and dropped.
        GSData data = message.BaseData.GetObject("data");
        if (data == null)
        {
            Debug.LogWarning("Message script data is null");
            Debug.LogWarning("MSG:" + message.JSONString);
            return;
        }

        string eventType = data.GetString("type");
        if (string.IsNullOrEmpty(eventType))
        {
            Debug.LogWarning("Got messsage without a type!");
            Debug.LogWarning("MSG:" + message.JSONString);
            return;
        }

        ForwardMessage(data);
    }

    private static void ForwardMessage(GSData data)
    {
        if (data == null) return;

        // handle error messages
        if (data.ContainsKey("error"))
        {
            // The error flag only adds a log entry; the message is still dispatched below.
            bool? iserror = data.GetBoolean("error");
            if (iserror == true && data.ContainsKey("errorMessage"))
            {
                Debug.LogError("Cloud Script Error: " + data.GetString("errorMessage"));
            }
        }
        
        // distribute to all subscribers
        string type = data.GetString("type");
        if (string.IsNullOrEmpty(type)) return;

        if (!subscriptionList.ContainsKey(type)) subscriptionList[type] = new List<EventDelegate>();

        // The loop runs over a copy, so a subscriber can subscribe or unsubscribe during dispatch
        // without breaking the iteration.
        List<EventDelegate> subscribers = new List<EventDelegate>(subscriptionList[type]);
        foreach (EventDelegate subscriber in subscribers)
        {
            if (subscriber != null)
                subscriber(data);
        }
    }
    #endregion
}
