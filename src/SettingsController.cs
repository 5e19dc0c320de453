/*
 * Builds the settings screen: each control is filled from a PlayerPrefs value, a default is used
 * when the key is missing, and then a listener writes later changes back to PlayerPrefs. Setting a
 * control's value fires its onValueChanged, so every Init method removes listeners first and adds
 * them only after the values are in place. SaveSettingsToServer sends the stored prefs, not the
 * controls, to the server when the panel is disabled and before the app quits for a graphics
 * change. Notification choices are kept as one integer bitmask and sent to the server at once. The
 * panel also shows the player id, secret key and a ping measured through a server round trip, and
 * redeems promo codes.
 */
using System;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class SettingsController : MonoBehaviour
{
    [Header("Game Settings")]
    public Dropdown DropdownChatRegion;
    public Dropdown LanguageDropdown;
    public Slider SliderMusicVolume;
    public Slider SliderSoundEffectsVolume;
    public Slider SliderAmbienceVolume;
    public Toggle ToggleVoiceMessages;
    [SerializeField]
    private Toggle toggleFpsLimit;
    public Dropdown DropdownGraphicsQuality;
    [SerializeField]
    private Text textEmail;
    [SerializeField]
    private Button btnLogout;
    [Header("Controls Settings")]
    public Slider SliderAimingZoom;
    public Slider SliderAimingNoZoom;
    public Text TextAimingZoomValue;
    public Text TextAimingNoZoomValue;
    [SerializeField]
    private Slider sliderMaxZoom;
    [SerializeField]
    private Text textMaxZoomValue;
    public Toggle ToggleTwoFingerZoom;
    public Toggle ToggleKillMessages;
    public Toggle ToggleScoringMessages;
    public Toggle ToggleBlood;
    [SerializeField]
    private Toggle toggleButtonsOnTop;
    [SerializeField]
    private Toggle toggleVerticalZoom;
    [Header("Notification Settings")]
    [SerializeField]
    private Toggle toggleUpgradeDelivered;
    [SerializeField]
    private Toggle toggleDailyMissions;
    [SerializeField]
    private Toggle toggleEnergyRecharged;
    [SerializeField]
    private Toggle toggleResultsLegend;
    [SerializeField]
    private Toggle toggleResultsSquad;
    [SerializeField]
    private Toggle toggleDailyRewards;
    [SerializeField]
    private Toggle toggleNewEvent;
    [Header("Promo Codes")]
    [SerializeField]
    private InputField inputPromoCode;
    [Header("Misc")]
    [SerializeField]
    private Text textSecretKey;
    public Text TextPlayerId;
    public Text TextPing;

    /// <summary>
    /// Found among the children in Awake; only used there to reset the panel to its first tab.
    /// </summary>
    private TabsController tabsController;
    
    /// <summary>
    /// Runs once, before the first OnEnable, so the labels, tabs and controls are set up before the
    /// panel is first shown.
    /// </summary>
    private void Awake()
    {
        // The secret key is read once here, so a later change to LoggedInUser.SecretKey is not
        // shown until the panel is rebuilt.
        textSecretKey.text = LocalizationManager.GetTranslation("Settings/secret_key") + ": " + SmartFoxConnection.LoggedInUser.SecretKey;
        textEmail.text = PlayerPrefs.GetString("Account_Email", "");
        
        tabsController = GetComponentInChildren<TabsController>();
        tabsController.SwitchToFirstTab();

        LanguageDropdown.value = Utils.GetLanguageID(LocalizationManager.CurrentLanguage);
        InitGameSettings();
        InitControlSettings();
        InitNotificationSettings();

        // Re-translates the player id label whenever the language changes while the panel exists.
        LocalizationManager.OnLocalizeEvent += DisplayPlayerId;
        MeasurePing();
    }

    private void OnDestroy()
    {
        // The localization event is static, so without this it would keep calling DisplayPlayerId
        // on a destroyed panel.
        LocalizationManager.OnLocalizeEvent -= DisplayPlayerId;
    }

    private void OnEnable()
    {
        DisplayPlayerId();
        MeasurePing();
    }

    private void OnDisable()
    {
        // Closing or hiding the panel is the point at which the locally stored settings are pushed
        // to the server.
        SaveSettingsToServer();
    }

    /// <summary>
    /// Hides logout and puts a Game Center status in the email label: any non-empty stored Game
    /// Center id counts as active.
    /// </summary>
    private void SetupIphoneUI()
    {
        btnLogout.gameObject.SetActive(false);
        textEmail.text = !PlayerPrefs.GetString("Account_GameCenterId", "").Equals("")
            ? LocalizationManager.GetTranslation("Settings/game_center_active")
            : LocalizationManager.GetTranslation("Settings/game_center_inactive");
    }

    private void DisplayPlayerId()
    {
        TextPlayerId.text = LocalizationManager.GetTranslation("Settings/player_id") + SmartFoxConnection.LoggedInUser.UserId;
    }

    /// <summary>
    /// Shows a "measuring" text until the server answers the "ping" command, then replaces it with
    /// the round trip time.
    /// </summary>
    private void MeasurePing()
    {
        TextPing.text = LocalizationManager.GetTranslation("Settings/measuring_ping");
        var curTimestamp = Time.time;
        MainMenuServerConnector.Instance.SendCommandAndWaitForResponse("ping", response =>
        {
            // Time.time is in seconds and fixed for a frame, so the result has frame-level
            // precision: a 0.0834 s difference becomes 83 ms.
            int ping = Mathf.FloorToInt((Time.time - curTimestamp) * 1000);
            // The translated text holds a "%1" placeholder that receives the millisecond value.
            TextPing.text = LocalizationManager.GetTranslation("Settings/ping").Replace("%1", ping.ToString());
        });
    }

    /// <summary>
    /// Listeners are cleared before the values are assigned and added back after, so loading the
    /// saved values does not write them back or trigger the graphics restart dialog.
    /// </summary>
    private void InitGameSettings()
    {
        ClearGameSettingsListeners();
        
        DropdownChatRegion.value = PlayerPrefs.GetInt("ChatRegion", 0);
        
        InitSliderSetting(SliderMusicVolume, "MusicVolume", 0.3f);
        InitSliderSetting(SliderSoundEffectsVolume, "SoundEffectsVolume", 0.5f);
        InitSliderSetting(SliderAmbienceVolume, "AmbienceVolume", 0.7f);
        ToggleVoiceMessages.isOn = PlayerPrefs.GetInt("VoiceMessages", 0) == 1;
        toggleFpsLimit.isOn = PlayerPrefs.GetInt("FPSLimit", 0) == 1;
        DropdownGraphicsQuality.value = PlayerPrefs.GetInt("GraphicsQuality", 1);
        
        InitGameSettingsListeners();
    }
    
    private void ClearGameSettingsListeners()
    {
        DropdownChatRegion.onValueChanged.RemoveAllListeners();
        SliderMusicVolume.onValueChanged.RemoveAllListeners();
        SliderSoundEffectsVolume.onValueChanged.RemoveAllListeners();
        SliderAmbienceVolume.onValueChanged.RemoveAllListeners();
        ToggleVoiceMessages.onValueChanged.RemoveAllListeners();
        toggleFpsLimit.onValueChanged.RemoveAllListeners();
        DropdownGraphicsQuality.onValueChanged.RemoveAllListeners();
    }

    private void InitGameSettingsListeners()
    {
        DropdownChatRegion.onValueChanged.AddListener(value =>
        {
            PlayerPrefs.SetInt("ChatRegion", DropdownChatRegion.value);
        });

        // Each volume listener stores the new level first and then calls
        // VolumeControl.InitializeVolume, so the change takes effect while the slider moves.
        SliderMusicVolume.onValueChanged.AddListener(value =>
        {
            PlayerPrefs.SetFloat("MusicVolume", SliderMusicVolume.value);
            VolumeControl.InitializeVolume();
        });

        SliderSoundEffectsVolume.onValueChanged.AddListener(value =>
        {
            PlayerPrefs.SetFloat("SoundEffectsVolume", SliderSoundEffectsVolume.value);
            VolumeControl.InitializeVolume();
        });

        SliderAmbienceVolume.onValueChanged.AddListener(value =>
        {
            PlayerPrefs.SetFloat("AmbienceVolume", SliderAmbienceVolume.value);
            VolumeControl.InitializeVolume();
        });

        ToggleVoiceMessages.onValueChanged.AddListener(value =>
        {
            PlayerPrefs.SetInt("VoiceMessages", ToggleVoiceMessages.isOn ? 1 : 0);
        });
        
        toggleFpsLimit.onValueChanged.AddListener(value =>
        {
            PlayerPrefs.SetInt("FPSLimit", toggleFpsLimit.isOn ? 1 : 0);
            // Toggle on caps the frame rate at 30, toggle off sets 60; the rate changes at once,
            // unlike graphics quality.
            if (toggleFpsLimit.isOn)
                Application.targetFrameRate = 30;
            else
                Application.targetFrameRate = 60;
        });

        // store old value of the dropdown to revert it in case user cancels changing the graphics quality
        var oldGraphicsValue = DropdownGraphicsQuality.value;
        
        // C# needs a definitely assigned variable before a lambda can refer to it, so this empty
        // placeholder lets the real listener below re-add itself by name.
        UnityEngine.Events.UnityAction<int> graphicsChangeListener = value =>
        {
        };
        
        // Any change asks for a restart: confirming saves the new quality, sends all settings and
        // quits; the new level is only applied on the next start through SetupGraphicsQuality.
        graphicsChangeListener = value =>
        {
            MainMenuController.Instance.DisplayConfirmationDialog(LocalizationManager.GetTranslation("Settings/msg_restart_required"),
                () =>
                {
                    // Save is called before Quit so the new quality is on disk when the app
                    // closes.
                    PlayerPrefs.SetInt("GraphicsQuality", DropdownGraphicsQuality.value);
                    PlayerPrefs.Save();
                    SaveSettingsToServer();
                    Application.Quit();
                }, () =>
                {
                    // Listeners are removed before restoring the old value, because the assignment
                    // would otherwise fire this listener again and reopen the dialog.
                    DropdownGraphicsQuality.onValueChanged.RemoveAllListeners();
                    // set old value
                    DropdownGraphicsQuality.value = oldGraphicsValue;
                    
                    DropdownGraphicsQuality.onValueChanged.AddListener(graphicsChangeListener);
                });
        };
        DropdownGraphicsQuality.onValueChanged.AddListener(graphicsChangeListener);
    }

    /// <summary>
    /// Maps the stored choice to a Unity quality level: 0 to level 0, 1 (the default) to level 2, 2
    /// to level 5. Any other stored value leaves the current level unchanged.
    /// </summary>
    public static void SetupGraphicsQuality()
    {
        var graphicsQualityValue = PlayerPrefs.GetInt("GraphicsQuality", 1);
        
        Debug.Log("Graphics quality setup called: Current value is " + graphicsQualityValue);
        
        switch (graphicsQualityValue)
        {
            case 0:
                QualitySettings.SetQualityLevel(0);
                break;
            case 1:
                QualitySettings.SetQualityLevel(2);
                break;
            case 2:
                QualitySettings.SetQualityLevel(5, true);
                break;
        }
    }

    /// <summary>
    /// Writes the default on first use, so the slider and SaveSettingsToServer read the same value;
    /// for example, on first launch music is stored and shown as 0.3.
    /// </summary>
    private void InitSliderSetting(Slider slider, string playerPrefKey, float defaultValue)
    {
        if (!PlayerPrefs.HasKey(playerPrefKey))
        {
            PlayerPrefs.SetFloat(playerPrefKey, defaultValue);
            PlayerPrefs.Save();
        }
        slider.value = PlayerPrefs.GetFloat(playerPrefKey);
    }

    /// <summary>
    /// The three zoom prefs are written with defaults when missing (aiming 1, max zoom 8), then
    /// loaded; the boolean toggles use GetInt defaults instead and are never written here.
    /// </summary>
    private void InitControlSettings()
    {
        ClearControlSettingsListeners();
        
        // Init Prefs
        if (!PlayerPrefs.HasKey("AimingZoom"))
        {
            PlayerPrefs.SetFloat("AimingZoom", 1f);
            PlayerPrefs.Save();
        }

        if (!PlayerPrefs.HasKey("AimingNoZoom"))
        {
            PlayerPrefs.SetFloat("AimingNoZoom", 1f);
            PlayerPrefs.Save();
        }

        if (!PlayerPrefs.HasKey("MaxZoom"))
        {
            PlayerPrefs.SetInt("MaxZoom", 8);
            PlayerPrefs.Save();
        }
        // End of Init Prefs
        var aimingZoom = PlayerPrefs.GetFloat("AimingZoom");
        var aimingNoZoom = PlayerPrefs.GetFloat("AimingNoZoom");

        // The aiming sliders get no listener in this class, so setting them here saves nothing;
        // their changes are stored only through UpdateAimingSettings.
        SliderAimingZoom.value = aimingZoom;
        SliderAimingNoZoom.value = aimingNoZoom;
        DisplayAimingValues();

        // The max zoom value is stored as an int, so the slider and its label always show a whole
        // number.
        sliderMaxZoom.value = PlayerPrefs.GetInt("MaxZoom");
        textMaxZoomValue.text = PlayerPrefs.GetInt("MaxZoom").ToString();

        // Toggles are kept as 0 or 1; two-finger zoom, buttons on top and vertical zoom start off,
        // and kill messages, scoring messages and blood start on.
        ToggleTwoFingerZoom.isOn = PlayerPrefs.GetInt("TwoFingerZoom", 0) == 1;

        ToggleKillMessages.isOn = PlayerPrefs.GetInt("KillMessages", 1) == 1;
        ToggleScoringMessages.isOn = PlayerPrefs.GetInt("ScoringMessages", 1) == 1;
        ToggleBlood.isOn = PlayerPrefs.GetInt("Blood", 1) == 1;

        toggleButtonsOnTop.isOn = PlayerPrefs.GetInt("ButtonsOnTop", 0) == 1;
        toggleVerticalZoom.isOn = PlayerPrefs.GetInt("VerticalZoomSlider", 0) == 1;

        InitControlSettingsListeners();
    }

    private void ClearControlSettingsListeners()
    {
        ToggleTwoFingerZoom.onValueChanged.RemoveAllListeners();
        ToggleKillMessages.onValueChanged.RemoveAllListeners();
        ToggleScoringMessages.onValueChanged.RemoveAllListeners();
        ToggleBlood.onValueChanged.RemoveAllListeners();
        toggleButtonsOnTop.onValueChanged.RemoveAllListeners();
        toggleVerticalZoom.onValueChanged.RemoveAllListeners();
        sliderMaxZoom.onValueChanged.RemoveAllListeners();
    }
    
    /// <summary>
    /// Most listeners only set a pref and leave saving to PlayerPrefs' own flush; the max zoom
    /// listener calls Save at once.
    /// </summary>
    private void InitControlSettingsListeners()
    {
        ToggleTwoFingerZoom.onValueChanged.AddListener(value =>
        {
            PlayerPrefs.SetInt("TwoFingerZoom", ToggleTwoFingerZoom.isOn ? 1 : 0);
        });

        ToggleKillMessages.onValueChanged.AddListener(value =>
        {
            PlayerPrefs.SetInt("KillMessages", ToggleKillMessages.isOn ? 1 : 0);
        });
        
        ToggleScoringMessages.onValueChanged.AddListener(value =>
        {
            PlayerPrefs.SetInt("ScoringMessages", ToggleScoringMessages.isOn ? 1 : 0);
        });
        
        ToggleBlood.onValueChanged.AddListener(value =>
        {
            PlayerPrefs.SetInt("Blood", ToggleBlood.isOn ? 1 : 0);
        });

        toggleButtonsOnTop.onValueChanged.AddListener(value =>
        {
            PlayerPrefs.SetInt("ButtonsOnTop", toggleButtonsOnTop.isOn ? 1 : 0);
        });
        
        toggleVerticalZoom.onValueChanged.AddListener(value =>
        {
            PlayerPrefs.SetInt("VerticalZoomSlider", toggleVerticalZoom.isOn ? 1 : 0);
        });

        sliderMaxZoom.onValueChanged.AddListener(value =>
        {
            // The cast truncates, so a slider value of 7.6 is stored and shown as 7.
            int newValue = (int) sliderMaxZoom.value;
            PlayerPrefs.SetInt("MaxZoom", newValue);
            PlayerPrefs.Save();
            textMaxZoomValue.text = newValue.ToString();
        });
    }

    /// <summary>
    /// The stored mask defaults to 0, so all notification toggles start off until the player
    /// enables them.
    /// </summary>
    private void InitNotificationSettings()
    {
        toggleUpgradeDelivered.onValueChanged.RemoveAllListeners();
        toggleDailyMissions.onValueChanged.RemoveAllListeners();
        toggleEnergyRecharged.onValueChanged.RemoveAllListeners();
        toggleResultsLegend.onValueChanged.RemoveAllListeners();
        toggleResultsSquad.onValueChanged.RemoveAllListeners();
        
        var notificationSettings = PlayerPrefs.GetInt("Notifications", 0);
        toggleUpgradeDelivered.isOn = (notificationSettings & Constants.NOTIFICATION_UPGRADE_DELIVERED) > 0;
        toggleDailyMissions.isOn = (notificationSettings & Constants.NOTIFICATION_DAILY_MISSIONS) > 0;
        toggleEnergyRecharged.isOn = (notificationSettings & Constants.NOTIFICATION_ENERGY_RECHARGED) > 0;
        toggleResultsLegend.isOn = (notificationSettings & Constants.NOTIFICATION_RESULTS_LEGEND) > 0;
        toggleResultsSquad.isOn = (notificationSettings & Constants.NOTIFICATION_RESULTS_SQUAD) > 0;
        toggleDailyRewards.isOn = (notificationSettings & Constants.NOTIFICATION_DAILY_REWARD) > 0;
        toggleNewEvent.isOn = (notificationSettings & Constants.NOTIFICATION_NEW_EVENT) > 0;
        
        toggleUpgradeDelivered.onValueChanged.AddListener(UpdateNotificationSettings);
        toggleDailyMissions.onValueChanged.AddListener(UpdateNotificationSettings);
        toggleEnergyRecharged.onValueChanged.AddListener(UpdateNotificationSettings);
        toggleResultsLegend.onValueChanged.AddListener(UpdateNotificationSettings);
        toggleResultsSquad.onValueChanged.AddListener(UpdateNotificationSettings);
        toggleDailyRewards.onValueChanged.AddListener(UpdateNotificationSettings);
        toggleNewEvent.onValueChanged.AddListener(UpdateNotificationSettings);
    }

    /// <summary>
    /// Rebuilds the whole mask from every toggle instead of using newValue, so one handler serves
    /// all seven. The sum matches the bitwise tests in InitNotificationSettings as long as each
    /// constant is a distinct bit.
    /// </summary>
    private void UpdateNotificationSettings(bool newValue)
    {
        var value = 0;
        if (toggleUpgradeDelivered.isOn) value += Constants.NOTIFICATION_UPGRADE_DELIVERED;
        if (toggleDailyMissions.isOn) value += Constants.NOTIFICATION_DAILY_MISSIONS;
        if (toggleEnergyRecharged.isOn) value += Constants.NOTIFICATION_ENERGY_RECHARGED;
        if (toggleResultsLegend.isOn) value += Constants.NOTIFICATION_RESULTS_LEGEND;
        if (toggleResultsSquad.isOn) value += Constants.NOTIFICATION_RESULTS_SQUAD;
        if (toggleDailyRewards.isOn) value += Constants.NOTIFICATION_DAILY_REWARD;
        if (toggleNewEvent.isOn) value += Constants.NOTIFICATION_NEW_EVENT;
        PlayerPrefs.SetInt("Notifications", value);
        PlayerPrefs.Save();
        
        // The server gets the full mask with no callback, so a failed send does not change the
        // local value.
        var args = new SFSObject();
        args.PutInt("notifications", value);
        MainMenuServerConnector.Instance.SendCommandWithoutCallback("setNotifications", args);
    }

    /// <summary>
    /// Stores both aiming sensitivities together and refreshes their labels.
    /// </summary>
    public void UpdateAimingSettings()
    {
        PlayerPrefs.SetFloat("AimingZoom", SliderAimingZoom.value);
        PlayerPrefs.SetFloat("AimingNoZoom", SliderAimingNoZoom.value);
        PlayerPrefs.Save();
        DisplayAimingValues();
    }

    private void DisplayAimingValues()
    {
        // Three decimals, so a value of 1 appears as "1.000".
        TextAimingZoomValue.text = SliderAimingZoom.value.ToString("0.000");
        TextAimingNoZoomValue.text = SliderAimingNoZoom.value.ToString("0.000");
    }

    /// <summary>
    /// Converts the dropdown index back to a language name, the reverse of the Utils.GetLanguageID
    /// call in Awake.
    /// </summary>
    public void OnLanguageSwitch()
    {
        LocalizationManager.CurrentLanguage = Utils.GetLanguageByID(LanguageDropdown.value);
    }

    /// <summary>
    /// Static and driven only by PlayerPrefs, so it can run without a panel. The GetInt and
    /// GetFloat defaults repeat the ones used when the controls are set up, so unset keys are sent
    /// as the values the UI would show.
    /// </summary>
    public static void SaveSettingsToServer()
    {
        var args = new SFSObject();
        args.PutInt("chatRegion", PlayerPrefs.GetInt("ChatRegion", 0));
        args.PutInt("language", Utils.GetLanguageID(LocalizationManager.CurrentLanguage));
        args.PutFloat("volumeMusic", PlayerPrefs.GetFloat("MusicVolume", 0.3f));
        args.PutFloat("volumeSound", PlayerPrefs.GetFloat("SoundEffectsVolume", 0.5f));
        args.PutFloat("volumeAmbient", PlayerPrefs.GetFloat("AmbienceVolume", 0.7f));
        args.PutBool("fpsLimit", PlayerPrefs.GetInt("FPSLimit", 0) == 1);
        args.PutInt("graphicsQuality", PlayerPrefs.GetInt("GraphicsQuality", 1));
        args.PutFloat("aimingZoom", PlayerPrefs.GetFloat("AimingZoom", 1f));
        args.PutFloat("aimingNoZoom", PlayerPrefs.GetFloat("AimingNoZoom", 1f));
        args.PutInt("maxZoom", PlayerPrefs.GetInt("MaxZoom", 8));
        args.PutBool("twoFingerZoom", PlayerPrefs.GetInt("TwoFingerZoom", 0) == 1);
        args.PutBool("killMessages", PlayerPrefs.GetInt("KillMessages", 1) == 1);
        args.PutBool("scoringMessages", PlayerPrefs.GetInt("ScoringMessages", 1) == 1);
        args.PutBool("blood", PlayerPrefs.GetInt("Blood", 1) == 1);
        args.PutBool("buttonsOnTop", PlayerPrefs.GetInt("ButtonsOnTop", 0) == 1);
        args.PutBool("verticalZoomSlider", PlayerPrefs.GetInt("VerticalZoomSlider", 0) == 1);
        MainMenuServerConnector.Instance.SendCommandWithoutCallback("setUserSettings", args);
    }

    /// <summary>
    /// Sends the entered code and handles the reply: rewards are shown only on success with a
    /// "rewards" entry, and an error code is turned into a translated message.
    /// </summary>
    public void UsePromoCode()
    {
        var request = new SFSObject();
        request.PutUtfString("promoCode", inputPromoCode.text);
        // The field is emptied before the reply arrives, so the player cannot send the same code
        // twice by pressing again.
        inputPromoCode.text = "";
        MainMenuServerConnector.Instance.SendCommandAndWaitForResponse("usePromoCode", request,
            result =>
            {
                if (result.GetBool("success"))
                {
                    if (result.ContainsKey("rewards"))
                    {
                        ComponentGetter.Instance.PanelPromoCodeRewards.SetActive(true);
                        ComponentGetter.Instance.PanelPromoCodeRewards.GetComponent<PromoCodeRewardsController>().DisplayPromoCodeRewards(result.GetSFSArray("rewards"));
                    }
                }
                else if (result.ContainsKey("error"))
                {
                    // The server's error string is used as part of the localization key under
                    // "Promo Codes/"; a failed reply without "error" shows nothing.
                    MainMenuController.Instance.DisplayErrorMessage(LocalizationManager.GetTranslation("Promo Codes/" + result.GetUtfString("error")));
                }
            });
    }

    public void OpenVKPage()
    {
        Application.OpenURL("https://vk.com/example.game");
    }

    /// <summary>
    /// Groups the four aiming controls into one serializable unit with the same names as the fields
    /// above.
    /// </summary>
    [Serializable]
    public class ControlsSettings
    {
        public Slider SliderAimingZoom;
        public Slider SliderAimingNoZoom;
        public Text TextAimingZoomValue;
        public Text TextAimingNoZoomValue;
    }
}
