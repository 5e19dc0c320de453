/*
 * A yes/no dialog that hides itself and then runs the matching optional callback, skipping it when
 * it is null.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmationDialog : MonoBehaviour
{
    public Text QuestionMessage;

    public Action onConfirm;
    public Action onCancel;

    public void SetQuestionMessage(string message)
    {
        QuestionMessage.text = message;
    }
    
    public void OnConfirm()
    {
        // The dialog is hidden before the callback runs, so a callback that shows the dialog again
        // leaves it visible.
        gameObject.SetActive(false);
        if (onConfirm != null)
        {
            onConfirm();
        }
    }
   
    public void OnCancel()
    {
        gameObject.SetActive(false);
        if (onCancel != null)
        {
            onCancel();
        }
    }
}
