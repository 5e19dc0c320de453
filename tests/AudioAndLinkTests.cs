using DarkTonic.MasterAudio;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class AudioAndLinkTests : EngineTest
{
    // J23: the menu's volume control sets the buses from the saved volumes (defaults for those never saved); its music starts only after the delay.
    [Fact]
    public void MenuSetsTheBusVolumesAndStartsItsMusicAfterTheDelay()
    {
        PlayerPrefs.SetFloat("MusicVolume", 0.5f);
        var scene = new SceneFiller();
        // In the scene file the music's ambient sound is disabled: the controller enables it.
        scene.Table["MusicController.musicSource"] = c =>
        {
            var music = (AmbientSound)SceneFiller.Part(SceneFiller.Child(c.gameObject, "MenuMusic"), typeof(AmbientSound));
            music.enabled = false;
            return music;
        };
        using (Engine.Suspend())
        {
            scene.Add(new GameObject("Volume"), typeof(VolumeControl));
            scene.Add(new GameObject("Music"), typeof(MusicController));
        }
        Engine.RunFor(4.5f);

        Assert.Equal(0.5f, MasterAudio.BusVolumes["Music"]);
        Assert.Equal(0.3f, MasterAudio.BusVolumes["Effects"]);
        Assert.Equal(1f, MasterAudio.BusVolumes["Ambience"]);
        Assert.Empty(MasterAudio.PlayingAmbientSounds);

        Engine.RunFor(1f);
        Assert.Equal(new[] { "MenuMusic" }, MasterAudio.PlayingAmbientSounds);

        PlayerPrefs.SetFloat("SoundEffectsVolume", 0.9f);
        VolumeControl.InitializeVolume();
        Assert.Equal(0.9f, MasterAudio.BusVolumes["Effects"]);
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
