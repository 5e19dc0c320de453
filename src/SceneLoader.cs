using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour
{
    #region Public methods
    /// <summary>
    /// Works great with buttons; just use OnClick();
    /// </summary>
    public void LoadScene(string sceneName)
    {
        // Loads by name in single mode, so the current scene is unloaded.
        SceneManager.LoadScene(sceneName);
    }
    #endregion
}
