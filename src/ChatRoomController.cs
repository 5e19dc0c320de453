/*
 * Runs the chat panel, which has a global room and a squad room. Switching tabs leaves the
 * previous server room, enters the new one and rebuilds that room's scroll view from the returned
 * history. While the panel is enabled, server callbacks append live messages to the current room's
 * view, trimming the oldest entries, and update the member count. currentChatRoom is the state
 * every method reads to pick the room, scroll view and send rules. Selecting a message hides the
 * panel and opens the sender's profile.
 */
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;

public class ChatRoomController : MonoBehaviour
{
    /// <summary>
    /// Room ids passed to the server connector and compared with currentChatRoom: 0 is the global
    /// room and 1 the squad room.
    /// </summary>
    private static int CHAT_ROOM_TYPE_GLOBAL = 0;
    private static int CHAT_ROOM_TYPE_SQUAD = 1;

    public Button TabGlobal;
	public Button TabSquad;
	public Text TabGlobalText;
	public Text TabSquadText;
	public GameObject ContentArea;
	public GameObject ContentGlobal;
	public GameObject ContentSquad;
	public ScrollRect GlobalMessagesScrollView;
	public ScrollRect SquadMessagesScrollView;

	public GameObject InputAndSendObject;
    public InputField MessageInput;
    public Text FreeMessagesText;
    [SerializeField]
    private GameObject cannotSendGlobal;
    public Button SendButton;
    public Button PayToSendButton;

    public GameObject MessageEntryPrefab;

	public MainMenuController menuController;
	public MainMenuServerConnector serverConnector;

	/// <summary>
	/// Each channel is divided by 255 to map 0–255 values onto Unity's 0–1 range, so 204/255 is
	/// about 0.8. The active colour is (1, 0.8, 0) and the inactive grey is about 0.6 on each
	/// channel.
	/// </summary>
	public Color ActiveTabColor = new Color(255.0f / 255.0f,
										   204.0f / 255.0f,
										   0f / 255.0f,
										   1f);
	public Color ActiveTextColor = new Color(255.0f / 255.0f,
										    204.0f / 255.0f,
										    0f / 255.0f,
										    1f);
	public Color InactiveTabColor = new Color(153f / 255.0f,
										     153f / 255.0f,
										     153f / 255.0f,
										     1f);
	public Color InactiveTextColor = new Color(153f / 255.0f,
											  153f / 255.0f,
											  153f / 255.0f,
											  1f);
    public Color FreeMessagesColor = new Color(255.0f / 255.0f,
                                              204.0f / 255.0f,
                                              0.0f / 255.0f,
                                              1f);
    /// <summary>
    /// Unlike the other colours, the green channel here is written directly as 0.9.
    /// </summary>
    public Color UsersInChatColor = new Color(0f / 255f,
                                              0.9f,
                                              0f / 255f,
                                              1f);

    /// <summary>
    /// Starts at -1, which matches neither room until SwitchChatRoom sets it;
    /// getCurrentChatRoomScrollView returns null for that value.
    /// </summary>
    public int currentChatRoom = -1;

    public bool readMessagesOnEnable;

    /// <summary>
    /// Last member count sent by the server; it starts at 0 and is shown only outside the global
    /// room.
    /// </summary>
    private int usersInChat;

