/*
 * Pins a scrollbar's handle size to a fixed fraction. isNeedUpdateHandleSizeEveryFrame chooses
 * when that happens: every frame, or only when OnValueChangeSize is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollbarHandleSizeFixer : MonoBehaviour
{
    public Scrollbar scrollbar;
    public bool isNeedUpdateHandleSizeEveryFrame;
    /// <summary>
    /// The fraction of the track that the handle covers, from 0 to 1.
    /// </summary>
    public float size = 0.2f; 

    // Start is called before the first frame update
    void Start()
    {
        scrollbar.size = size;

    }

    public void OnValueChangeSize()
    {
        if (!isNeedUpdateHandleSizeEveryFrame)
        {
            scrollbar.size = size;
        }
    }

    public void Update()
    {
        if (isNeedUpdateHandleSizeEveryFrame)
        {
            scrollbar.size = size;
        }
    }

}
