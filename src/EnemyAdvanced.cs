/*
 * Drives one enemy character reused from a pool: it dresses the model from server armor and weapon
 * tables, turns toward and fires at a target, tracks thermal-vision detection, and moves a tracker
 * mark and spotted effect. OnSpawned and OnDespawned return ragdoll, gun container, model and
 * animator to rest, OnDeath hands the body to physics, and ActivateComponents picks the controller
 * for the spawn pose. Update runs either the full logic or MinimalGameLogicUpdate for debug or
 * tutorial play, and skips local wandering and shooting after the round ends or while server-side
 * logic runs. The public Shoot methods fire pooled bullets, mostly at dummy targets.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;


/// <summary>
/// Both required components are fetched in Start with GetComponent, and these attributes make Unity
/// add them when the script is attached.
/// </summary>
[RequireComponent(typeof(DamageManager))]
[RequireComponent(typeof(CharacterController))]
public class EnemyAdvanced : MonoBehaviour
{
    public NavMeshAgent NavAgent;
    public float GravityMult = 1f;
    /// <summary>
    /// Blend rate for the wander heading: Update lerps moveDirection by Time.deltaTime * Slip, so
    /// 10 at 60 fps moves about a sixth of the way toward the new heading each frame.
    /// </summary>
    public float Slip = 10f;
    [Header("")]
    public float Speed = 3f;
    /// <summary>
    /// Half the side of the square patrol area; wander points are drawn in world X and Z from
    /// -PatolDistance to +PatolDistance at height 0.
    /// </summary>
    public float PatolDistance = 200f;
    /// <summary>
    /// Bounds in seconds for how long a wander decision, walk or idle, lasts before Update rolls a
    /// new one.
    /// </summary>
    public float AiDelayMax = 10f;
    public float AiDelayMin = 1f;
    /// <summary>
    /// Only the first entry is read, by ShootAtOtherPlayer, to find the local player object by tag.
    /// </summary>
    public string[] TargetTag = new string[] { "Player" };
    public float shootDummyTargetChance=0.25f;
    public string DummyTargetTag = "DummyBotTarget";
    /// <summary>
    /// Chance from 0 to 1 that shootTarget sends a bullet meant for a bot to a random Powerup
    /// instead; 0.1 means roughly one shot in ten.
    /// </summary>
    public float shootPowerupChance = 0.1f;
    public float DetectDistance = 30f;
    public float MoveToDistance = 20f;
    public float AttackDistance = 10f;
    /// <summary>
    /// Minimum spacing of locally driven shots; each shot sets shoottemp to now plus or minus
    /// ShootDelay/6, so 0.5 gives gaps of about 0.417 to 0.583 seconds.
    /// </summary>
    public float ShootDelay = 0.5f;
    /// <summary>
    /// Compared as 100 * ShootRate against Random.Range(0, 99), which yields 0 to 98, so 0.5 passes
    /// 50 of 99 rolls and any value of 0.99 or more passes every roll.
    /// </summary>
    public float ShootRate = 1f;
    public float ShootForce = 3000f;
    /// <summary>
    /// Each axis of the aim offset is a random value within plus or minus ShootSpread, divided by
    /// 100, so 10 gives up to 0.1 units per axis.
    /// </summary>
    public float ShootSpread = 10f;
    /// <summary>
    /// When true, OnDespawned reports playerIndex to OnlineGameManager unless the round is over;
    /// OnSpawned sets it back to true for each reuse.
    /// </summary>
    public bool shouldClearUpOnlinePlayersList = true;
    
    private float fallvelocity;
    private Vector3 moveDirection;
    private Vector3 movePosition;
    private bool isGrounded;
    private string weaponSound = "";
    [Header("Meshes")]
    public MeshRenderer MeshHelmet;
    public SkinnedMeshRenderer MeshHead;
    public SkinnedMeshRenderer MeshBody;
    public SkinnedMeshRenderer MeshArms;
    public SkinnedMeshRenderer MeshLegs;
    public GameObject HeadCollider;

    [SerializeField] private GameObject spottedParticlePosition; // A empty GameObject for "Spotted" FX spawn pplace

    [SerializeField] private GameObject modelObject; // Parent for enemy model
    /// <summary>
    /// Local pose of modelObject taken once in Start and restored on every spawn and despawn.
    /// </summary>
    private Vector3 modelInitPosition;
    private Quaternion modelInitRotation;

    /// <summary>
    /// Materials read back at the end of InitModel; SwitchThermalVisionMaterials(false) restores
    /// these, so InitModel must have run before thermal vision is switched off.
    /// </summary>
    private Material defMatHelmet;
    private Material defMatHead;
    private Material defMatBody;
    private Material defMatArms;
    private Material defMatLegs;
    /// <summary>
    /// Child rigidbodies cached by InitRigidBodies; kinematic while alive so the animator drives
    /// them, non-kinematic after OnDeath.
    /// </summary>
    private Rigidbody[] rigidBodies;
    public bool lastHitHeadshot
    {
        get
        {
            // TakeDamage stores the hit body part in deadsuffix, and index 1 of DamagePoses is
            // DamageHead, so this reads true when the last hit was to the head.
            return damageManager.deadsuffix == 1;
        }
    }

    [Header("Thermal Vision Mats")]
    public Material ThermalVisionHuman;
    public Material ThermalVisionBot;

    [Header("Animators")]
    public Animator animator;
    public RuntimeAnimatorController controllerStanding;
    public RuntimeAnimatorController controllerStandingAlt;
    public RuntimeAnimatorController controllerCrouching;
    public RuntimeAnimatorController controllerCrouchingAlt;
    public RuntimeAnimatorController controllerLying;
    public AudioClip[] footstepSound;
    /// <summary>
    /// Animator trigger names indexed by body part id 0 to 5 in HurtAnimation; an id outside that
    /// range throws.
    /// </summary>
    private string[] DamagePoses = { "DamageBody", "DamageHead", "DamageLeftArm", "DamageRightArm", "DamageLeftLeg", "DamageRightLeg" };
    public Vector3 targetPosition;
    /// <summary>
    /// Wander mode chosen in Update: 0 walks toward targetPosition, 1 stands still.
    /// </summary>
    private int state;
    /// <summary>
    /// Seconds left before the next wander decision; counts down only while there is no Target.
    /// </summary>
    private float timethink;

    public bool Rush;
    public Transform MuzzlePoint;
    public Transform spawnPoint_EnemyBullet;
    public GameObject Projectile;
    public GameObject ShootFX;
    public string shootFXName;
    public GameObject SpottedFX;
    private GameObject curSpottedFxObject;
    /// <summary>
    /// Base time for the shot cooldown in Update; a shot fires once Time.time exceeds shoottemp +
    /// ShootDelay.
    /// </summary>
    private float shoottemp;
    private string[] Weapons = { "Imbel", "SVD", "AWP", "VSS_Vintorez", "McMillan", "CheyTac_M200", "IWI_DAN", "VKS", "Quickline", "RG_Excalibur" };

    private CharacterController characterController;
    public float DistanceToGround = 0.1f;
    public Collider ribcageCollider;
    public Collider AutoAimCollider;
    private DamageManager damageManager;
    private TimerManager timerManager;
    private BotManager botManager;
    private OnlineGameManager onlineGameManager;
    /// <summary>
    /// Delay before the spotted particle appears: -1 means idle, a positive value counts down, and
    /// it is set when RendererToSpot first becomes visible.
    /// </summary>
    private float spottedTimer;

    
    public GameObject Target;
    /// <summary>
    /// While IsTargetingABot is set, losing CurrentTargetBot makes Update drop Target; shootTarget
    /// uses CurrentTargetBot to assign bullet targets.
    /// </summary>
    public bool IsTargetingABot;
    public EnemyAdvanced CurrentTargetBot;

    public GameObject GunContainer;
    public GameObject CurrentGun;
    /// <summary>
    /// Guards a one-time capture of GunContainer's local pose, taken on the first ResetPositioning
    /// and restored on every later one.
    /// </summary>
    private bool gunStartPositionInited;
    private Vector3 gunStartPosition;
    private Quaternion gunStartRotation;

    public AudioClip SoundShoot;
    public AudioSource Audio;

    [HideInInspector] public int spawnPointId;
    [HideInInspector] public GameObject spawnPoint;
    [HideInInspector] public SpawnPoint spawnPointComponent;
    [HideInInspector] public Constants.SpawnPose spawnPose;
    public int playerIndex;
    [HideInInspector]
    public bool isBot = false;
    [HideInInspector]
    public bool isAvengerTarget = false;
    public bool isAllied;
    public bool isThermalVisionActive = false;
    public int camouflage;
    /// <summary>
    /// Thermal-vision countdown; while it is above zero, thermal vision leaves this enemy's normal
    /// materials in place.
    /// </summary>
    public float secondsToDetection;
    public GameObject TrackerMarkObject;
    public SkinnedMeshRenderer RendererToSpot;
    /// <summary>
    /// Lets the first-visibility check in Update start the spotted timer only once per spawn;
    /// OnSpawned clears it.
    /// </summary>
    private bool wasSeen;


    /// <summary>
    /// GetComponent&lt;Animator&gt;() here and elsewhere addresses the Animator on this object,
    /// which need not be the one in the animator field when that field was set in the Inspector.
    /// </summary>
    private void Start()
    {
        Audio = GetComponent<AudioSource>();
        characterController = GetComponent<CharacterController>();
        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }
        // CullCompletely stops animation entirely while the renderers are off screen.
        GetComponent<Animator>().cullingMode = AnimatorCullingMode.CullCompletely;
        damageManager = GetComponent<DamageManager>();
        // Captured before any spawn cycle moves the model, so OnSpawned and OnDespawned have a
        // pose to return to.
        modelInitPosition = modelObject.transform.localPosition;
        modelInitRotation = modelObject.transform.localRotation;
    }

    /// <summary>
    /// Prepares a reused instance: clears spotting state, refreshes manager singletons, makes the
    /// ragdoll kinematic so the animator drives the bones, restores gun and model poses and
    /// restarts the animator.
    /// </summary>
    public void OnSpawned()
    {
        ribcageCollider.enabled = true;
        shouldClearUpOnlinePlayersList = true;
        wasSeen = false;
        spottedTimer = -1;
        GetManagers();
        // Velocities are cleared before switching to kinematic so no motion from the previous
        // death carries over.
        ResetRigidBodies();
        SetRigidBodiesKinematic(true);
        AutoAimCollider.enabled = true;
        ResetPositioning();
        GetComponent<Animator>().enabled = true;
        damageManager = GetComponent<DamageManager>();
        modelObject.transform.localPosition = modelInitPosition;
        modelObject.transform.localRotation = modelInitRotation;
    }

    /// <summary>
    /// Notifies the online manager only while the round is running and the flag allows it, then
    /// returns ragdoll, gun container and model to rest and destroys the gun made by InitModel, so
    /// the next InitModel starts without a leftover weapon.
    /// </summary>
    public void OnDespawned()
    {
        if (!PlayerHUD.Instance.roundOver)
        {
            if (shouldClearUpOnlinePlayersList)
            {
                OnlineGameManager.Instance.OnPlayerDespawned(playerIndex);
            }
        }
        Target = null;
        ResetRigidBodies();
        SetRigidBodiesKinematic(true);
        // The animator is toggled around ResetPositioning, which also restarts it through
        // ResetAnimator.
        GetComponent<Animator>().enabled = false;
        ResetPositioning();
        GetComponent<Animator>().enabled = true;
        modelObject.transform.localPosition = modelInitPosition;
        modelObject.transform.localRotation = modelInitRotation;
        Destroy(CurrentGun);
    }

    /// <summary>
    /// Removes any active spotted effect, disables the auto-aim collider and hands the body to
    /// physics by making the rigidbodies non-kinematic after zeroing their motion.
    /// </summary>
    public void OnDeath()
    {
        if (curSpottedFxObject != null && curSpottedFxObject.activeInHierarchy)
        {
            if (curSpottedFxObject.activeInHierarchy) { Ez.Pooly.Pooly.Despawn(curSpottedFxObject.transform); }

            curSpottedFxObject = null;
        }

        AutoAimCollider.enabled = false;
        ResetRigidBodies();
        SetRigidBodiesKinematic(false);
    }

    private void InitRigidBodies()
    {
        // Looked up only when the cache is null or empty, so an object with no child rigidbodies
        // repeats the search on every call.
        if (rigidBodies == null || rigidBodies.Length == 0)
        {
            rigidBodies = GetComponentsInChildren<Rigidbody>();
        }
    }

    public void ResetRigidBodies()
    {
        InitRigidBodies();
        foreach (Rigidbody rb in rigidBodies)
        {
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
            // ResetInertiaTensor and Sleep leave each reused body at rest with freshly computed
            // inertia.
            rb.ResetInertiaTensor();
            rb.Sleep();
        }
    }

    private void SetRigidBodiesKinematic(bool isKinematic)
    {
        InitRigidBodies();
        foreach (Rigidbody rb in rigidBodies)
        {
            rb.isKinematic = isKinematic;
        }
    }

    /// <summary>
    /// Returns the gun container to its captured local pose, makes its rigidbody kinematic and
    /// starts ResetAnimator; the first call records that pose, so it must come before a death has
    /// moved the container.
    /// </summary>
    private void ResetPositioning()
    {
        if (!gunStartPositionInited)
        {
            InitGunStartPosition();
        }
        GunContainer.transform.localPosition = gunStartPosition;
        GunContainer.transform.localRotation = gunStartRotation;
        GunContainer.GetComponent<Rigidbody>().isKinematic = true;
        GetComponent<Animator>().enabled = true;
        StartCoroutine(ResetAnimator());
    }

    /// <summary>
    /// Selects the animator controller for spawnPose, enables the DamageManager, clears any target
    /// and shows the tracker mark if the tracker ability is currently active.
    /// </summary>
    public void ActivateComponents()
    {
        SetupAnimatorForCurrentPose();
        GetComponent<DamageManager>().enabled = true;

        Target = null;
        SetIsTracked(AbilitiesManager.Instance.IsTrackerActive());
    }

    /// <summary>
    /// Standing picks one of two controllers with equal odds, since Random.Range(0, 100) gives 0 to
    /// 99 and 50 of those are below 50; Crouching follows the spawn point's ShowSittingAnimation;
    /// any other pose leaves the controller unchanged.
    /// </summary>
    private void SetupAnimatorForCurrentPose()
    {
        switch (spawnPose)
        {
            case Constants.SpawnPose.Standing:
                int randomNum = UnityEngine.Random.Range(0, 100);
                animator.runtimeAnimatorController = randomNum < 50 ? controllerStandingAlt : controllerStanding;
                break;
            case Constants.SpawnPose.Crouching:
                animator.runtimeAnimatorController = spawnPointComponent.ShowSittingAnimation ? controllerCrouchingAlt : controllerCrouching;
                break;
            case Constants.SpawnPose.Lying:
                animator.runtimeAnimatorController = controllerLying;
                break;
        }
    }

    /// <summary>
    /// Waits 0.05 seconds, then places the tracker mark 0.4 units above the head collider.
    /// </summary>
    private IEnumerator PositionTracker()
    {
        yield return new WaitForSeconds(0.05f);
        Vector3 pos = HeadCollider.transform.position;
        pos.y += 0.4f; // Floating aproximately above the head
        TrackerMarkObject.transform.position = pos;
    }

    // Restarts the animator so that animations update properly when an enemy is taken from an object pool
    private IEnumerator ResetAnimator()
    {
        GetComponent<Animator>().enabled = false;
        // Waiting to the end of the frame keeps the animator off for the rest of this frame before
        // it is enabled again.
        yield return new WaitForEndOfFrame();
        GetComponent<Animator>().enabled = true;
    }

    /// <summary>
    /// Fires a pooled Enemy_Bullet from the muzzle toward the player target; the impulse is the
    /// unnormalized offset times 3, so a player 10 units away gives an impulse of 30 and farther
    /// targets a stronger push. Projectile only gates the shot; the bullet comes from the pool, not
    /// from that prefab.
    /// </summary>
    public void TutorialShootPlayer()
    {
        Vector3 forwardVector = OnlineGameManager.Instance.PlayerTarget.transform.position - MuzzlePoint.transform.position;
        Vector3 shootPosition = transform.position + Vector3.up;

        if (MuzzlePoint)
        {
            shootPosition = MuzzlePoint.transform.position;
        }

        if (Projectile)
        {
            GameObject bullet = Ez.Pooly.Pooly.Spawn("Enemy_Bullet", shootPosition, transform.rotation).gameObject;
            bullet.GetComponent<EnemyBullet>().shooter = this;
            bullet.GetComponent<EnemyBullet>().RaycastLength = 15;
            bullet.transform.forward = forwardVector;
            Rigidbody rb = bullet.GetComponent<Rigidbody>();
            if (rb)
            {
                Debug.Log("Dummy force velocity: " + (forwardVector * 3f));
                rb.AddForce(forwardVector * 3f, ForceMode.Impulse);
            }

            if (Audio && SoundShoot)
            {
                Audio.PlayOneShot(SoundShoot);
            }
        }

        animator.SetTrigger("Shoot");
    }

    /// <summary>
    /// Fixed loadout with every armor slot at index 0 and weapon 1, then the plain standing
    /// controller regardless of spawn pose.
    /// </summary>
    public void InitModelTutorialWeak()
    {
        PlayerInGame data = new PlayerInGame();
        data.Face = 0;
        data.Head = 0;
        data.Body = 0;
        data.Arms = 0;
        data.Legs = 0;
        data.Weapon = 1;
        InitModel(data);
        animator.runtimeAnimatorController = controllerStanding;
    }

    /// <summary>
    /// Same as the weak tutorial loadout but with armor index 6 in every slot and weapon 10.
    /// </summary>
    public void InitModelTutorialStrong()
    {
        PlayerInGame data = new PlayerInGame();
        data.Face = 6;
        data.Head = 6;
        data.Body = 6;
        data.Arms = 6;
        data.Legs = 6;
        data.Weapon = 10;
        InitModel(data);
        animator.runtimeAnimatorController = controllerStanding;
    }

    /// <summary>
    /// Integer Random.Range excludes the upper bound, so each armor slot gets 0 or 1 and the weapon
    /// 1 to 10.
    /// </summary>
    public void InitModelRandom()
    {
        int rndFace = UnityEngine.Random.Range(0, 2);
        int rndHead = UnityEngine.Random.Range(0, 2);
        int rndBody = UnityEngine.Random.Range(0, 2);
        int rndArms = UnityEngine.Random.Range(0, 2);
        int rndLegs = UnityEngine.Random.Range(0, 2);
        int rndWeapon = UnityEngine.Random.Range(1, 11);
        PlayerInGame data = new PlayerInGame();
        data.Face = rndFace;
        data.Head = rndHead;
        data.Body = rndBody;
        data.Arms = rndArms;
        data.Legs = rndLegs;
        data.Weapon = rndWeapon;
        InitModel(data);
    }

    /// <summary>
    /// The helmet shows unless the head index is -1 or its item hides the head; in the hiding case
    /// the head mesh takes the head item instead of the face. Indices go straight into the server
    /// tables, so each must exist there. Afterwards the current materials are saved as thermal
    /// defaults and the enemy gun prefab is created under GunContainer.
    /// </summary>
    public void InitModel(PlayerInGame playerData)
    {
        string faceModelPath = SmartFoxConnection.ServerData.ArmorItems[Constants.ArmorSlot.Face][playerData.Face].ModelName;
        string bodyModelPath = SmartFoxConnection.ServerData.ArmorItems[Constants.ArmorSlot.Body][playerData.Body].ModelName;
        string armsModelPath = SmartFoxConnection.ServerData.ArmorItems[Constants.ArmorSlot.Arms][playerData.Arms].ModelName;
        string legsModelPath = SmartFoxConnection.ServerData.ArmorItems[Constants.ArmorSlot.Legs][playerData.Legs].ModelName;
        if (playerData.Head > -1 && !SmartFoxConnection.ServerData.ArmorItems[Constants.ArmorSlot.Head][playerData.Head].HideHead)
        {
            MeshHelmet.gameObject.SetActive(true);
            string headModelPath = SmartFoxConnection.ServerData.ArmorItems[Constants.ArmorSlot.Head][playerData.Head].ModelName;
            LoadBodyPartMesh(MeshHelmet, SmartFoxConnection.ServerData.ArmorItems[Constants.ArmorSlot.Head][playerData.Head]);
        }
        else
        {
            MeshHelmet.gameObject.SetActive(false);
        }
        // Head == -1 is tested first so the table lookup with -1 is short-circuited.
        if (playerData.Head == -1 || !SmartFoxConnection.ServerData.ArmorItems[Constants.ArmorSlot.Head][playerData.Head].HideHead)
        {
            LoadBodyPartMesh(MeshHead, SmartFoxConnection.ServerData.ArmorItems[Constants.ArmorSlot.Face][playerData.Face]);
        }
        else
        {
            LoadBodyPartMesh(MeshHead, SmartFoxConnection.ServerData.ArmorItems[Constants.ArmorSlot.Head][playerData.Head]);
        }
        LoadBodyPartMesh(MeshBody, SmartFoxConnection.ServerData.ArmorItems[Constants.ArmorSlot.Body][playerData.Body]);
        LoadBodyPartMesh(MeshArms, SmartFoxConnection.ServerData.ArmorItems[Constants.ArmorSlot.Arms][playerData.Arms]);
        LoadBodyPartMesh(MeshLegs, SmartFoxConnection.ServerData.ArmorItems[Constants.ArmorSlot.Legs][playerData.Legs]);

        // Renderer.material returns this renderer's own material instance, so later thermal swaps
        // restore exactly what was just loaded.
        defMatHelmet = MeshHelmet.GetComponent<Renderer>().material;
        defMatHead = MeshHead.gameObject.GetComponent<Renderer>().material;
        defMatBody = MeshBody.gameObject.GetComponent<Renderer>().material;
        defMatArms = MeshArms.gameObject.GetComponent<Renderer>().material;
        defMatLegs = MeshLegs.gameObject.GetComponent<Renderer>().material;
        // A weapon whose PrefabName is X loads Prefabs/Guns/EnemyCharacters/X_Enemy from
        // Resources.
        CurrentGun = Instantiate(Resources.Load<GameObject>("Prefabs/Guns/EnemyCharacters/" + SmartFoxConnection.ServerData.Weapons[playerData.Weapon].PrefabName + "_Enemy"), GunContainer.transform);
        // Kept for shootTargetPlayerOrPowerup, which plays it through MasterAudio.
        weaponSound = SmartFoxConnection.ServerData.Weapons[playerData.Weapon].SoundFire;
    }

    /// <summary>
    /// Sets the delay only when the local user wears a helmet: camouflage divided by the helmet's
    /// Searching stat, times the server's detection time, so camouflage 4, Searching 2 and time 3
    /// give 6 seconds. With the BotDetection ability a bot is detected at once. Without a helmet
    /// the value stays as it was.
    /// </summary>
    public void InitThermalDetectionTimer()
    {
        if (SmartFoxConnection.LoggedInUser.HasActiveHelmet)
        {
            UserArmor headArmor = SmartFoxConnection.LoggedInUser.ActiveArmor[Constants.ArmorSlot.Head];
            int searchingHeadValue = headArmor.GetStatValue(Constants.ArmorUpgrade.Searching);
            // The float cast makes the division fractional rather than integer; a Searching value
            // of 0 makes the quotient infinite.
            secondsToDetection = (float)camouflage / searchingHeadValue * SmartFoxConnection.ServerData.ThermalVisionDetectionTime;
            if (isBot && SmartFoxConnection.LoggedInUser.HasAbility(Constants.AbilityType.BotDetection))
            {
                secondsToDetection = 0;
            }
        }
    }

    /// <summary>
    /// Turning on swaps to thermal materials only if the enemy is already detected, otherwise
    /// TrackThermalDetection swaps them when the countdown ends; turning off always restores the
    /// defaults.
    /// </summary>
    public void SwitchThermalVision(bool isOn)
    {
        isThermalVisionActive = isOn;
        if (IsDetected() || !isThermalVisionActive)
        {
            SwitchThermalVisionMaterials(isThermalVisionActive);
        }
    }

    /// <summary>
    /// Counts down only while isThermalVisionActive is set; on reaching zero it clamps to 0 and
    /// applies the thermal materials, and the positive-value guard keeps that from repeating.
    /// </summary>
    private void TrackThermalDetection()
    {
        if (isThermalVisionActive && secondsToDetection > 0)
        {
            secondsToDetection -= Time.deltaTime;
            if (IsDetected())
            {
                secondsToDetection = 0;
                SwitchThermalVisionMaterials(true);
            }
        }
    }

    /// <summary>
    /// Allied enemies are never detected, whatever the countdown.
    /// </summary>
    private bool IsDetected()
    {
        return !isAllied && secondsToDetection <= 0;
    }

    /// <summary>
    /// With the BotDetection ability bots get their own thermal material, distinct from humans;
    /// without it every enemy uses the human one.
    /// </summary>
    private void SwitchThermalVisionMaterials(bool isOn)
    {
        if (isOn)
        {
            Material mat = SmartFoxConnection.LoggedInUser.HasAbility(Constants.AbilityType.BotDetection) ? (isBot ? ThermalVisionBot : ThermalVisionHuman) : ThermalVisionHuman;
            MeshHelmet.material = mat;
            MeshHead.GetComponent<Renderer>().material = mat;
            MeshBody.GetComponent<Renderer>().material = mat;
            MeshArms.GetComponent<Renderer>().material = mat;
            MeshLegs.GetComponent<Renderer>().material = mat;
        }
        else
        {
            MeshHelmet.material = defMatHelmet;
            MeshHead.GetComponent<Renderer>().material = defMatHead;
            MeshBody.GetComponent<Renderer>().material = defMatBody;
            MeshArms.GetComponent<Renderer>().material = defMatArms;
            MeshLegs.GetComponent<Renderer>().material = defMatLegs;
        }
    }

    /// <summary>
    /// Tries MeshLodPath first as a Mesh asset, then as a prefab whose first child
    /// SkinnedMeshRenderer supplies the mesh, applying the enemy material in both cases. If neither
    /// loads, a warning is logged and the renderer keeps its previous mesh and material.
    /// </summary>
    private void LoadBodyPartMesh(SkinnedMeshRenderer target, ArmorItem armorData)
    {
        Mesh lodMesh = Resources.Load(armorData.MeshLodPath) as Mesh;
        if (lodMesh != null)
        {
            target.sharedMesh = lodMesh;
            target.gameObject.GetComponent<Renderer>().material = Resources.Load<Material>(armorData.MaterialEnemyPath);
        }
        else
        {
            GameObject normalMesh = Resources.Load<GameObject>(armorData.MeshLodPath);
            if (normalMesh != null)
            {
                target.sharedMesh = normalMesh.GetComponentInChildren<SkinnedMeshRenderer>().sharedMesh;
                target.gameObject.GetComponent<Renderer>().material = Resources.Load<Material>(armorData.MaterialEnemyPath);
            }
            else
            {
                Debug.LogWarning("Body part LOD Mesh NOT exist!");
            }
        }
    }

    /// <summary>
    /// Helmet overload: writes into the MeshFilter and, from a prefab, prefers a MeshFilter mesh,
    /// falling back to a SkinnedMeshRenderer mesh.
    /// </summary>
    private void LoadBodyPartMesh(MeshRenderer target, ArmorItem armorData)
    {
        Mesh lodMesh = Resources.Load(armorData.MeshLodPath) as Mesh;
        if (lodMesh != null)
        {
            target.gameObject.GetComponent<MeshFilter>().sharedMesh = lodMesh;
            target.gameObject.GetComponent<Renderer>().material = Resources.Load<Material>(armorData.MaterialEnemyPath);
        }
        else
        {
            GameObject normalMesh = Resources.Load<GameObject>(armorData.MeshLodPath);
            if (normalMesh != null)
            {
                Mesh normalMeshFilter = normalMesh.GetComponentInChildren<MeshFilter>() != null ? normalMesh.GetComponentInChildren<MeshFilter>().sharedMesh : normalMesh.GetComponentInChildren<SkinnedMeshRenderer>().sharedMesh;
                target.gameObject.GetComponent<MeshFilter>().sharedMesh = normalMeshFilter;
                target.material = Resources.Load<Material>(armorData.MaterialEnemyPath);
            }
            else
            {
                Debug.LogWarning("Body part LOD Mesh NOT exist!");
            }
        }
    }

    /// <summary>
    /// Re-read on each spawn so a reused instance picks up the current singletons.
    /// </summary>
    private void GetManagers()
    {
        timerManager = TimerManager.Instance;
        botManager = BotManager.Instance;
        onlineGameManager = OnlineGameManager.Instance;
    }

    private void InitGunStartPosition()
    {
        gunStartPosition = GunContainer.transform.localPosition;
        gunStartRotation = GunContainer.transform.localRotation;
        gunStartPositionInited = true;
    }

    /// <summary>
    /// -1 marks the pose-switch timer as not started; ProcessPoseSwitching loads it on the next
    /// call.
    /// </summary>
    private float poseSwitchCountdown = -1f;

    /// <summary>
    /// Full per-frame logic: thermal and tracker updates, the spotted effect and facing the target,
    /// then local wandering or shooting unless server-side logic runs. Debug or tutorial play takes
    /// MinimalGameLogicUpdate instead, and nothing runs after the round ends.
    /// </summary>
    private void Update()
    {
        if (!DebugSettings.Asset.StandardGameLogicActive || SmartFoxConnection.LoggedInUser.TutorialActive)
        {
            MinimalGameLogicUpdate();
            return;
        }
        if (TimerManager.Instance.isRoundOver())
        {
            return;
        }
        TrackThermalDetection();
        if (TrackerMarkObject.activeSelf)
        {
            if (spawnPointComponent.CustomTrackerPosition != null)
            {
                TrackerMarkObject.transform.position = spawnPointComponent.CustomTrackerPosition.transform.position;
            } else
            {
                TrackerMarkObject.transform.position = HeadCollider.transform.position;
            }
            // Spins the marker at 180 degrees per second around the vertical axis.
            TrackerMarkObject.transform.Rotate(0, 180 * Time.deltaTime, 0);
        }

        // Allied enemies freeze the timer; bots spawn the effect on the first counted frame
        // instead of waiting for zero.
        if (spottedTimer > 0)
        {
            if (isAllied)
            {
            } else
            {
                spottedTimer -= Time.deltaTime;
                if (spottedTimer <= 0 || isBot)
                {
                    // Setting -1 ends the countdown, and with wasSeen already true the effect
                    // spawns once per spawn cycle.
                    spottedTimer = -1;
                    Vector3 pos = spottedParticlePosition.transform.position;
                    curSpottedFxObject = Ez.Pooly.Pooly.Spawn("SpottedParticle", pos, Quaternion.identity).gameObject;
                }
            }
        }

        // Checked after the timer block, so the effect appears at the earliest one frame after
        // first visibility; Renderer.isVisible is true when any camera renders it, the editor's
        // scene view included.
        if (wasSeen == false && RendererToSpot.isVisible)
        {
            wasSeen = true;
            spottedTimer = UnityEngine.Random.Range(1f, 2f);
        }

        if (Target == null && !isAllied)
        {
            findTarget();
        }


        // The target's height is replaced by this enemy's so turning stays about the vertical
        // axis; the lerp factor Time.deltaTime * 5 covers about 8% of the remaining angle per
        // frame at 60 fps.
        if (Target != null)
        {
            targetPosition = Target.transform.position;
            targetPosition.y = transform.position.y;
            Vector3 targetDirr = (targetPosition - transform.position).normalized;

            // Skipped when standing exactly on the target's flattened position, where the
            // direction would be zero.
            if (targetDirr != Vector3.zero)
            {
                Quaternion targetRotation = Quaternion.LookRotation(targetDirr);
                transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, Time.deltaTime * 5);
            }
        }

        // With server-side logic running the rest is skipped, leaving the public Shoot methods as
        // this class's only way to fire in that mode.
        if (SmartFoxConnection.LoggedInUser.RunningServerSideLogic)
        {
            return;
        }
        //ai process

        if (Target == null)
        {
            if (timethink <= 0)
            {
                // A new decision: a random world point in the patrol square, a random duration,
                // and walk or idle with equal odds.
                targetPosition = new Vector3(UnityEngine.Random.Range(-PatolDistance, PatolDistance), 0, UnityEngine.Random.Range(-PatolDistance, PatolDistance));
                timethink = UnityEngine.Random.Range(AiDelayMin, AiDelayMax);
                state = UnityEngine.Random.Range(0, 2);

            }
            else
            {
                timethink -= 1 * Time.deltaTime;
            }


            switch (state)
            {
                case 0:
                    movePosition = targetPosition;
                    Vector3 targetDirr = (targetPosition - transform.position).normalized;
                    moveDirection = Vector3.Lerp(moveDirection, targetDirr, Time.deltaTime * Slip);
                    break; //walk
                case 1:
                    movePosition = transform.position;
                    moveDirection = Vector3.zero;
                    break; //idle
            }

            findTarget();
        }
        else
        {


            float distance = Vector3.Distance(Target.transform.position, transform.position);

            // The target is dropped when it has a DamageManager with no health left, or when it is
            // a bot that no longer exists; a target without a DamageManager is never dropped here.
            if ((Target.GetComponent<DamageManager>() != null && Target.GetComponent<DamageManager>().hp <= 0) ||
                (IsTargetingABot == true && CurrentTargetBot == null))
            {
                Target = null;
                IsTargetingABot = false;
                CurrentTargetBot = null;
            }
            else
            {
                targetPosition = Target.transform.position;

                if (UnityEngine.Random.Range(0, 99) < 100 * ShootRate)
                {
                    if (Time.time > shoottemp + ShootDelay)
                    {
                        animator.SetTrigger("Shoot");
                        // The spread is added to the target's position rather than rotating the
                        // direction, so the same spread misses by a wider angle at short range.
                        Vector3 targetVector = new Vector3(UnityEngine.Random.Range(-ShootSpread, ShootSpread),
                                                    UnityEngine.Random.Range(-ShootSpread, ShootSpread),
                                                    UnityEngine.Random.Range(-ShootSpread, ShootSpread)) / 100;
                        Vector3 forwardVector = Target.transform.position + targetVector - spawnPoint_EnemyBullet.transform.position;
                        Vector3 shootPosition = transform.position + Vector3.up;

                        if (spawnPoint_EnemyBullet)
                        {
                            shootPosition = spawnPoint_EnemyBullet.transform.position;
                        }
                        shootTarget(shootPosition, forwardVector.normalized);
                        // Zeroing movement makes the enemy stand still on the frame it fires.
                        movePosition = transform.position;
                        moveDirection = Vector3.zero;

                        shoottemp = Time.time + UnityEngine.Random.Range(-ShootDelay / 6, ShootDelay / 6);
                    }
                }

            }
        }

        // Fall speed grows by 90 * GravityMult units per second for each second off the ground and
        // is written into moveDirection.y.
        if (!isGrounded)
        {
            //fall
            fallvelocity -= (90 * GravityMult) * Time.deltaTime;
        }
        moveDirection.y = fallvelocity;
    }

    /// <summary>
    /// Reduced logic for debug or tutorial play: face the target, update thermal detection and the
    /// tracker mark, show the spotted effect and optionally cycle poses, with no round-over check,
    /// wandering or shooting. Here the spotted timer clamps at 0, the effect appears at the head
    /// collider, and bots get no early spawn.
    /// </summary>
    private void MinimalGameLogicUpdate()
    {
        if (Target == null)
        {
            findTarget();
        }
        else
        {
            targetPosition = Target.transform.position;
        }
        targetPosition.y = transform.position.y;
        Quaternion targetRotation = Quaternion.LookRotation((targetPosition - transform.position).normalized);
        transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, Time.deltaTime * 5);
        TrackThermalDetection();
        if (TrackerMarkObject.activeSelf)
        {
            if (spawnPointComponent.CustomTrackerPosition != null)
            {
                TrackerMarkObject.transform.position = spawnPointComponent.CustomTrackerPosition.transform.position;
            }
            else
            {
                TrackerMarkObject.transform.position = HeadCollider.transform.position;
            }
            TrackerMarkObject.transform.Rotate(0, 180 * Time.deltaTime, 0);
        }

        if (spottedTimer > 0 && isAllied == false)
        {
            spottedTimer = Mathf.Max(0f, spottedTimer - Time.deltaTime);
            if (spottedTimer <= 0)
            {
                spottedTimer = 0;
                Vector3 pos = HeadCollider.transform.position;
                GameObject go = Ez.Pooly.Pooly.Spawn("SpottedParticle", pos, Quaternion.identity).gameObject;
            }
        }
        if (DebugSettings.Asset.EnemyPositionsTest)
        {
            ProcessPoseSwitching();
        }
    }

    // Timer between pose switching
    private void ProcessPoseSwitching()
    {
        // The first call loads the countdown from the debug settings; on later expiry it picks a
        // different pose when the spawn point lists more than one, or just re-rolls the controller
        // for a single pose, then reloads the timer.
        if (poseSwitchCountdown <= -1)
        {
            poseSwitchCountdown = DebugSettings.Asset.EnemyPoseSwitchTimer;
        }
        else
        {
            poseSwitchCountdown -= Time.deltaTime;
            if (poseSwitchCountdown <= 0)
            {
                if (spawnPointComponent.PoseList.Count == 1)
                {
                    SetupAnimatorForCurrentPose();
                    poseSwitchCountdown = DebugSettings.Asset.EnemyPoseSwitchTimer;

                }
                else
                {
                    spawnPose = spawnPointComponent.GetRandomPoseOtherThan(spawnPose);
                    SetupAnimatorForCurrentPose();
                    poseSwitchCountdown = DebugSettings.Asset.EnemyPoseSwitchTimer;
                }
            }
        }
    }


    /// <summary>
    /// Sets Target to the online manager's PlayerTarget, which may be null; the update methods call
    /// this again each frame while Target stays null.
    /// </summary>
    private void findTarget()
    {
        GameObject GO = null;

        
        Target = OnlineGameManager.Instance.PlayerTarget;
        


        if (GO != null && !SmartFoxConnection.LoggedInUser.RunningServerSideLogic)
        {
            if (IsTargetingABot || GO.GetComponent<DamageManager>().hp > 0)
            {
                Target = GO;
                shoottemp = Time.time + UnityEngine.Random.Range(-ShootDelay / 6, ShootDelay / 6);
            }

            if (IsTargetingABot == true)
            {
                do
                {
                    CurrentTargetBot = botManager.GetRandomActiveBot();
                } while (CurrentTargetBot == this);
            }

        }
    }

    /// <summary>
    /// Instantiates the Projectile prefab outside the pool and destroys it after 3 seconds. When a
    /// bot is targeted, the bullet gets that bot or, by shootPowerupChance, a random Powerup in the
    /// scene; if that roll hits but no Powerup exists, no bullet target is set. Update passes a
    /// normalized direction, so the impulse magnitude equals ShootForce.
    /// </summary>
    private void shootTarget(Vector3 position, Vector3 direction)
    {
        if (Projectile)
        {
            GameObject spawnedProjectile = Instantiate(Projectile.gameObject, position, transform.rotation);
            spawnedProjectile.GetComponent<EnemyBullet>().shooter = this;

            if (CurrentTargetBot != null)
            {
                if (UnityEngine.Random.Range(0f, 1f) <= shootPowerupChance)
                {
                    Powerup[] existingPowerups = FindObjectsOfType<Powerup>();
                    if (existingPowerups.Length > 0)
                    {
                        spawnedProjectile.GetComponent<EnemyBullet>().Target = existingPowerups[UnityEngine.Random.Range(0, existingPowerups.Length)].gameObject;
                    }
                }
                else
                {
                    spawnedProjectile.GetComponent<EnemyBullet>().Target = CurrentTargetBot.gameObject;
                }
            }
            spawnedProjectile.transform.forward = direction;
            Rigidbody rb = spawnedProjectile.GetComponent<Rigidbody>();
            if (rb)
            {
                Debug.Log("shootTarget. Force velocity: " + (direction * ShootForce));
                rb.AddForce(direction * ShootForce, ForceMode.Impulse);
            }
            Destroy(spawnedProjectile, 3);
            

            if (Audio && SoundShoot)
            {
                Audio.PlayOneShot(SoundShoot);
            }
        }
    }

    /// <summary>
    /// Fires a pooled Enemy_Bullet at bulletFlightTarget offset 0.1 units left or right with equal
    /// odds and 0.025 units lower. The impulse is the unnormalized offset times 4, so a target 10
    /// units away gives 40. The sound is weaponSound set by InitModel.
    /// </summary>
    private void shootTargetPlayerOrPowerup(GameObject bulletFlightTarget, GameObject target)
    {
        Vector3 inaccuracyTarget = bulletFlightTarget.transform.position;
        int rando = UnityEngine.Random.Range(0, 2);
        if (rando == 0)
        {
            inaccuracyTarget.x += 0.1f;
        }
        else
        {
            inaccuracyTarget.x -= 0.1f;
        }
        inaccuracyTarget.y -= 0.025f;
        Vector3 forwardVector = inaccuracyTarget - spawnPoint_EnemyBullet.transform.position;
        Vector3 shootPosition = transform.position + Vector3.up;

        if (spawnPoint_EnemyBullet)
        {
            shootPosition = spawnPoint_EnemyBullet.transform.position;
        }
        if (Projectile)
        {
            GameObject bullet = Ez.Pooly.Pooly.Spawn("Enemy_Bullet", shootPosition, transform.rotation).gameObject;
            bullet.GetComponent<EnemyBullet>().shooter = this;
            bullet.GetComponent<EnemyBullet>().RaycastLength = 15;
            bullet.transform.forward = forwardVector;
            Rigidbody rb = bullet.GetComponent<Rigidbody>();
            if (rb)
            {
                rb.AddForce(forwardVector * 4f, ForceMode.Impulse);
            }
            MasterAudio.PlaySound(weaponSound);
        }
    }

    /// <summary>
    /// True when the CharacterController reports grounded, otherwise when a ray straight down from
    /// the collider's bounds center hits within DistanceToGround + 0.1 (0.2 by default), so that
    /// center must be that close to the ground. Without a Collider it returns false.
    /// </summary>
    public bool GroundChecking()
    {
        if (GetComponent<Collider>())
        {
            if (characterController.isGrounded)
            {
                return true;
            }
            RaycastHit hit;
            if (Physics.Raycast(GetComponent<Collider>().bounds.center, -Vector3.up, out hit, DistanceToGround + 0.1f))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Clears the flag on every active EnemyAdvanced first, leaving this one as the only active
    /// enemy marked.
    /// </summary>
    public void MarkAsAvengerTarget()
    {
        foreach (EnemyAdvanced bot in UnityEngine.Object.FindObjectsOfType<EnemyAdvanced>())
        {
            bot.isAvengerTarget = false;
        }
        isAvengerTarget = true;
    }

    public void SetIsTracked(bool isTracked)
    {
        TrackerMarkObject.SetActive(isTracked);
    }

    /// <summary>
    /// Fires at a random dummy target and does nothing when there are none; unlike the other Shoot
    /// methods it sets no Shoot trigger.
    /// </summary>
    public void ShootAndMiss()
    {
        if (OnlineGameManager.Instance.DummyTargets.Length > 0)
        {
            GameObject dummyTarget = OnlineGameManager.Instance.DummyTargets[UnityEngine.Random.Range(0, OnlineGameManager.Instance.DummyTargets.Length)];
            shootTargetPlayerOrPowerup(dummyTarget, null);
        }
    }

    /// <summary>
    /// The local player is shot through the first TargetTag object; in Battle and Party the bullet
    /// flies to a random dummy, which is then told to shoot at the real player; in team modes the
    /// enemy targets that player directly, but an allied enemy aims at a pooled dummy above the
    /// player. An unknown id logs an error and returns before the Shoot trigger.
    /// </summary>
    public void ShootAtOtherPlayer(int targetId)
    {
        if (targetId == SmartFoxConnection.LoggedInUser.CurrentGamePlayerId)
        {
            shootTargetPlayerOrPowerup(GameObject.FindGameObjectWithTag(TargetTag[0]), GameObject.FindGameObjectWithTag(TargetTag[0]));
        }
        else if (SmartFoxConnection.LoggedInUser.CurrentGameType == Constants.GameType.Battle ||
                  SmartFoxConnection.LoggedInUser.CurrentGameType == Constants.GameType.Party)
        {
            if (OnlineGameManager.Instance.DummyTargets.Length > 0)
            {
                if (!onlineGameManager.OtherPlayers.ContainsKey(targetId))
                {
                    Debug.LogError("WARNING: Attempted to shoot at other player, but id is invalid: " + targetId);
                    return;
                }
                GameObject dummyTarget = OnlineGameManager.Instance.DummyTargets[UnityEngine.Random.Range(0, OnlineGameManager.Instance.DummyTargets.Length)];
                shootTargetPlayerOrPowerup(dummyTarget, onlineGameManager.OtherPlayers[targetId].gameObject);
                dummyTarget.GetComponent<DummyBotTarget>().ShootAtTarget(this, onlineGameManager.OtherPlayers[targetId].gameObject);
            }
        }
        else if (SmartFoxConnection.LoggedInUser.CurrentGameType == Constants.GameType.TeamBattle ||
             SmartFoxConnection.LoggedInUser.CurrentGameType == Constants.GameType.TeamParty)
        {
            // Stop shooting a dummy target when an enemy switches it to a valid target
            if (Target != null && Target.gameObject.name.Contains("targetting dummy"))
            {
                Ez.Pooly.Pooly.Despawn(Target.transform);
            }

            if (!onlineGameManager.OtherPlayers.ContainsKey(targetId))
            {
                Debug.LogError("WARNING: Attempted to shoot at other player, but id is invalid: " + targetId);
                return;
            }
            Target = onlineGameManager.OtherPlayers[targetId].gameObject;

            if (isAllied)
            {
                Target = onlineGameManager.OtherPlayers[targetId].gameObject;

                Vector3 shootPos = Target.transform.position;
                GameObject bot = Ez.Pooly.Pooly.Spawn("targetting dummy", shootPos, Quaternion.identity).gameObject;
                // Translate works in local space by default, and with the identity rotation that
                // is 2.5 units straight up.
                bot.transform.Translate(Vector3.up * 2.5f);

                Target = bot;
            }
            shootTargetPlayerOrPowerup(Target, Target);
        }
        animator.SetTrigger("Shoot");
    }

    /// <summary>
    /// In Battle, or for a non-allied enemy, the shot goes via a random dummy that then shoots at
    /// the powerup, and with no dummies only the trigger plays; otherwise the allied enemy despawns
    /// its previous dummy, spawns one at the powerup's position and fires at it.
    /// </summary>
    public void ShootAtPowerup(int spawnId)
    {
        if (SmartFoxConnection.LoggedInUser.CurrentGameType == Constants.GameType.Battle ||
            !isAllied)
        {
            if (OnlineGameManager.Instance.DummyTargets.Length > 0)
            {
                GameObject dummyTarget = OnlineGameManager.Instance.DummyTargets[UnityEngine.Random.Range(0, OnlineGameManager.Instance.DummyTargets.Length)];
                shootTargetPlayerOrPowerup(dummyTarget, onlineGameManager.PowerupsOnMap[spawnId].gameObject);
                dummyTarget.GetComponent<DummyBotTarget>().ShootAtTarget(this, onlineGameManager.PowerupsOnMap[spawnId].gameObject);
            }
        }
        else
        {
            // Stop shooting a dummy target when an enemy switches it to a valid target
            if (Target != null && Target.gameObject.name.Contains("targetting dummy"))
            {
                Ez.Pooly.Pooly.Despawn(Target.transform);
            }

            Target = onlineGameManager.PowerupsOnMap[spawnId].gameObject;

            Vector3 shootPos = Target.transform.position;
            GameObject bot = Ez.Pooly.Pooly.Spawn("targetting dummy", shootPos, Quaternion.identity).gameObject;
            Target = bot;

            shootTargetPlayerOrPowerup(Target, Target);
        }
        animator.SetTrigger("Shoot");
    }

    #region BotShooting
    /// <summary>
    /// Sets health to the given absolute value rather than subtracting, records the body part for
    /// Die and lastHitHeadshot, and plays the matching hurt trigger.
    /// </summary>
    public void TakeDamage(int newHealthAmount, int bodyPart)
    {
        damageManager.deadsuffix = bodyPart;
        damageManager.hp = newHealthAmount;
        HurtAnimation(bodyPart);
    }

    public void HurtAnimation(int bodyPartId)
    {
        animator.SetTrigger(DamagePoses[bodyPartId]);
    }

    /// <summary>
    /// Passes the body part recorded by the last TakeDamage, so a head hit followed by Die gives
    /// suffix 1.
    /// </summary>
    public void Die()
    {
        damageManager.Dead(damageManager.deadsuffix);
    }
    #endregion
}
