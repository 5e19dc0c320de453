using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsTests : EngineTest
{
    /// <summary>A control the screen keeps private, found by its name in the scene.</summary>
    static T Control<T>(Component screen, string name) where T : Component { return screen.transform.Find(name).GetComponent<T>(); }

    static string Message() { return Control<Text>(MainMenuController.Instance.SimpleMessageDialog, "messageText").text; }

    static SettingsController OpenSettings()
    {
        MainMenuSwitcher.Instance.OpenPanel(MainMenuSwitcher.Instance.settingsPanel);
        Engine.RunFrames(2);
        return TestGame.Scene<SettingsController>();
    }

    // J09: the settings screen shows the account and the ping; changes are kept, notifications sent at once, the rest on closing.
    [Fact]
    public void SettingsShowTheAccountAndPingAndSendTheChangedOptions()
    {
        var server = TestGame.StartToMainMenu();
        server.Reply("ping", TestGame.Json("{}"));
        var settings = OpenSettings();

        Assert.Equal("Settings/player_id1001", settings.TextPlayerId.text);
        Assert.Equal(GameHost.Account.Email, Control<Text>(settings, "textEmail").text);
        Assert.Matches(@"^\d+ ms$", settings.TextPing.text);

        settings.ToggleBlood.isOn = false;
        settings.LanguageDropdown.value = 1;
        settings.OnLanguageSwitch();
        Control<Toggle>(settings, "toggleDailyMissions").isOn = false;
        Engine.RunFrames(2);
        // The profile's 127 (all seven on) without daily missions (2).
        Assert.Equal(125, server.LastRequest("setNotifications").Params.GetInt("notifications"));

        MainMenuSwitcher.Instance.BackStepMenu();
        Engine.RunFrames(2);
        var sent = server.LastRequest("setUserSettings").Params;
        Assert.False(sent.GetBool("blood"));
        Assert.Equal(1, sent.GetInt("language"));
        Assert.Equal("Russian", I2.Loc.LocalizationManager.CurrentLanguage);
        Assert.Equal(0, PlayerPrefs.GetInt("Blood"));
    }

    // J09: a graphics change asks to restart; cancel keeps the old quality, confirm saves it, sends it and quits.
    [Fact]
    public void GraphicsChangeAsksToRestartAndCancelKeepsTheOldQuality()
    {
        var server = TestGame.StartToMainMenu();
        var settings = OpenSettings();
        var dialog = MainMenuController.Instance.ConfirmationDialog;

        settings.DropdownGraphicsQuality.value = 2;
        Assert.True(dialog.gameObject.activeSelf);
        Assert.Equal("Settings/msg_restart_required", dialog.QuestionMessage.text);
        dialog.OnCancel();
        Assert.Equal(1, settings.DropdownGraphicsQuality.value);
        Assert.False(Application.QuitRequested);

        settings.DropdownGraphicsQuality.value = 0;
        dialog.OnConfirm();
        Engine.RunFrames(2);
        Assert.Equal(0, PlayerPrefs.GetInt("GraphicsQuality"));
        Assert.Equal(0, server.LastRequest("setUserSettings").Params.GetInt("graphicsQuality"));
        Assert.True(Application.QuitRequested);
    }

    // J10: a promo code is sent and the rewards panel lists what it gave.
    [Fact]
    public void PromoCodeOpensItsRewards()
    {
        var server = TestGame.StartToMainMenu();
        server.Reply("usePromoCode", TestGame.Json("{\"success\": true, \"rewards\": [{\"type\": 0, \"value\": 500}, {\"type\": 1, \"value\": 5}]}"));
        var settings = OpenSettings();

        Control<InputField>(settings, "inputPromoCode").text = "SPRING";
        settings.UsePromoCode();
        Engine.RunFrames(2);

        Assert.Equal("SPRING", server.LastRequest("usePromoCode").Params.GetUtfString("promoCode"));
        Assert.Equal("", Control<InputField>(settings, "inputPromoCode").text);
        var panel = ComponentGetter.Instance.PanelPromoCodeRewards;
        Assert.True(panel.activeInHierarchy);
        var rows = panel.transform.Find("rewardsContainer").Cast<Transform>().Select(row => row.GetComponentInChildren<Text>().text);
        Assert.Equal(new[] { "500", "5" }, rows);
    }

    // J10: a code the server refuses shows its error and opens no rewards.
    [Fact]
    public void RefusedPromoCodeShowsTheServersError()
    {
        var server = TestGame.StartToMainMenu();
        server.Reply("usePromoCode", TestGame.Json("{\"success\": false, \"error\": \"code_already_used\"}"));
        var settings = OpenSettings();

        Control<InputField>(settings, "inputPromoCode").text = "SPRING";
        settings.UsePromoCode();
        Engine.RunFrames(2);

        Assert.True(MainMenuController.Instance.SimpleMessageDialog.gameObject.activeInHierarchy);
        Assert.Equal("Promo Codes/code_already_used", Message());
        Assert.False(ComponentGetter.Instance.PanelPromoCodeRewards.activeSelf);
    }
}
