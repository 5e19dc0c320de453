/*
 * Hides its object and then runs OnDismiss, which defaults to an empty action so Dismiss works
 * with no handler assigned.
 */
using UnityEngine;
using System;

public class DismissableDialog : MonoBehaviour
{
    public Action OnDismiss = () => { };

    public void Dismiss()
    {
        gameObject.SetActive(false);
        OnDismiss();
    }
}
