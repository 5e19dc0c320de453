/*
 * Holds one message and its remaining seconds; both timestamps start at -1 and aren't set here.
 */
using UnityEngine;

public class MessageEntry
{
    public string message;
    public float timer;
    public float appearTimestamp = -1;
    public float disappearTimestamp = -1;

    public MessageEntry(string message, float storeTime)
    {
        this.message = message;
        this.timer = storeTime;
    }
}
