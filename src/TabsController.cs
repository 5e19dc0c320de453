/*
 * Keeps a set of tabs with at most one highlighted. SwitchToTab walks every TabEntry, highlighting
 * the one whose button matches, which shows its panel, and unhighlighting the rest, which hides
 * theirs. Highlighting also sets the optional title and restarts the tab's ObjectToReset. Update
 * switches that object back on if it is found inactive after 0.05 s. SwitchToTabByIndexHideOthers
 * and ShowAllTabs change button and panel visibility without touching highlights.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

/// <summary>
/// Holds one tab's parts, set in the inspector: the button with its optional icon and text that get
/// recolored, the panel it shows, an optional object restarted on activation, and a localization
/// key for the title.
/// </summary>
[Serializable]
public class TabEntry
{
    public string TabName;
	public Button TabButton;
    public Image TabButtonIcon;
    public Text TabButtonText;
    public GameObject TabPanel;
	public GameObject ObjectToReset;
}
	
public class TabsController : MonoBehaviour
{
    /// <summary>
    /// When a sprite is null, the button's Image color is tinted instead of swapping sprites.
    /// </summary>
    public Sprite InactiveTabImage;
	public Sprite ActiveTabImage;

	public Color ActiveTabColor = new Color(1f, 0.8f, 0f);
	public Color InactiveTabColor = new Color(0.6f, 0.6f, 0.6f);

    public Color ActiveTabColorOfContent = new Color(1f, 0.8f, 0f);
    public Color ActiveTabColorOfBackground = new Color(1f, 0.8f, 0f);
    public Color InactiveTabColorOfContent = new Color(0.6f, 0.6f, 0.6f);
    public Color InactiveTabColorOfBackground = new Color(1f, 0.8f, 0f);

    public List<TabEntry> Tabs;

    /// <summary>
    /// The last highlighted tab, whose ObjectToReset Update watches.
    /// </summary>
    private TabEntry activeTab;
    /// <summary>
    /// The time after which Update may re-enable the active tab's ObjectToReset.
    /// </summary>
    private float objectResetTimestamp = 0f;

    public Text TextTabName;

    private void Update() {
        // Within 0.05 s of a switch, the reset object is left alone. After that, it is switched
        // back on whenever it is found inactive.
        if(activeTab != null
            && Time.time >= objectResetTimestamp
            && activeTab.ObjectToReset != null 
            && !activeTab.ObjectToReset.activeInHierarchy){
            activeTab.ObjectToReset.SetActive(true);
        }
    }

	public void SwitchToFirstTab(){
		// Throws if Tabs is empty.
		SwitchToTab(Tabs[0].TabButton);
	}

	public void SwitchToTabByIndex(int index) {
		SwitchToTab(Tabs[index].TabButton);
	}

    /// <summary>
    /// If no entry has this button, every tab is unhighlighted and activeTab keeps its old value.
    /// </summary>
    public void SwitchToTab(Button tabButton)
    {
        foreach (TabEntry tab in Tabs)
        {
            if (tab.TabButton == tabButton){
                HighlightTab(tab);
            }
            else{
                UnhighlightTab(tab);
            }
        }
    }

    private void HighlightTab(TabEntry tab)
    {
        if (ActiveTabImage != null)
		    tab.TabButton.GetComponent<Image>().sprite = ActiveTabImage;
        else
            tab.TabButton.GetComponent<Image>().color = ActiveTabColorOfBackground;

        if (tab.TabButtonIcon)
        {
            tab.TabButtonIcon.color = ActiveTabColorOfContent;
        }

        if (tab.TabButtonText)
        {
            tab.TabButtonText.color = ActiveTabColorOfContent;
        }

        tab.TabPanel.SetActive(true);

	    if (tab.ObjectToReset != null)
	    {
            tab.ObjectToReset.SetActive(true);
            // Unity cannot start a coroutine on an inactive object, so the restart runs only while
            // this object is active in the hierarchy.
            if (gameObject.activeInHierarchy){
                StartCoroutine(Utils.ResetGameObject(tab.ObjectToReset));
            }
        }
        if(TextTabName != null)
        {
            DisplayTabName(tab);
        }
        activeTab = tab;
        // Opens the 0.05 s window that Update checks.
        objectResetTimestamp = Time.time + 0.05f;
    }

    private void UnhighlightTab(TabEntry tab)
    {
        if (InactiveTabImage != null)
		    tab.TabButton.GetComponent<Image>().sprite = InactiveTabImage;
        else
            tab.TabButton.GetComponent<Image>().color = InactiveTabColorOfBackground;

        if (tab.TabButtonIcon)
        {
            tab.TabButtonIcon.color = InactiveTabColorOfContent;
        }

        if (tab.TabButtonText)
        {
            tab.TabButtonText.color = InactiveTabColorOfContent;
        }

		tab.TabPanel.SetActive(false);
    }

    private void DisplayTabName(TabEntry tab)
    {
        // An empty TabName hides the title instead of showing a blank translation.
        if(!string.IsNullOrEmpty(tab.TabName))
        {
            TextTabName.gameObject.SetActive(true);
            TextTabName.text = I2.Loc.LocalizationManager.GetTranslation(tab.TabName);
        }
        else
        {
            TextTabName.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Brings back buttons hidden by SwitchToTabByIndexHideOthers. Panels are left as they are.
    /// </summary>
    public void ShowAllTabs()
    {
        foreach (TabEntry tab in Tabs)
        {
            tab.TabButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Hides every tab button, including the chosen one, and shows only the panel at index.
    /// Highlights and activeTab are left unchanged.
    /// </summary>
    public void SwitchToTabByIndexHideOthers(int index)
    {
        for (int i = 0; i < Tabs.Count; i++)
        {
            TabEntry tab = Tabs[i];
            tab.TabButton.gameObject.SetActive(false);
            if (i == index)
            {
                tab.TabPanel.SetActive(true);
            }
            else{
                tab.TabPanel.SetActive(false);
            }
        }
    }
}
