/*
 * Relays a pointer press on this UI element straight to the assigned HUD's reload handler.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class ActionButton_Reload : MonoBehaviour, IPointerDownHandler {

	public PlayerHUD playerHUD;
	
	public void OnPointerDown(PointerEventData pointerEvent)
	{
		playerHUD.OnActionButtonReload();
	}
}
