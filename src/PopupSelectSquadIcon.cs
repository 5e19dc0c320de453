/*
 * Builds a picker of the emblems the logged-in user owns, drawn from the server's emblem
 * catalogue, followed by a link entry from PrefabGoToEmblemShop that is not tracked in iconList.
 * Clicks flow into SelectIconById, which highlights matching entries and remembers the id for
 * Select to pass to OnSelect; the popup stays active. ClearIconList and AddIcon allow building the
 * list by hand with the same click wiring.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;	
public class PopupSelectSquadIcon : MonoBehaviour 
{
	public ScrollRect ScrollIconList;
	[Header("Resources")]
	public GameObject PrefabIconEntry;
	public GameObject PrefabGoToEmblemShop;
	private List<SelectIconEntry> iconList = new List<SelectIconEntry>();
	private int selectedIconId = -1;

	public Action<int> OnSelect = (id) => { };

	public void DisplayIconList()
	{
		Utils.RemoveChildrenFromTransform(ScrollIconList.content);

		iconList.Clear();

		foreach (Emblem emblem in SmartFoxConnection.ServerData.Emblems.Values)
		{
			if (SmartFoxConnection.LoggedInUser.Emblems.Contains(emblem.EmblemId))
			{
				GameObject iconEntryObject = Instantiate(PrefabIconEntry, ScrollIconList.content);

				SelectIconEntry iconEntry = iconEntryObject.GetComponent<SelectIconEntry>();
				iconEntry.DisplayImage(IconRepository.Instance.GetEmblemIcon(emblem));
				iconEntry.ID = emblem.EmblemId;
				iconEntry.OnSelect = SelectIconById;

				iconList.Add(iconEntry);
			}
		}
		// Added after the loop so it sits last, and left out of iconList so selection never marks
		// it.
		Instantiate(PrefabGoToEmblemShop, ScrollIconList.content);
		
		// Id 1 is preselected on every rebuild, whether or not the user owns that emblem.
		SelectIconById(1);
	}

	public void ClearIconList()
	{
		Utils.RemoveChildrenFromTransform(ScrollIconList.content);
		iconList.Clear();
	}

	public void AddIcon(Sprite image, int id)
	{
		GameObject iconEntryObject = Instantiate(PrefabIconEntry, ScrollIconList.content);

		SelectIconEntry iconEntry = iconEntryObject.GetComponent<SelectIconEntry>();
		iconEntry.DisplayImage(image);
		// Ids are not checked for uniqueness; two entries with the same id are both marked when
		// that id is selected.
		iconEntry.ID = id;
		iconEntry.OnSelect = SelectIconById;

		iconList.Add(iconEntry);
	}

	public void SelectIconById(int id)
	{
		foreach (SelectIconEntry iconEntry in iconList)
		{
			iconEntry.MarkSelected(iconEntry.ID == id);
		}
		// Select reports the last id passed here, or -1 if this has never run.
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
