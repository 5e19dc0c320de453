/*
 * Shows or hides the charm hanging from a gun and swaps its mesh and material from Resources.
 * DisplayDone records that a charm was already shown. Because of that, OnEnable falls back to the
 * logged-in user's charm only when nothing has been displayed since the last disable.
 */
using UnityEngine;

public class GunCharmModel : MonoBehaviour
{
    public SkinnedMeshRenderer MeshCharm;
    public bool DisplayDone = false;

    private void OnEnable()
    {
        if (!DisplayDone)
        {
            DisplayLocalUserCharm();
        }
    }

    private void OnDisable()
    {
        DisplayDone = false;
    }

    public void DisplayLocalUserCharm()
    {
        int charmId = SmartFoxConnection.LoggedInUser.ActiveWeapon.ActiveCharm;
        if (charmId == -1)
        {
            DisplayCharm(null);
        }
        else
        {
            Accessory accessoryItem = SmartFoxConnection.ServerData.Accessories[Constants.AccessorySlot.Charm][charmId];
            DisplayCharm(accessoryItem);
        }
    }

    public void DisplayCharm(Accessory activeCharm)
    {
        if (activeCharm == null)
        {         
            MeshCharm.gameObject.SetActive(false);
        }
        else
        {
            MeshCharm.gameObject.SetActive(true);
            // Assets are found by naming convention: the model name with a _mesh suffix under
            // Prefabs/Talismans, and the material name with a _tex suffix under its Materials
            // folder.
            GameObject charmData = Resources.Load<GameObject>("Prefabs/Talismans/" + activeCharm.ModelName + "_mesh");
            this.MeshCharm.sharedMesh = charmData.GetComponentInChildren<SkinnedMeshRenderer>().sharedMesh;
            Material meshMaterial = Resources.Load<Material>("Prefabs/Talismans/Materials/" + activeCharm.MaterialName + "_tex");
            this.MeshCharm.GetComponent<Renderer>().material = meshMaterial;
        }
        DisplayDone = true;
    }
}
