/*
 * Builds a picker of the avatars the logged-in user owns, taken from the server's avatar
 * catalogue, and reports the chosen id through OnSelect. Each entry calls back into
 * SelectIconById, which highlights matching entries and stores the id. Select then hides the popup
 * and passes that stored id on.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;	
public class PopupSelectAvatar : MonoBehaviour 
{
	public ScrollRect ScrollIconList;
	[Header("Resources")]
	public GameObject PrefabIconEntry;
	public GameObject PrefabGoToAvatarShop;

	/// <summary>
	/// Holds only avatar entries; the shop entry added after them is never in this list, so it is
	/// never marked.
	/// </summary>
	private List<SelectIconEntry> iconList = new List<SelectIconEntry>();
	/// <summary>
	/// Stays -1 until SelectIconById first runs; DisplayIconList sets it to 1 on each rebuild.
	/// </summary>
	private int selectedIconId = -1;

	public Action<int> OnSelect = (id) => { };

	public void DisplayIconList()
	{
		Utils.RemoveChildrenFromTransform(ScrollIconList.content);

		iconList.Clear();

		foreach (Avatar avatar in SmartFoxConnection.ServerData.Avatars.Values)
		{
			if (SmartFoxConnection.LoggedInUser.Avatars.Contains(avatar.AvatarId))
			{
				GameObject iconEntryObject = Instantiate(PrefabIconEntry, ScrollIconList.content);

				SelectIconEntry iconEntry = iconEntryObject.GetComponent<SelectIconEntry>();
				iconEntry.DisplayImage(IconRepository.Instance.GetAvatarIcon(avatar));
				iconEntry.DisplayUIEFfect(avatar.Effect);
				iconEntry.ID = avatar.AvatarId;
				iconEntry.OnSelect = SelectIconById;

				iconList.Add(iconEntry);
			}
		}
		Instantiate(PrefabGoToAvatarShop, ScrollIconList.content);

		// Preselects id 1. If no owned avatar has that id, every entry is unmarked, but Select
		// still reports 1.
		SelectIconById(1);
	}

	//============================================
	//	Button callbacks
	//============================================
	public void SelectIconById(int id)
	{
		foreach (SelectIconEntry iconEntry in iconList)
		{
			// Marks each entry whose ID equals id and clears every other entry, so duplicate ids
			// would all be marked.
			iconEntry.MarkSelected(iconEntry.ID == id);
		}
		selectedIconId = id;
	}

	/// <summary>
	/// Hide the popup and notify about the selected icon
	/// </summary>
	public void Select()
	{
		gameObject.SetActive(false);
		OnSelect(selectedIconId);
	}
}
