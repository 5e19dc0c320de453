/*
 * Lists every system message for the current language in a scroll view, rebuilt on each enable,
 * with no filtering of messages already shown. It sends the same getSystemMessages request with
 * the language id as the popup controller.
 */
using I2.Loc;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;

public class SystemMessagesPanelController : MonoBehaviour {

	public ScrollRect ScrollRectMessages;

	public GameObject PrefabSystemMessage;

	public void OnEnable() {
		LoadMessagesFromServer();
	}

	private void LoadMessagesFromServer() {
		Utils.RemoveChildrenFromTransform(ScrollRectMessages.content);

		ISFSObject requestData = new SFSObject();
		requestData.PutInt("language", Utils.GetLanguageID(LocalizationManager.CurrentLanguage));
		MainMenuServerConnector.Instance.SendCommandAndWaitForResponse("getSystemMessages", requestData, delegate(ISFSObject response) {
			ISFSArray sfsMessages = response.GetSFSArray("messages");
			foreach(ISFSObject sfsMessage in sfsMessages) {
				GameObject entry = Instantiate(PrefabSystemMessage, ScrollRectMessages.content);
				// The message text goes to the first Text component found in the entry's
				// hierarchy.
				entry.GetComponentInChildren<Text>().text = sfsMessage.GetUtfString("message");
			}
		});
	}

}
