/*
 * Maps server response names to callbacks and dispatches each response to its registered callback;
 * setting a name again replaces the previous callback.
 */
using Sfs2X.Entities.Data;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ServerResponseHandler : MonoBehaviour
{
    private Dictionary<string, Action<ISFSObject>> responsesCallbacks = new Dictionary<string, Action<ISFSObject>>();

    public void SetResponseCallback(string response, Action<ISFSObject> callback)
    {
        responsesCallbacks[response] = callback;
    }

    public void ClearResponseCallback(string response)
    {
        responsesCallbacks.Remove(response);
    }

    public bool HasResponseCallback(string response)
    {
        return responsesCallbacks.ContainsKey(response) && responsesCallbacks[response] != null;
    }

    /// <summary>
    /// Throws if no callback is registered or if it is null, so check HasResponseCallback first.
    /// </summary>
    public void HandleResponse(string response, ISFSObject sfsObject)
    {
        responsesCallbacks[response](sfsObject);
    }
}
