/*
 * Applies a camouflage texture to a gun model through two shader properties on its material. It
 * does this for the logged-in user's active weapon on enable, or for any accessory passed in.
 */
using UnityEngine;

public class GunCamouflageTexture : MonoBehaviour
{
    public MeshRenderer GunModel;
    private Material gunMaterial;
    public bool ShouldDisplayLocalUser = false;

    void Awake()
    {
        GetMaterial();
    }

    private void GetMaterial()
    {
        // Renderer.material returns an instance owned by this renderer, so the property changes
        // below affect only this gun.
        this.gunMaterial = this.GunModel.material;
    }

    private void OnEnable()
    {
        if (ShouldDisplayLocalUser)
        {
            DisplayLocalUser();
        }
    }

    public void DisplayLocalUser()
    {
        int camouflageId = SmartFoxConnection.LoggedInUser.ActiveWeapon.ActiveCamouflage;
        // An id of -1 means no camouflage is equipped.
        if (camouflageId == -1)
        {
            DisplayCamouflage(null);
        }
        else
        {
            Accessory camouflage = SmartFoxConnection.ServerData.Accessories[Constants.AccessorySlot.Camouflage][camouflageId];
            DisplayCamouflage(camouflage);
        }
    }

    public void DisplayCamouflage(Accessory activeCamouflage)
    {
        // The material is fetched here as well in case this runs before Awake.
        if (this.gunMaterial == null)
            GetMaterial();
        if (activeCamouflage == null)
        {            
            this.gunMaterial.SetInt("_CamouflageActivation", 0);
            this.gunMaterial.SetTexture("_CamouflageTexture", null);
        }
        else
        {
            Texture texture = Resources.Load<Texture>("Textures/SkinsForRifles/" + activeCamouflage.TextureName);

            this.gunMaterial.SetInt("_CamouflageActivation", 1);
            this.gunMaterial.SetTexture("_CamouflageTexture", texture);
        }
    }
}