    private void OnEnable()
    {
        // A Squad of 0 means no squad, so the squad tab is disabled; a player who has joined one
        // since gets it back.
        if (SmartFoxConnection.LoggedInUser.Squad == 0)
        {
            TabSquad.interactable = false;
        }
        else
        {
            TabSquad.interactable = true;
        }
        UpdateUnreadMessages();
        if (readMessagesOnEnable)
        {
            DisplayMessages();
        }
        UpdateTextUsersInChat();
        // Each enable registers both callbacks on the connector again.
        serverConnector.SetChatNewMessageCallback((message) =>
        {
            // Messages that arrive while the panel is hidden are dropped, not queued.
            if (!gameObject.activeInHierarchy)
                return;

            ChatMessage newMessage = new ChatMessage(message);
            // Remove oldest messages if exceeding limit
            if (getCurrentChatRoomScrollView().content.childCount >= SmartFoxConnection.ServerData.MaxMessagesInChat)
            {
                // Once the room holds MaxMessagesInChat entries or more, the oldest (first)
                // children are destroyed before the new entry is added. Destroy is deferred until
                // the end of the frame, so childCount does not drop inside this loop and each pass
                // takes the next child.
                for (int i = SmartFoxConnection.ServerData.MaxMessagesInChat - 1; i < getCurrentChatRoomScrollView().content.childCount; i++)
                {
                    Destroy(getCurrentChatRoomScrollView().content.GetChild(i - SmartFoxConnection.ServerData.MaxMessagesInChat + 1).gameObject);
                }
            }

            GameObject chatMessageEntry = Instantiate(MessageEntryPrefab, getCurrentChatRoomScrollView().content);
            chatMessageEntry.transform.SetAsLastSibling();
            // The handler captures newMessage, so a click opens that message's sender.
            chatMessageEntry.GetComponent<ChatMessageEntry>().OnClick = () => { OnMessageSelected(newMessage.UserId); };
            chatMessageEntry.GetComponent<ChatMessageEntry>().SetupMessageData(newMessage, currentChatRoom == CHAT_ROOM_TYPE_SQUAD);
            // A verticalNormalizedPosition of 0 is the bottom of the list. The view jumps to the
            // newest entry only for the player's own messages in the global room.
            if (newMessage.UserId == SmartFoxConnection.LoggedInUser.UserId && currentChatRoom == CHAT_ROOM_TYPE_GLOBAL)
            {
                getCurrentChatRoomScrollView().verticalNormalizedPosition = 0f;
            }
        });
        serverConnector.SetChatMembersUpdateCallback((update) =>
        {
            // The update payload carries the count under the key chatMembers.
            usersInChat = update.GetInt("chatMembers");
            UpdateTextUsersInChat();
        });

        // Runs last, so the send button matches the current room and the player's rank.
        UpdateCannotSendGlobalDisplay();
    }

    private void OnDisable()
    {
        // Disabling always leaves the room held in currentChatRoom, whatever its value, and the
        // result callback is ignored.
        serverConnector.ChatLeave(currentChatRoom, (result) => { });
    }

    public void DisplayMessages()
    {
        // The content stays hidden until the ChatEnter callback has rebuilt the list and turns it
        // back on.
        ContentArea.SetActive(false);
        GetChatMessagesFromServer();
    }

    private void UpdateCannotSendGlobalDisplay()
    {
        // Only the global room has a rank gate. Below MinRankGlobalChat the notice is shown and
        // SendButton is disabled; any other room value enables sending.
        if (currentChatRoom == CHAT_ROOM_TYPE_GLOBAL)
        {
            if (SmartFoxConnection.LoggedInUser.Rank >= SmartFoxConnection.ServerData.MinRankGlobalChat)
            {
                cannotSendGlobal.SetActive(false);
                SendButton.interactable = true;
            }
            else
            {
                cannotSendGlobal.SetActive(true);
                SendButton.interactable = false;
            }
        }
        else
        {
            cannotSendGlobal.SetActive(false);
            SendButton.interactable = true;
        }
    }

	public void SwitchChatRoom(int chatRoom)
	{
        // Reselecting the room that the visible panel already shows does nothing. When the panel
        // is inactive, the same room is entered and loaded again.
        if (currentChatRoom == chatRoom && gameObject.activeInHierarchy)
            return;

        // The previous room is left before currentChatRoom changes, so ChatLeave receives the old
        // id.
        serverConnector.ChatLeave(currentChatRoom, (result) => { });
        currentChatRoom = chatRoom;

        if (currentChatRoom == CHAT_ROOM_TYPE_GLOBAL)
        {
            TabGlobal.GetComponent<Image>().color = ActiveTabColor;
            TabGlobalText.color = ActiveTextColor;
            TabSquad.GetComponent<Image>().color = InactiveTabColor;
            TabSquadText.color = InactiveTextColor;
            ContentGlobal.SetActive(true);
            ContentSquad.SetActive(false);
            InputAndSendObject.SetActive(true);
        }
        else if (currentChatRoom == CHAT_ROOM_TYPE_SQUAD)
        {
            TabGlobal.GetComponent<Image>().color = InactiveTabColor;
            TabGlobalText.color = InactiveTextColor;
            TabSquad.GetComponent<Image>().color = ActiveTabColor;
            TabSquadText.color = ActiveTextColor;
            ContentGlobal.SetActive(false);
            ContentSquad.SetActive(true);
            // Without a squad, the squad history is still loaded, but the input row is hidden.
            if (SmartFoxConnection.LoggedInUser.Squad >= 1)
                InputAndSendObject.SetActive(true);
            else
                InputAndSendObject.SetActive(false);
            menuController.ClearUnreadSquadChatMessages();
        }
        // Every switch reloads the history, then refreshes the member text and the send
        // permissions for the new room.
        DisplayMessages();
        UpdateTextUsersInChat();
        UpdateCannotSendGlobalDisplay();
    }

	public void OnTabGlobal()
	{
        SwitchChatRoom(CHAT_ROOM_TYPE_GLOBAL);
    }

