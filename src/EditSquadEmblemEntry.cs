/*
 * Shows one clickable emblem tile in the squad edit form, with the emblem icon, a lock mark for
 * emblems the user does not own and a selection mark, and passes clicks on to its form controller.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EditSquadEmblemEntry : MonoBehaviour, IPointerClickHandler
{
    public int EmblemId;
    public Image ItemImage;
    public GameObject SelectedImage;
    public GameObject LockedImage;
    public EditSquadFormController controller;
    public void SetupEmblemData(int emblemId)
    {
        ItemImage.sprite = IconRepository.Instance.GetEmblemIcon(emblemId);
        // The lock mark shows for any emblem that is missing from the user's owned list.
        if (!SmartFoxConnection.LoggedInUser.Emblems.Contains(emblemId))
        {
            LockedImage.gameObject.SetActive(true);
        }
        EmblemId = emblemId;
    }

    public void MarkSelected(bool isSelected)
    {
        SelectedImage.SetActive(isSelected);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Order matters here: SelectEmblem clears the mark on every tile, including this one, so
        // the mark must be set after that call.
        controller.SelectEmblem(EmblemId);
        MarkSelected(true);
    }
}
