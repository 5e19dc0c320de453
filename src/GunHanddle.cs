using UnityEngine;

/// <summary>
/// The player's hands: sets the equipped rifle up, fires and zooms it, and reports what the
/// crosshair rests on to the HUD (enemy panel, training dummy panel, tutorial enemy detection).
/// </summary>
public class GunHanddle : MonoBehaviour
{
    public GunMecanim CurrentGun;

    /// <summary>
    /// How far the crosshair looks for an enemy.
    /// </summary>
    public float AimDetectDistance = 1000f;

    private PlayerHUD playerHUD;
    private bool targetDisplayed;

    void Awake()
    {
        playerHUD = PlayerHUD.Instance;

        if (CurrentGun == null)
        {
            CurrentGun = GetComponentInChildren<GunMecanim>(true);
        }
    }

    void Start()
    {
        CurrentGun.InitializeStats(SmartFoxConnection.LoggedInUser.ActiveWeapon);
        playerHUD.InitScopeDisplay();
        CurrentGun.SetupArmsModel();
    }

    void Update()
    {
        // The scope display follows the rifle, also when death or the round's end took the zoom away.
        playerHUD.SwitchZoomingDisplay(CurrentGun.Zooming);

        if (playerHUD.playerAlive && !playerHUD.roundOver)
        {
            UpdateAimedTarget();
        }
    }

    public void Shoot()
    {
        CurrentGun.Shoot();
    }

    /// <summary>
    /// Toggles the scope; not while the rifle is reloading.
    /// </summary>
    public void Zoom()
    {
        if (CurrentGun.gunState == 3 || CurrentGun.gunState == 4)
        {
            return;
        }

        CurrentGun.Zooming = !CurrentGun.Zooming;
        playerHUD.SwitchZoomingDisplay(CurrentGun.Zooming);
    }

    /// <summary>
    /// Follows the crosshair ray through the colliders of characters that are not targets (own
    /// body, dead or allied models) and stops at the first enemy, dummy or wall.
    /// </summary>
    private void UpdateAimedTarget()
    {
        Transform view = CurrentGun.NormalCamera ? CurrentGun.NormalCamera.transform : transform;
        Vector3 origin = view.position;
        Vector3 direction = view.forward;
        float distanceLeft = AimDetectDistance;

        for (int i = 0; i < 8; i++)
        {
            RaycastHit hit;
            if (!Physics.Raycast(origin, direction, out hit, distanceLeft))
            {
                break;
            }

            EnemyAdvanced enemy = hit.collider.GetComponentInParent<EnemyAdvanced>();
            if (enemy != null)
            {
                if (enemy.enabled && !enemy.isAllied && !enemy.GetComponent<DamageManager>().IsDead())
                {
                    targetDisplayed = true;
                    playerHUD.UpdateEnemyDataDisplay(enemy);

                    if (SmartFoxConnection.LoggedInUser.TutorialActive && TutorialController.Instance.currentStage == TutorialStage.DetectEnemy)
                    {
                        TutorialController.Instance.MoveToNextStage();
                    }
                    return;
                }
            }
            else
            {
                DummyTarget dummy = hit.collider.GetComponentInParent<DummyTarget>();
                if (dummy != null)
                {
                    targetDisplayed = true;
                    playerHUD.UpdateDummyTargetDisplay(dummy);
                    return;
                }

                if (hit.collider.GetComponentInParent<DamageManager>() == null)
                {
                    break;
                }
            }

            distanceLeft -= Vector3.Distance(origin, hit.point);
            origin = hit.point + direction * 0.01f;
        }

        if (targetDisplayed)
        {
            targetDisplayed = false;
            playerHUD.ClearEnemyDataDisplay();
        }
    }
}
