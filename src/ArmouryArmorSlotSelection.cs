/*
 * Marks the given armor slot by hiding all five slot images and showing the one matching the slot;
 * a value outside the five cases leaves all hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArmouryArmorSlotSelection : MonoBehaviour {
    public Image FaceSlot;
    public Image HelmetSlot;
    public Image BodySlot;
    public Image ArmsSlot;
    public Image LegsSlot;

    /// <summary>
    /// Hiding all first means at most one slot is marked after any call, whichever was marked
    /// before.
    /// </summary>
    public void SelectArmorSlot(Constants.ArmorSlot slot) {
        FaceSlot.gameObject.SetActive(false);
        HelmetSlot.gameObject.SetActive(false);
        BodySlot.gameObject.SetActive(false);
        ArmsSlot.gameObject.SetActive(false);
        LegsSlot.gameObject.SetActive(false);

        switch (slot) {
            case Constants.ArmorSlot.Face:
                FaceSlot.gameObject.SetActive(true);
                break;
            case Constants.ArmorSlot.Head:
                HelmetSlot.gameObject.SetActive(true);
                break;
            case Constants.ArmorSlot.Body:
                BodySlot.gameObject.SetActive(true);
                break;
            case Constants.ArmorSlot.Arms:
                ArmsSlot.gameObject.SetActive(true);
                break;
            case Constants.ArmorSlot.Legs:
                LegsSlot.gameObject.SetActive(true);
                break;
        }
    }
}
