/*
 * Shows messages in a dialog that plays a sound when shown. The first message after
 * ClearOldMessage is set at once. Each later one fades the text out over 0.2 seconds, replaces it,
 * then fades back in. Close only runs the OnClose callback.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SimpleMessageDialog : MonoBehaviour
{
    [SerializeField]
    private Text messageText;
    [SerializeField]
    private Image messageImage;

    private bool hasOldMessage = false;

    void OnEnable()
    {
        MasterAudio.PlaySound("ui_ai_dialog");
    }

    /// <summary>
    /// A no-op default, so Close works when no handler has been set.
    /// </summary>
    public System.Action OnClose = () => { };
    public void ClearOldMessage()
    {
        hasOldMessage = false;
    }
    public void DisplaySprite(Sprite sprite)
    {
        messageImage.sprite = sprite;
        messageImage.SetNativeSize();
    }

    public void DisplayMessage(string message)
    {
        if (!hasOldMessage)
        {
            messageText.text = message;
        }
        else
        {
            //change text animated
            messageText.DOFade(0, 0.2f).OnComplete(() =>
            {
                messageText.text = message;
                messageText.DOFade(1, 0.2f);
            });
        }
        // Set after either branch, so only the first message after a clear skips the fade.
        hasOldMessage = true;
    }

    public void Close()
    {
        OnClose();
    }
}
