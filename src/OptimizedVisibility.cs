/*
 * Hides an object by moving it to a far-off local position and shows it by restoring the position
 * captured at initialization, without changing its active state. DamageIndicatorEntry pairs an
 * indicator object with a countdown value.
 */
using UnityEngine;

public class OptimizedVisibility : MonoBehaviour
{
    private void Awake()
    {
        // A hide before Awake has already taken the shown position, which is kept.
        if (this.initialized) return;
        this.originalPosition = base.transform.localPosition;
        this.initialized = true;
    }

    public void SetVisibility(bool visible)
    {
        if (visible)
        {
            base.transform.localPosition = this.originalPosition;
        }
        else
        {
            // Capturing here keeps the shown position when the first hide happens before Awake.
            this.CheckInitialization();
            base.transform.localPosition = this.hidePosition;
        }
    }

    private void CheckInitialization()
    {
        if (!this.initialized)
        {
            this.originalPosition = base.transform.localPosition;
            this.initialized = true;
        }
    }

    private Vector3 hidePosition = new Vector3(6000f, 0f);

    private Vector3 originalPosition;

    private bool initialized;
}

public class DamageIndicatorEntry
{
    public DamageIndicatorEntry(GameObject indicator, float timer)
    {
        this.indicator = indicator;
        this.timer = timer;
    }

    public GameObject indicator;

    public float timer;
}
