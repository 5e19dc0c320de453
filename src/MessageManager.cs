/*
 * Keeps a timed list of text messages: each added message lives for messageStoreTime seconds,
 * counted down every frame, and is then dropped. The PlayerHUD is told to redraw whenever the list
 * changes.
 */
using System.Collections.Generic;
using UnityEngine;

public class MessageManager : MonoBehaviour
{
    public float messageStoreTime = 3;

    public List<MessageEntry> messageList = new List<MessageEntry>();

    private PlayerHUD playerHUD;

    void Awake()
    {
        playerHUD = FindObjectOfType<PlayerHUD>();
    }

    void Update()
    {
        // Removal waits until after the loop; index - j adjusts for items already removed.
        List<int> indicesToRemove = new List<int>();

        for (int i = 0; i < messageList.Count; i++)
        {
            messageList[i].timer -= Time.deltaTime;
            if (messageList[i].timer <= 0)
            {
                indicesToRemove.Add(i);
            }
        }

        int j = 0;
        foreach (int index in indicesToRemove)
        {
            messageList.RemoveAt(index - j);
            j++;
        }

        // Redraws only on frames where something expired.
        if (indicesToRemove.Count > 0)
        {
            playerHUD.UpdateMessageList();
        }
    }

    public void AddMessage(string message)
    {
        messageList.Add(new MessageEntry(message, messageStoreTime));
        playerHUD.UpdateMessageList();
    }
}
