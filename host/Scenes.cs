// The host's scene builders: each creates a scene's root objects with the game's components and fills
// their fields as the scene file would (SceneFiller), with a short table of what cannot be guessed.
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    static GameObject WithText(GameObject panel)
    {
        SceneFiller.Part(SceneFiller.Child(panel, "Text"), typeof(Text));
        return panel;
    }

    public static void Authorization()
    {
        var scene = new SceneFiller();
        scene.Table["AuthorizationController.ServerSettings"] = _ => Resources.Load<SO.ServerSettings>("Scriptable Objects/Server Settings");
        scene.Table["AuthorizationController.bannedMessagePanel"] = c => WithText(scene.Panel(c, "BannedMessagePanel"));
        scene.Table["AuthorizationController.UpdateRequiredPanel"] = c => scene.Panel(c, "UpdateRequiredPanel", typeof(UpdateRequired));
        var form = scene.Controller<AuthorizationFormController>();
        var auth = form.authController;
        // One login panel and one pair of sign-up fields serve both scripts.
        auth.LoginPanel = form.LoginPanel;
        auth.Username = form.SignupUsernameInput;
        auth.Password = form.SignupPasswordInput;
        // The loading panel's animation loads the main menu when it has played.
        var loading = auth.LoadingPanel.AddComponent<AnimationEvent>();
        loading.Target = auth;
        loading.Method = nameof(AuthorizationController.LoadMainMenu);
    }

    public static void MainMenu()
    {
        var scene = new SceneFiller();
        scene.Controller<MainMenuSwitcher>();
    }
}
