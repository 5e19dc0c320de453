using DarkTonic.MasterAudio;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class AudioAndLinkTests : EngineTest
{
    // J23: entering the menu sets the buses from the saved volumes (the default for one never saved); the menu's music starts
    // only after its delay.
    [Fact]
    public void MenuSetsTheBusVolumesAndStartsItsMusicAfterTheDelay()
    {
        TestGame.StartToMainMenu();

        Assert.Equal(PlayerPrefs.GetFloat("MusicVolume"), MasterAudio.BusVolumes["Music"]);
        Assert.Empty(MasterAudio.PlayingAmbientSounds);
        Engine.RunFor(5f);
        Assert.Equal(new[] { "Music" }, MasterAudio.PlayingAmbientSounds);

        PlayerPrefs.DeleteKey("SoundEffectsVolume");
        VolumeControl.InitializeVolume();
        Assert.Equal(0.3f, MasterAudio.BusVolumes["Effects"]);
    }

    // J60: clicking a text's <link> opens the link's address; a click on a text without a link opens nothing.
    [Fact]
    public void ClickingALinkOpensItsAddress()
    {
        var links = SceneBuilding.Build<OpenHyperlinks>(new GameObject("Terms", typeof(RectTransform)));
        var text = links.GetComponentInChildren<TMP_Text>();

        text.text = "Read the terms.";
        links.OnPointerClick(new PointerEventData(EventSystem.current));
        Assert.Null(Application.LastOpenedURL);

        text.text = "Read the <link=\"https://example.com/terms\">terms</link>.";
        links.OnPointerClick(new PointerEventData(EventSystem.current));
        Assert.Equal("https://example.com/terms", Application.LastOpenedURL);
    }

    // J60: the update-required panel (server newer than 0.80) opens the download page.
    [Fact]
    public void UpdateRequiredPanelOpensTheDownloadPage()
    {
        var server = TestGame.Server();
        server.LoginData.GetSFSObject("serverData").PutInt("versionMinor", 81);
        Google.GoogleSignIn.StandInAccount = GameHost.Account;
        TestGame.Load("Authorization");
        var panel = TestGame.Scene<AuthorizationController>().UpdateRequiredPanel;
        Assert.True(Engine.RunUntil(() => panel.activeSelf, 10));

        var update = panel.GetComponent<UpdateRequired>();
        update.DownloadUpdate();

        Assert.Equal(update.webSiteAndroid, Application.LastOpenedURL);
    }

    // J60: the settings' community button opens the game's VK page.
    [Fact]
    public void SettingsOpenTheVkPage()
    {
        TestGame.StartToMainMenu();

        TestGame.Scene<SettingsController>().OpenVKPage();

        Assert.StartsWith("https://vk.com/", Application.LastOpenedURL);
    }
}
