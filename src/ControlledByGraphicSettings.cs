/*
 * Shows or hides its GameObject by comparing the saved graphics quality with objectVisibleFrom,
 * doing the check in just one of Awake, Start or OnEnable, as chosen by whenStartControl.
 */
using UnityEngine;

public class ControlledByGraphicSettings : MonoBehaviour
{
    #region Serialized fields
    public GraphicControlStage whenStartControl;
    public GraphicsQualityVariants objectVisibleFrom = GraphicsQualityVariants.eMedium;
    #endregion

    #region Unity lifecycle methods
    void Awake ()
	{
	    if (whenStartControl == GraphicControlStage.eOnAwake)
	    {
	        // If the GraphicsQuality key was never saved, the quality reads as 1. Deactivating the
	        // object here also keeps Start from running, because Unity calls Start only on active
	        // objects.
	        int currentGraphicsQuality = PlayerPrefs.GetInt("GraphicsQuality", 1);
	        gameObject.SetActive(currentGraphicsQuality >= (int)objectVisibleFrom);
	    }
	}
	
	void Start ()
	{
	    if (whenStartControl == GraphicControlStage.eOnStart)
	    {
	        int currentGraphicsQuality = PlayerPrefs.GetInt("GraphicsQuality", 1);
	        gameObject.SetActive(currentGraphicsQuality >= (int)objectVisibleFrom);
	    }
    }
    private void OnEnable()
    {
        if (whenStartControl == GraphicControlStage.eOnEnable)
        {
            int currentGraphicsQuality = PlayerPrefs.GetInt("GraphicsQuality", 1);
            gameObject.SetActive(currentGraphicsQuality >= (int)objectVisibleFrom);
        }
    }
    #endregion
}
