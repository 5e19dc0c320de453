/*
 * Connects a Unity scene to a SmartFox server as the administrator and sends extension commands,
 * routing replies to per-command callbacks. Start reuses the connection kept in SmartFoxConnection
 * when it exists, otherwise opens a new one. OnConnection then stores it back there and logs in.
 * Events reach the listeners only through ProcessEvents in Update. SendCommandAndWaitForResponse
 * records a callback in ServerResponseHandler under the command name, and OnExtensionResponse uses
 * the reply's cmd to find it.
 */
using System;
using UnityEngine;
using Sfs2X;
using Sfs2X.Core;
using System.Security.Cryptography;
using Sfs2X.Requests;
using Sfs2X.Entities.Data;
using UnityEngine.UI;
using Sfs2X.Entities;

public class AdministrationServerConnector : MonoBehaviour
{
    public SO.ServerSettings ServerSettings;
    SmartFox sfs;

    private ServerResponseHandler responseHandler = new ServerResponseHandler();

    void Start()
    {
        if (SmartFoxConnection.IsInitialized)
        {
            sfs = SmartFoxConnection.Connection;
            // The shared connection still carries the listeners of an earlier instance.
            sfs.RemoveAllEventListeners();
            // A live shared connection gets no CONNECTION event, so the login is sent here
            // directly instead of from OnConnection.
            if (!sfs.IsConnected)
            {
                sfs.Connect(this.ServerSettings.ActiveServer.IP, this.ServerSettings.ActiveServer.Port);
            }
            else
            {
                sfs.Send(new LoginRequest("administrator", "<ADMIN_PASSWORD>", "Administrator"));
            }
        }
        else
        {
            sfs = new SmartFox();
            sfs.Connect(ServerSettings.ActiveServer.IP, ServerSettings.ActiveServer.Port);
        }

        // Listeners are added after Connect. The connection event is still handled because events
        // are delivered from ProcessEvents in Update.
        sfs.AddEventListener(SFSEvent.CONNECTION, OnConnection);
        sfs.AddEventListener(SFSEvent.LOGIN, OnLogin);
        sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
    }

    // Update is called once per frame
    void Update()
    {
        // Stays null until Start runs, so frames before that skip event processing.
        if (sfs != null)
        {
            sfs.ProcessEvents();
        }
    }
    public void SendCommandAndWaitForResponse(string command, ISFSObject parameters,
        Action<ISFSObject> responseCallback)
    {

        // The callback is stored before sending, so the reply, handled in a later ProcessEvents,
        // can find it by command name.
        this.responseHandler.SetResponseCallback(command, responseCallback);
        sfs.Send(new ExtensionRequest(command, parameters));
    }
    public void SendCommandAndWaitForResponse(string command,
    Action<ISFSObject> responseCallback)
    {
        this.SendCommandAndWaitForResponse(command, new SFSObject(), responseCallback);

    }
    public void SendCommand(string command, Sfs2X.Entities.Data.ISFSObject parameters)
    {
        sfs.Send(new ExtensionRequest(command, parameters));
    }
    public void SendCommand(string command)
    {
        this.SendCommand(command, new SFSObject());
    }
    private void OnConnection(BaseEvent evt)
    {
        if ((bool)evt.Params["success"])
        {
            Debug.Log("Connection established successfully");
            Debug.Log("SFS2X API version: " + sfs.Version);
            Debug.Log("Connection mode is: " + sfs.ConnectionMode);
            // Publishing the connection lets a later instance's Start take the IsInitialized
            // branch and reuse it.
            SmartFoxConnection.Connection = sfs;
            sfs.Send(new LoginRequest("administrator", "<ADMIN_PASSWORD>", "Administrator"));
        }
        else
        {
            Debug.Log("Connection failed; is the server running at all?");
        }

    }

    private void OnLogin(BaseEvent evt)
    {
        Debug.Log("Logged in as admin");
    }

    private void OnExtensionResponse(BaseEvent evt)
    {
        string cmd = (string)evt.Params["cmd"];
        ISFSObject parameters = (SFSObject)evt.Params["params"];

        // Replies to commands sent without waiting have no callback and are left alone.
        if (responseHandler.HasResponseCallback(cmd))
        {
            responseHandler.HandleResponse(cmd, parameters);
        }
    }

    public void ReloadDataFiles()
    {
        SendCommand("reloadDataFiles");
    }

}
