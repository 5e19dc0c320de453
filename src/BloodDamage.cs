using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Blood on the player's screen: a splash on every hit that fades out, and a steady overlay while
/// health is low. The "Blood" setting switches the component off.
/// </summary>
public class BloodDamage : MonoBehaviour
{
    public static BloodDamage instance;

    /// <summary>
    /// Overlay shown while the player is badly hurt.
    /// </summary>
    public Image PlayerDamagedImage;

    /// <summary>
    /// Splash shown on a hit.
    /// </summary>
    public Image BloodSplashImage;

    /// <summary>
    /// Alpha the splash loses per second.
    /// </summary>
    public float SplashFadeSpeed = 1f;

    void Awake()
    {
        instance = this;
        ClearPlayerDamaged();
        ClearBloodSplash();
        enabled = PlayerPrefs.GetInt("Blood", 1) == 1;
    }

    void Update()
    {
        if (BloodSplashImage && BloodSplashImage.gameObject.activeSelf)
        {
            Color color = BloodSplashImage.color;
            color.a = Mathf.Max(0f, color.a - SplashFadeSpeed * Time.deltaTime);
            BloodSplashImage.color = color;

            if (color.a <= 0f)
            {
                BloodSplashImage.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// A hit: the splash appears at full strength and fades.
    /// </summary>
    public void SetFixedDamage()
    {
        if (!enabled || !BloodSplashImage)
        {
            return;
        }

        Color color = BloodSplashImage.color;
        color.a = 1f;
        BloodSplashImage.color = color;
        BloodSplashImage.gameObject.SetActive(true);
    }

    public void ClearBloodSplash()
    {
        if (BloodSplashImage)
        {
            BloodSplashImage.gameObject.SetActive(false);
        }
    }

    public void SetPlayerDamaged()
    {
        if (PlayerDamagedImage)
        {
            PlayerDamagedImage.gameObject.SetActive(true);
        }
    }

    public void ClearPlayerDamaged()
    {
        if (PlayerDamagedImage)
        {
            PlayerDamagedImage.gameObject.SetActive(false);
        }
    }
}
