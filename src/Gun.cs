using DarkTonic.MasterAudio;
using UnityEngine;

/// <summary>
/// Base of the player's rifle (GunMecanim): stats, ammunition, zoom and the firing of one shot.
/// gunState: 0 normal, 1 cooldown after the last round, 2 firing with bolt cycle, 3 reload start,
/// 4 reload animation; the derived class runs the states in UpdateGun.
/// Ammunition: AmmoIn is the round in the chamber (0 or 1), Clip the rounds left in the magazine.
/// </summary>
public class Gun : MonoBehaviour
{
    [Header("State")]
    public bool Active = true;
    [HideInInspector] public int gunState = 0;
    [HideInInspector] public bool Zooming;
    [HideInInspector] public float ZoomFactor = 1f;

    [Header("Stats")]
    [HideInInspector] public int Damage;
    public float FireSpeed = 1f;
    public float ReloadSpeed = 1f;
    public float KickPower = 1f;
    public float KickRecoverySpeed = 5f;
    public float SafeZoneWidth = 10f;
    public float ZoomNoise = 0f;
    public float ZoomSpeed = 1f;
    public float AimSpeed = 1f;
    public float MaxZoomFactor = 8f;
    public float MinFOV = 40f;
    public float MaxFOV = 8f;
    public float ZoomStep = 4.57f;
    public float MouseSensitive = 1f;
    [HideInInspector] public float MouseSensitiveZoom = 1f;
    public bool HideGunWhileZooming = true;

    [Header("Ammo")]
    public int ClipSize = 5;
    public int Clip = 4;
    public int AmmoIn = 1;
    public int AmmoPack = 0;
    public bool InfinityAmmo = true;
    public float CooldownTime = 0.5f;

    [Header("Reload mini-game")]
    public float ReloadMinigameDuration = 1.55f;
    public float ReloadMinigameBoltStuckTime = 0.3f;
    public float ReloadMinigamePastBoltStuckTime = 0.6f;

    [Header("Animation")]
    public string ShootPose = "Shoot";
    public string BoltPose = "Bolt";
    public string ReloadPose = "Reload";
    public string IdlePose = "Idle";
    public float BoltTime = 0.5f;

    /// <summary>
    /// Prefab carrying an AS_Bullet (and optionally an AS_ActionPreset for the bullet camera).
    /// </summary>
    [Header("Shot")]
    public GameObject Bullet;
    public GameObject Shell;
    public Transform ShellSpawn;
    [HideInInspector] public string soundGroupFire = "";

    [Header("Sounds")]
    public AudioClip SoundBoltEnd;
    public AudioClip SoundReloadStart;
    public AudioClip SoundReloadEnd;
    [HideInInspector] public AudioSource audiosource;

    [Header("Cameras")]
    public Camera NormalCamera;
    public Camera ReplacementCamera;
    public Camera PowerupDisplayCamera;
    public FPSController FPSmotor;

    /// <summary>
    /// The bolt cycle after a shot lasts at most FireSpeed seconds (the weapon's fire speed stat).
    /// </summary>
    public float FireRate
    {
        get { return FireSpeed; }
    }

    [HideInInspector] public float cooldowntime;
    [HideInInspector] public float timefire;
    [HideInInspector] public float timeReloadClip;
    [HideInInspector] public bool boltout;
    // The field of view the camera returns to when not zooming.
    [HideInInspector] public float fovTemp = 60f;

    void Awake()
    {
        audiosource = GetComponent<AudioSource>();

        if (NormalCamera == null)
        {
            NormalCamera = GetComponentInParent<Camera>();
        }
        if (FPSmotor == null)
        {
            FPSmotor = GetComponentInParent<FPSController>();
        }
        if (NormalCamera != null)
        {
            fovTemp = NormalCamera.fieldOfView;
        }
    }

    void Update()
    {
        UpdateGun();
    }

    public virtual void UpdateGun()
    {
    }

    public virtual bool IsIdle()
    {
        return true;
    }

    public virtual void ShootAnimation()
    {
    }

    public virtual void ReloadMinigameSuccess()
    {
    }

    public virtual void ReloadMinigameFailure()
    {
    }

    /// <summary>
    /// Fires the chambered round. The bolt then chambers the next one from the clip (state 2); after
    /// the last round the gun cools down (state 1) and UpdateGun starts the reload.
    /// </summary>
    public void Shoot()
    {
        if (!Active || gunState != 0 || AmmoIn <= 0)
        {
            return;
        }

        AmmoIn--;
        if (Clip > 0)
        {
            Clip--;
            gunState = 2;
            timefire = Time.time;
            boltout = false;
        }
        else
        {
            gunState = 1;
            cooldowntime = Time.time;
        }

        ShootAnimation();

        if (!string.IsNullOrEmpty(soundGroupFire))
        {
            MasterAudio.PlaySound(soundGroupFire);
        }

        // A pending one-shot booster goes with this bullet and is used up by it.
        AbilitiesManager abilitiesManager = AbilitiesManager.Instance;
        bool oneShot = abilitiesManager != null && abilitiesManager.localPlayer != null && abilitiesManager.IsOneShotKillActive();

        SpawnBullet(oneShot);

        if (FPSmotor)
        {
            FPSmotor.CameraForceRotation(new Vector3(-KickPower, 0f, 0f));
        }

        if (DebugSettings.Asset.StandardGameLogicActive && !SmartFoxConnection.LoggedInUser.TutorialActive && SmartFoxConnection.LoggedInUser.RunningServerSideLogic)
        {
            GameplayServerConnector.Instance.PlayerFire();
        }

        if (oneShot)
        {
            abilitiesManager.localPlayer.oneShotKillActive = false;
            abilitiesManager.OnOneshotClear();
        }
    }

    /// <summary>
    /// The bullet leaves from the view camera along the crosshair.
    /// </summary>
    private void SpawnBullet(bool oneShot)
    {
        if (!Bullet)
        {
            return;
        }

        Transform origin = NormalCamera ? NormalCamera.transform : transform;
        GameObject bulletObject = Instantiate(Bullet, origin.position, origin.rotation);
        AS_Bullet bullet = bulletObject.GetComponent<AS_Bullet>();
        if (bullet)
        {
            bullet.Damage = Damage;
            bullet.OneShot = oneShot;
            bullet.Zooming = Zooming;
            bullet.pointShoot = origin.position;
        }
    }

    /// <summary>
    /// Slider value 0..1 to a zoom factor from 1 to MaxZoomFactor.
    /// </summary>
    public void SetZoom(float value)
    {
        ZoomFactor = 1f + Mathf.Clamp01(value) * (MaxZoomFactor - 1f);
    }

    public void ResetReloadTimers()
    {
        timefire = 0f;
        cooldowntime = 0f;
        timeReloadClip = 0f;
    }
}
