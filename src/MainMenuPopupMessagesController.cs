/*
 * Shows the server's system messages one at a time as popups and skips those the player has
 * already dismissed. Dismissed ids persist in PlayerPrefs as a pipe-separated list. The list is
 * read on Awake and written once the last message is passed, and the request is sent on Start.
 */
using I2.Loc;
using Sfs2X.Entities.Data;
using System;
using System.Collections.Generic;
using UnityEngine;

public class MainMenuPopupMessagesController : MonoBehaviour {

	private List<int> shownMessages = new List<int>();

	void Awake() {
		ReadShownMessagesPrefs();
	}

	void Start() {
		LoadMessagesFromServer();
	}

	private void LoadMessagesFromServer() {
		ISFSObject requestData = new SFSObject();
		requestData.PutInt("language", Utils.GetLanguageID(LocalizationManager.CurrentLanguage));
		MainMenuServerConnector.Instance.SendCommandAndWaitForResponse("getSystemMessages", requestData, delegate(ISFSObject response) {
			ISFSArray sfsMessages = response.GetSFSArray("messages");
			// Declared as null first so the delegate body can call itself. Each call handles one
			// index and moves on at once for a shown id, or from the popup's close callback
			// otherwise.
			Action<int> readMessage = null;
			readMessage = delegate(int messageIndex) {
				// Past the last message, e.g. index 3 of 3 messages, the ids are saved and the
				// popup hidden.
				if(messageIndex >= sfsMessages.Count) {
					SaveShownMessagesPrefs();
					MainMenuController.Instance.HideSimpleMessage();
					return;
				}
				ISFSObject sfsMessage = sfsMessages.GetSFSObject(messageIndex);
				if(this.shownMessages.Contains(sfsMessage.GetInt("id"))) {
					readMessage(messageIndex + 1);
					return;
				}
				MainMenuController.Instance.DisplaySimpleMessage(sfsMessage.GetUtfString("message"),
					delegate() {
						if(!this.shownMessages.Contains(sfsMessage.GetInt("id"))) {
							this.shownMessages.Add(sfsMessage.GetInt("id"));
						}
						readMessage(messageIndex + 1);
					});
			};
			readMessage(0);
		});
	}

	private void ReadShownMessagesPrefs() {
		string prefs = PlayerPrefs.GetString("ShownMessages", "");
		if(!string.IsNullOrEmpty(prefs)) {
			// A stored value of 3|7 gives ids 3 and 7; int.Parse throws if a piece is not an
			// integer.
			foreach(string idStr in prefs.Split(new char[]{'|'})) {
				shownMessages.Add(int.Parse(idStr));
			}
		}
	}

	private void SaveShownMessagesPrefs() {
		string[] ids = new string[shownMessages.Count];
		for(int i = 0; i < shownMessages.Count; ++i) {
			ids[i] = shownMessages[i].ToString();
		}
		PlayerPrefs.SetString("ShownMessages", String.Join("|", ids));
		PlayerPrefs.Save();
	}

}
