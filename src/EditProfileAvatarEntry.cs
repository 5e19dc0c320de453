/*
 * One selectable avatar tile on the profile editor. It shows the avatar's icon, a lock when the
 * user does not own that avatar, and a selection marker that a click turns on.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EditProfileAvatarEntry : MonoBehaviour, IPointerClickHandler
{
    public int AvatarId;
    public Image ItemImage;
    public GameObject SelectedImage;
    public GameObject LockedImage;
    public EditProfileFormController controller;

    public void SetupAvatarData(int avatarId)
    {
        ItemImage.sprite = IconRepository.Instance.GetAvatarIcon(avatarId);
        // The lock is only ever turned on here, so a tile set up again for an owned avatar keeps a
        // lock that was shown earlier.
        if (!SmartFoxConnection.LoggedInUser.Avatars.Contains(avatarId))
            LockedImage.gameObject.SetActive(true);
        AvatarId = avatarId;
    }

    public void MarkSelected(bool isSelected)
    {
        SelectedImage.SetActive(isSelected);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // A click only turns on this tile's own marker.
        MarkSelected(true);
    }
}
