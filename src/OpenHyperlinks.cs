/*
 * On a click, finds the TextMeshPro link under the mouse, using the main camera, and opens that
 * link's ID as a URL. A click outside any link does nothing.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class OpenHyperlinks : MonoBehaviour, IPointerClickHandler {
    [SerializeField]
    private TMP_Text pTextMeshPro;


    public void OnPointerClick(PointerEventData eventData) {
        int linkIndex = TMP_TextUtilities.FindIntersectingLink(pTextMeshPro, Input.mousePosition, Camera.main);
        // A result of -1 means no link lies under the pointer.
        if (linkIndex != -1) {
            TMP_LinkInfo linkInfo = pTextMeshPro.textInfo.linkInfo[linkIndex];
            Application.OpenURL(linkInfo.GetLinkID());
        }
    }
}
