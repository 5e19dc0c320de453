/*
 * Fills one friend row's avatar, rank icon and name from a server object, and reports the row's
 * user id to OnSelect when it is selected.
 */
using Sfs2X.Entities.Data;
using System;
using UnityEngine;
using UnityEngine.UI;

public class FriendEntry : MonoBehaviour {

	public Image ImageAvatar;
	public Image ImageRank;
	public Text TextUsername;

	/// <summary>
	/// Starts as an empty delegate, so Select does nothing until a handler is assigned.
	/// </summary>
	public Action<int> OnSelect = delegate(int id) {

	};

	private int userId;

	public void DisplayFriendData(ISFSObject sfsObject) {
		ImageAvatar.sprite = IconRepository.Instance.GetAvatarIcon(sfsObject.GetInt("avatarId"));
		ImageRank.sprite = IconRepository.Instance.GetUserRankIcon(sfsObject.GetInt("rank"));
		TextUsername.text = Utils.GetFormattedUsernameFromSFS(sfsObject);
		userId = sfsObject.GetInt("id");
	}

	public void Select() {
		OnSelect(userId);
	}

}
