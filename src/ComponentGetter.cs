/*
 * Holds scene references to UI panels and popups, assigned in the Inspector, and hands them out
 * through a lazily found static instance so other code can reach them without doing its own
 * lookups.
 */
using UnityEngine;

public class ComponentGetter : MonoBehaviour
{
    public static ComponentGetter _instance;
    public static ComponentGetter Instance 
    { 
        get {
            // Unity's overloaded null check also treats a destroyed instance as null, so a new
            // scene search runs; if the scene has no ComponentGetter, Instance returns null.
            if (_instance == null)
            {
                _instance = FindObjectOfType<ComponentGetter>();
            }
            return _instance;
        } 
    }

    #region Panels

    public AutoscrollingLicenseDialog PanelAcceptLicense;

    public ServerRestartDialogController PanelServerRestart;

    public GameObject LoadingFromServerPanel;

    public GameObject LoginFromAnotherDevicePanel;

    public PopupSelectSquadIcon PopupSelectSquadIcon;

    public PopupSelectSquadAward PopupSelectSquadAward;

    public GameObject PopupSelectAvatar, PopupViewAdReward,PanelUserProfile, 
        PanelEditUserProfile, PanelRankInfo, PanelPreviousEvents,PanelNotifications, PanelEventRewards,PanelPromoCodeRewards;

    public GiveGiftController PanelGiveGift;

    public GameObject PanelGiftSent;

    public ReceiveGiftController PanelReceiveGift;

    public RankUpDialogController PanelNewRank;

    public GameObject PanelSelectMap;

    #endregion
}
