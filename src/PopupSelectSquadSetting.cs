using System;
using UnityEngine;

/// <summary>
/// Popup of buttons for one squad setting (the squad type); each button passes its value to
/// SelectSetting, which reports it through OnSelect. The caller closes the popup.
/// </summary>
public class PopupSelectSquadSetting : MonoBehaviour
{
    public Action<int> OnSelect = (value) => { };

    public void SelectSetting(int value)
    {
        OnSelect(value);
    }
}
