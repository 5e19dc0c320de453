/*
 * A pointer click on this object opens the main menu's avatar shop.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GoToAvatarShop : MonoBehaviour, IPointerClickHandler {

	public void OnPointerClick(PointerEventData eventData) {
        MainMenuController.Instance.OpenShopAvatars();
    }
}
