/*
 * Shows a short feed of in-game kill messages spawned from a pool into a container. Each spawned
 * message is wrapped in an entry that holds its expiry time. Update despawns entries whose time
 * has passed. Adding a message trims the list back to MaxMessages by dropping the oldest entry.
 * ClearMessages despawns all entries at once. Despawning goes through IngameMessageEntry, so any
 * icons attached as its children also return to the pool.
 */
using System.Collections.Generic;
using Ez.Pooly;
using UnityEngine;
using UnityEngine.UI;

public class MessageDisplay : MonoBehaviour
{
    private void Update()
    {
        List<MessageDisplay.MessageEntry> expiredEntries = new List<MessageDisplay.MessageEntry>();
        // Expired entries are removed in a second loop, because removing from a List while
        // enumerating it throws InvalidOperationException.
        using (List<MessageDisplay.MessageEntry>.Enumerator enumerator = this.currentMessages.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                MessageDisplay.MessageEntry messageEntry = enumerator.Current;
                if (messageEntry.ExpireTimestamp <= Time.time)
                {
                    messageEntry.MessageComponent.DespawnThis();
                    expiredEntries.Add(messageEntry);
                }
            }
        }
        foreach (MessageDisplay.MessageEntry item in expiredEntries)
        {
            this.currentMessages.Remove(item);
        }
    }

    public void ClearMessages()
    {
        foreach (MessageDisplay.MessageEntry messageEntry in this.currentMessages)
        {
            messageEntry.MessageComponent.DespawnThis();
        }
        this.currentMessages.Clear();
    }

    public void AddPlayerKillMessage(PlayerInGame killer, PlayerInGame target)
    {
        // No kill messages are added once the HUD reports that the round is over.
        if (PlayerHUD.Instance.roundOver)
        {
            return;
        }
        GameObject messageObject = Pooly.Spawn("IngameMessage_PlayerKilled", Vector3.zero, Quaternion.identity, Vector3.one, this.MessagesContainer.transform).gameObject;
        messageObject.GetComponent<IngameMessageEntry>();
        messageObject.GetComponent<MessagePlayerKilledDisplay>().DisplayKillMessage(killer, target);
        // Each message lives five seconds: one spawned at Time.time 12.0 expires once Time.time
        // reaches 17.0.
        this.currentMessages.Add(new MessageDisplay.MessageEntry(messageObject, Time.time + 5f));
        this.CheckMessageLimit();
    }

    private void AddIconToMessage(IngameMessageEntry messageEntry, Sprite iconSprite)
    {
        GameObject iconObject = Pooly.Spawn("ComplexMessage_Icon", Vector3.zero, Quaternion.identity, Vector3.one, messageEntry.transform).gameObject;
        iconObject.GetComponent<Image>().sprite = iconSprite;
        // Registering the icon as a child lets the entry's DespawnThis return it to the pool along
        // with the message.
        messageEntry.AddChild(iconObject);
    }

    private void DisplayPlayerInfo(GameObject infoObject, PlayerInGame playerInfo)
    {
        infoObject.GetComponent<MessagePlayerInfoDisplay>().DisplayPlayerInfo(playerInfo);
    }

    private void CheckMessageLimit()
    {
        // Each call removes only the oldest entry. That is enough because each add grows the list
        // by one: with MaxMessages 3, a fourth message evicts index 0.
        if (this.currentMessages.Count > this.MaxMessages)
        {
            MessageDisplay.MessageEntry messageEntry = this.currentMessages[0];
            messageEntry.MessageComponent.DespawnThis();
            this.currentMessages.Remove(messageEntry);
        }
    }

    public GameObject MessagesContainer;

    [Header("Resources")]
    public GameObject PrefabMessage;

    public GameObject PrefabMessageIcon;

    public GameObject PrefabMessagePlayerInfo;

    public int MaxMessages = 3;

    private List<MessageDisplay.MessageEntry> currentMessages = new List<MessageDisplay.MessageEntry>();

    private class MessageEntry
    {
        public MessageEntry(GameObject messageObject, float expireTimestamp)
        {
            this.MessageObject = messageObject;
            this.MessageComponent = messageObject.GetComponent<IngameMessageEntry>();
            this.ExpireTimestamp = expireTimestamp;
        }

        public GameObject MessageObject;

        public IngameMessageEntry MessageComponent;

        public float ExpireTimestamp;
    }
}
