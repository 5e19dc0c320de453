/*
 * Builds a picker of the squad awards the given squad may use, drawn from the asset database,
 * followed by a trailing entry that shows EmptyAwardIcon with ID 0. Entries report clicks to
 * SelectIconById, which highlights the match and stores the id. Select hands the stored id to
 * OnSelect without hiding the popup. ClearIconList and AddIcon let callers build the list by hand
 * with the same click wiring, instead of using DisplayAwardList.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using SO;

public class PopupSelectSquadAward : MonoBehaviour
{

	public ScrollRect ScrollAwardList;
	[Header("Resources")]
	public Sprite EmptyAwardIcon;
	public GameObject PrefabIconEntry;

	private List<SelectIconEntry> iconList = new List<SelectIconEntry>();
	private int selectedIconId = -1;

	public Action<int> OnSelect = (id) => { };

	public void DisplayAwardList(SquadData squad)
	{
		Utils.RemoveChildrenFromTransform(ScrollAwardList.content);

		iconList.Clear();

		foreach (SquadAward award in Database.Asset.SquadAwards.Values)
		{
			if(award.AvailableForSquad(squad))
			{
				GameObject iconEntryObject = Instantiate(PrefabIconEntry, ScrollAwardList.content);

				SelectIconEntry iconEntry = iconEntryObject.GetComponent<SelectIconEntry>();
				iconEntry.DisplayImage(award.Image);
				iconEntry.ID = award.id;
				iconEntry.OnSelect = SelectIconById;

				iconList.Add(iconEntry);
			}
		}
		GameObject clearIconEntryObject = Instantiate(PrefabIconEntry, ScrollAwardList.content);
		SelectIconEntry clearIconEntry = clearIconEntryObject.GetComponent<SelectIconEntry>();
		clearIconEntry.DisplayImage(EmptyAwardIcon);
		// Given ID 0 and added to iconList, so selecting it is highlighted and reported like any
		// award.
		clearIconEntry.ID = 0;
		clearIconEntry.OnSelect = SelectIconById;
		iconList.Add(clearIconEntry);

		// Preselects id 1 on every rebuild; Select reports 1 even if no listed award has that id.
		SelectIconById(1);
	}

	public void ClearIconList()
	{
		Utils.RemoveChildrenFromTransform(ScrollAwardList.content);
		// Emptying iconList along with the children stops SelectIconById from iterating the
		// removed entries.
		iconList.Clear();
	}

	/// <summary>
	/// Appends one entry to the content and to iconList without changing the selection, so call
	/// SelectIconById afterwards if something should be highlighted.
	/// </summary>
	public void AddIcon(Sprite image, int id)
	{
		GameObject iconEntryObject = Instantiate(PrefabIconEntry, ScrollAwardList.content);

		SelectIconEntry iconEntry = iconEntryObject.GetComponent<SelectIconEntry>();
		iconEntry.DisplayImage(image);
		iconEntry.ID = id;
		iconEntry.OnSelect = SelectIconById;

		iconList.Add(iconEntry);
	}

	//============================================
	//	Button callbacks
	//============================================
	public void SelectIconById(int id)
	{
		foreach (SelectIconEntry iconEntry in iconList)
		{
			iconEntry.MarkSelected(iconEntry.ID == id);
		}
		// Stored even when nothing matches. For example, id 7 with only ids 1 and 0 listed leaves
		// every entry unmarked, yet Select reports 7.
		selectedIconId = id;
	}

	/// <summary>
	/// Notify about the selected icon
	/// </summary>
	public void Select()
	{
		OnSelect(selectedIconId);
	}
}
