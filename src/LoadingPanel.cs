/*
 * Gives scene code one shared handle to a loading panel component, and lets callers show or hide
 * its game object.
 */
using UnityEngine;
public class LoadingPanel : MonoBehaviour
{
    private static LoadingPanel _instance;
    public static LoadingPanel Instance
    {
        get
        {
            if (_instance == null)
            {
                // Searches the scene only while nothing is cached, or the cached panel was
                // destroyed; returns null if no active panel is found.
                _instance = FindObjectOfType<LoadingPanel>();
            }
            return _instance;
        }

    }

    public void SetActive(bool isActive)
    {
        this.gameObject.SetActive(isActive);
    }
}
