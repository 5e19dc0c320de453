/*
 * Runs the squad chat view. While the view is enabled, it holds a new-message callback on the
 * server connector and joins the squad chat room; on disable, it drops the callback and leaves the
 * room. Each incoming message becomes a prefab entry placed at the top of the scroll content, and
 * the oldest entries are trimmed once the server's message cap is reached. OnSend trims the input
 * and sends it to the same room.
 */
using UnityEngine;
using UnityEngine.UI;
using Sfs2X;
using Sfs2X.Core;
using System;
using Sfs2X.Entities;
using Sfs2X.Requests;
using Sfs2X.Entities.Data;
using DarkTonic.MasterAudio;

public class SquadChatController : MonoBehaviour
{

	public GameObject ContentArea;

	public InputField MessageInput;
	public ScrollRect ChatMessagesScrollView;
	public GameObject ChatMessagePrefab;

	public MainMenuController menuController;
	public MainMenuServerConnector serverConnector;

	private int usersInChat;

	void OnEnable()
	{
		serverConnector.SetChatNewMessageCallback((ISFSObject message) =>
		{
			ChatMessage newMessage = new ChatMessage(message);

			if (ChatMessagesScrollView.content.childCount >= SmartFoxConnection.ServerData.MaxMessagesInChat)
			{
				// Newest entries come first, so indices from MaxMessagesInChat - 1 upward hold the
				// oldest messages. Destroy is deferred to the end of the frame, so childCount does
				// not change during the loop. For example, a cap of 50 with 50 children destroys
				// index 49, and 50 remain after the add below.
				for (int i = SmartFoxConnection.ServerData.MaxMessagesInChat - 1; i < ChatMessagesScrollView.content.childCount; i++)
				{
					Destroy(ChatMessagesScrollView.content.GetChild(i).gameObject);
				}
			}

			GameObject newMessageEntry = Instantiate(ChatMessagePrefab, ChatMessagesScrollView.content);
			// Putting the new entry at the top is what makes the trim above remove the oldest
			// messages.
			newMessageEntry.transform.SetAsFirstSibling();
			newMessageEntry.GetComponent<SquadChatMessageEntry>().OnClick = () =>
			{
				menuController.DisplayUserInfoPanel(newMessage.UserId);
			};
			newMessageEntry.GetComponent<SquadChatMessageEntry>().DisplayMessage(newMessage);
		});

		GetChatMessagesFromServer();
	}

	void OnDisable()
	{
		// Clearing the callback first stops incoming messages from creating entries while the view
		// is inactive.
		serverConnector.SetChatNewMessageCallback(null);
		serverConnector.ChatLeave(Constants.CHAT_ROOM_TYPE_SQUAD, delegate (ISFSObject result)
		{

		});
	}

	public void GetChatMessagesFromServer()
	{
		ContentArea.SetActive(false);
		serverConnector.ChatEnter(Constants.CHAT_ROOM_TYPE_SQUAD, delegate (ISFSObject result)
		{

		});
	}

	public bool IsEmptyMessage()
	{
		// Newlines become spaces before trimming, so input made only of line breaks and spaces
		// counts as empty.
		string message = MessageInput.text.Replace("\n", " ").Trim();
		if (message.Length == 0)
			return true;
		return false;
	}

	public void OnSend()
	{
		if (IsEmptyMessage())
			return;

		string message = MessageInput.text.Replace("\n", " ").Trim();
		MasterAudio.PlaySound("ui_send_chat_message");
		serverConnector.ChatSendMessage(Constants.CHAT_ROOM_TYPE_SQUAD, message);
		MessageInput.text = "";
	}
}
