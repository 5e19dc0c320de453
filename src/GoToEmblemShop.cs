/*
 * A pointer click on this object opens the main menu's emblem shop.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GoToEmblemShop : MonoBehaviour, IPointerClickHandler {

	public void OnPointerClick(PointerEventData eventData) {
        MainMenuController.Instance.OpenShopEmblems();
    }
}
