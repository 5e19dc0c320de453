/*
 * Shows one incoming squad invitation (emblem, name and score) and keeps its squad ID. Select
 * opens that squad's info panel, and Accept and Decline hand the ID to callbacks the owner sets.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class SquadInviteEntry : MonoBehaviour {

	public Image ImageEmblem;
	public Text TextName;
	public Text TextScore;
	public Action<int> OnAccept = id => {};
	public Action<int> OnDecline = id => {};

	private int squadId;

	public void DisplayInvitation(SquadInvite invite) {
		ImageEmblem.sprite = IconRepository.Instance.GetEmblemIcon(invite.EmblemId);
		TextName.text = invite.SquadName;
		TextScore.text = invite.SquadScore.ToString();
		squadId = invite.SquadId;
	}

	public void Select() {
		MainMenuController.Instance.DisplaySquadInfoPanel(squadId);
	}

	public void Accept() {
		OnAccept(squadId);
	}

	public void Decline() {
		OnDecline(squadId);
	}
}
