/*
 * Scrolls a ScrollRect's content downward each frame after a delay, then snaps back to the top and
 * waits again before repeating.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoscrollingText : MonoBehaviour 
{
	[SerializeField] private ScrollRect scrollingArea;

	private float startScrollingTimestamp = -1.0f;
	private float startScrollingDelay = 2.5f;
	private float scrollingFactor = 1.5f;
	private float lastRecordedHeight = -1.0f;
	private float scrollingSpeed = 0.0015f;
	
	private void OnEnable()
	{
		scrollingArea.verticalNormalizedPosition = 1.0f;
		startScrollingTimestamp = Time.time + startScrollingDelay;
	}

	private void Update()
	{
		if (lastRecordedHeight != scrollingArea.content.rect.height)
		{
			lastRecordedHeight = scrollingArea.content.rect.height;
			// Step shrinks as content grows, so a full pass takes about the same number of frames:
			// height 300 gives 0.005 per frame, roughly 200 frames.
			scrollingSpeed = scrollingFactor/lastRecordedHeight;
		}

		// The timestamp stays -1 until OnEnable or ResetAutoscrolling sets it.
		if (startScrollingTimestamp > 0 && Time.time >= startScrollingTimestamp)
		{
			scrollingArea.verticalNormalizedPosition -= scrollingSpeed;
			
			if (scrollingArea.verticalNormalizedPosition <= 0.0f)
			{
				scrollingArea.verticalNormalizedPosition = 1.0f;
				startScrollingTimestamp = Time.time + startScrollingDelay;
			}
		}
	}

	public void ResetAutoscrolling()
	{
		// Only restarts the delay and leaves the current scroll position as it is.
		startScrollingTimestamp = Time.time + startScrollingDelay;
	}
}
