/*
 * Shows one squad in a list: number, name, public or moderated label, emblem, member count out of
 * the maximum, and total score. Clicking the row invokes OnSelect, and squadId keeps the id given
 * at setup.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using System;

public class SquadEntry : MonoBehaviour, UnityEngine.EventSystems.IPointerClickHandler
{
	public FindJoinSquadMenuController SquadMenuController;

	public int squadId;

	public Text Number;
	public Image Emblem;
	public Text Name;
	public Text SquadType;
	public Text MembersCount;
	public Text TotalScore;

	public Action OnSelect = () => { };

	public void SetupSquadData(int id, string number, int emblemIconId, string name, int squadType, int membersCount, int maxMembers, int squadScore)
	{
		squadId = id;
		Number.text = number;
		Name.text = name;
		// Only the public type switches the label on here; every other type value takes the
		// moderated text.
		if (squadType == Constants.SQUAD_TYPE_PUBLIC)
		{
			SquadType.gameObject.SetActive(true);
			SquadType.text = I2.Loc.LocalizationManager.GetTranslation("Squad/type_public");
		}
		else
			SquadType.text = "<color=#0BC8F9FF>" + I2.Loc.LocalizationManager.GetTranslation("Squad/type_moderated") + "</color>";
		Emblem.sprite = IconRepository.Instance.GetEmblemIcon(emblemIconId);
		// Formatted as count/max, so 12 members out of 30 shows 12/30.
		MembersCount.text = membersCount.ToString() + "/" + maxMembers;
		TotalScore.text = squadScore.ToString();
	}

	public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
	{
		OnSelect();
	}

}
