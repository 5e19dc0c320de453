/*
 * Auto-scrolls a license text view from top to bottom, waits at the top before each pass and loops
 * back to the top on reaching the bottom. Accept records the acceptance once, through the server
 * connector, the logged-in user's flag and an analytics event, and then closes the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoscrollingLicenseDialog : MonoBehaviour
{
    [SerializeField]
    private ScrollRect scrollingArea;

    /// <summary>
    /// Stays at -1 until OnEnable or ResetAutoscrolling sets a future time, and the &gt; 0 check in
    /// Update keeps scrolling off until then.
    /// </summary>
    private float startScrollingTimestamp = -1;

    private float startScrollingDelay = 2.5f;

    private float scrollingFactor = 1.5f;

    private float lastRecordedHeight = -1;

    private float scrollingSpeed = 0.0015f;

    private void OnEnable()
    {
        scrollingArea.verticalNormalizedPosition = 1;
        startScrollingTimestamp = Time.time + startScrollingDelay;
    }

    private void Update()
    {
        // The step is recomputed only when the content height changes. For a height of 3000 it
        // becomes 1.5 / 3000 = 0.0005 of the normalized range per frame, so one pass from top to
        // bottom takes about 2000 frames.
        if (lastRecordedHeight != scrollingArea.content.rect.height)
        {
            lastRecordedHeight = scrollingArea.content.rect.height;
            scrollingSpeed = scrollingFactor / lastRecordedHeight;
        }

        if (startScrollingTimestamp > 0 && Time.time >= startScrollingTimestamp)
        {
            scrollingArea.verticalNormalizedPosition -= scrollingSpeed;

            // On reaching the bottom the view jumps back to the top and waits the delay again
            // before the next pass.
            if (scrollingArea.verticalNormalizedPosition <= 0)
            {
                scrollingArea.verticalNormalizedPosition = 1;
                startScrollingTimestamp = Time.time + startScrollingDelay;
            }
        }
    }

    public void Accept()
    {
        // Only the first acceptance is sent and reported; later calls just close the dialog.
        if (!SmartFoxConnection.LoggedInUser.AcceptedLicense)
        {
            MainMenuServerConnector.Instance.SendCommandWithoutCallback("acceptLicense");
            SmartFoxConnection.LoggedInUser.AcceptedLicense = true;
            AppMetrica.Instance.ReportEvent("TermsAccepted");
        }
        gameObject.SetActive(false);
    }

    public void ResetAutoscrolling()
    {
        startScrollingTimestamp = Time.time + startScrollingDelay;
    }
}
