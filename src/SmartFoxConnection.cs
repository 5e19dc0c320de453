/*
 * Holds the shared SmartFox client and static user and server data, and logs out and disconnects
 * the client when its host object is destroyed or the application quits. Reading or setting
 * Connection first creates that persistent host object if none exists. The client itself stays
 * null until it is assigned, which IsInitialized reports.
 */
using Sfs2X;
using Sfs2X.Requests;
using UnityEngine;

public class SmartFoxConnection : MonoBehaviour
{
    public static LoggedInUserData LoggedInUser = new LoggedInUserData();
    public static ServerData ServerData = new ServerData();

    private static SmartFoxConnection mInstance;
    private static SmartFox sfs;

    public static SmartFox Connection
    {
        get
        {
            if (mInstance == null)
            {
                GameObject mySFS = new GameObject("SmartFoxConnection");
                mInstance = mySFS.AddComponent<SmartFoxConnection>();
            }

            return sfs;
        }
        set
        {
            if (mInstance == null)
            {
                GameObject mySFS = new GameObject("SmartFoxConnection");
                mInstance = mySFS.AddComponent<SmartFoxConnection>();
            }
            sfs = value;
        }
    }

    public static bool IsInitialized
    {
        get { return sfs != null; }
    }

    void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    void OnDestroy()
    {
        CleanupConnection();
    }

    void OnApplicationQuit()
    {
        CleanupConnection();
    }

    private void CleanupConnection()
    {
        // A logout is sent before disconnecting, and only to a connected client.
        if (sfs != null && sfs.IsConnected)
        {
            sfs.Send(new LogoutRequest());
            sfs.Disconnect();
        }
    }
}