	public void OnTabSquad()
	{
        SwitchChatRoom(CHAT_ROOM_TYPE_SQUAD);
    }

    public void GetChatMessagesFromServer()
    {
        serverConnector.ChatEnter(currentChatRoom, (rq) =>
        {           
            // The history replaces the room's entries: they are appended in array order, each added
            // as the last sibling.
            Utils.RemoveChildrenFromTransform(getCurrentChatRoomScrollView().content);
            ISFSArray chatMessages = rq.GetSFSArray("chatMessages");
            for (int i = 0; i < chatMessages.Size(); i++)
            {
                ChatMessage message = new ChatMessage(chatMessages.GetSFSObject(i));
                GameObject chatMessageEntry = Instantiate(MessageEntryPrefab, getCurrentChatRoomScrollView().content);
                chatMessageEntry.transform.SetAsLastSibling();
                chatMessageEntry.GetComponent<ChatMessageEntry>().OnClick = () => { OnMessageSelected(message.UserId); };
                chatMessageEntry.GetComponent<ChatMessageEntry>().SetupMessageData(message, currentChatRoom == CHAT_ROOM_TYPE_SQUAD);
            }
            ContentArea.SetActive(true);
        });
    }

    /// <summary>
    /// Maps currentChatRoom to its scroll view; any value other than 0 or 1 gives null.
    /// </summary>
    private ScrollRect getCurrentChatRoomScrollView()
    {
        if (currentChatRoom == CHAT_ROOM_TYPE_GLOBAL)
        {
            return GlobalMessagesScrollView;
        }
        else if(currentChatRoom == CHAT_ROOM_TYPE_SQUAD)
        {
            return SquadMessagesScrollView;
        }
        return null;
    }

    public void UpdateUnreadMessages()
    {
        if (SmartFoxConnection.LoggedInUser.UnreadSquadChatMessages == 0)
        {
            // With 0 unread, the label is the translated squad name alone. With 3 unread, it is
            // that name followed by " (3)".
            TabSquad.GetComponentInChildren<Text>().text = I2.Loc.LocalizationManager.GetTranslation("Chat/chat_squad");
        }
        else
        {
            TabSquad.GetComponentInChildren<Text>().text = I2.Loc.LocalizationManager.GetTranslation("Chat/chat_squad") + " (" +
                SmartFoxConnection.LoggedInUser.UnreadSquadChatMessages + ")";
        }
    }

    public void UpdateTextUsersInChat()
    {
        // In the global room the text is left unchanged, so the member count appears only in the
        // squad room.
        if (currentChatRoom == CHAT_ROOM_TYPE_GLOBAL)
            return;
        FreeMessagesText.color = UsersInChatColor;
        FreeMessagesText.text = "В ЧАТЕ: " + usersInChat;
    }

    public bool IsEmptyMessage()
    {
        // A message counts as empty when nothing remains after newlines become spaces and the ends
        // are trimmed; for example, " \n " is empty.
        return MessageInput.text.Replace("\n", " ").Trim().Length == 0;
    }

    public void OnSend()
    {
        if (IsEmptyMessage())
            return;

        // Uses the same normalisation as IsEmptyMessage, so "  hi\nthere \n" is sent as "hi
        // there". The input is cleared before sending.
        string message = MessageInput.text.Replace("\n", " ").Trim();
        MessageInput.text = "";

        DarkTonic.MasterAudio.MasterAudio.PlaySound("ui_send_chat_message");
        // OnSend adds no entry itself; entries are only created from server data in the callbacks.
        serverConnector.ChatSendMessage(currentChatRoom, message);
    }

    public void OnPayToSend()
    {
        if (IsEmptyMessage())
            return;

        // PayMoney decides success. Only on success is the resource display refreshed and the
        // message sent, and OnSend checks for emptiness again. On failure, the text stays in the
        // input and an error is shown.
        if (SmartFoxConnection.LoggedInUser.PayMoney(SmartFoxConnection.ServerData.CostSendMessage))
        {
            menuController.UpdateResourcesDisplay();
            OnSend();
        }
        else
        {
            menuController.DisplayErrorMessage("Недостаточно денег!");
        }
    }

    public void OnLeave()
    {
        // Clearing the callback first stops live messages from being added after leaving.
        serverConnector.SetChatNewMessageCallback(null);
        serverConnector.ChatLeave(currentChatRoom, (result) => { });
        menuController.SwitchToMainMenuPanel();
    }

    public void OnMessageSelected(int messageSenderUserId)
    {
        // Deactivating the panel runs OnDisable, which leaves the current room before the profile
        // panel opens.
        gameObject.SetActive(false);
        menuController.DisplayUserInfoPanel(messageSenderUserId);
    }
}
