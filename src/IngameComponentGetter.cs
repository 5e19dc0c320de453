/*
 * Gives other code one place to reach shared in-game objects: the component's own instance and the
 * object named "FPSmain" are looked up by scene search on first use and cached, while the two
 * sliders are assigned in the inspector.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public class IngameComponentGetter : MonoBehaviour
{
    static IngameComponentGetter _instance;
    public static IngameComponentGetter Instance
    {
        get
        {
            // The search reruns on every access while it keeps returning null, such as when no
            // instance is loaded.
            if (_instance == null)
            {
                _instance = FindObjectOfType<IngameComponentGetter>();
            }
            return _instance;
        }
    }
    GameObject _fpsMain;
    public GameObject FPSMain
    {
        get
        {
            if (_fpsMain == null)
            {
                // GameObject.Find returns only active objects, so an inactive "FPSmain" stays
                // unfound and is searched for again.
                _fpsMain = GameObject.Find("FPSmain");
            }
            return _fpsMain;
        }
    }
    public RadialScopeSlider ScopeSlider;
    public Slider VerticalZoomSlider;
}
