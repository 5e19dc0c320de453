/*
 * Runs one clickable icon in a selection list. The owner sets ID, the sprite, an optional UI
 * effect and the selected highlight; a click plays a sound and reports ID through OnSelect.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class SelectIconEntry : MonoBehaviour, IPointerClickHandler {
    public Image ImageSelected;
    public Image ImageIcon;

    [HideInInspector]
    public int ID;

    /// <summary>
    /// Defaults to a no-op, so a click before the owner subscribes does nothing.
    /// </summary>
    public Action<int> OnSelect = id => {};

	public void DisplayImage(Sprite image) {
		ImageIcon.sprite = image;
	}

    public void DisplayUIEFfect(string effect)
    {
        ImageIcon.GetComponent<UIEffectsController>().SetUIEffectByString(effect);
    }

    public void MarkSelected(bool isSelected) {
        ImageSelected.gameObject.SetActive(isSelected);
    }

    public void OnPointerClick(PointerEventData eventData) {
        MasterAudio.PlaySound("ui_button_click");
        OnSelect(ID);
    }
}
