using Ez.Pooly;
using UnityEngine;

/// <summary>
/// The player's bullet: a projectile that flies Speed units a second along its forward axis. Each
/// frame it looks DetectLength ahead; a hit zone seen ahead starts the bullet camera
/// (AS_ActionPreset on the bullet: FirstDetected, then TargetDetected just before impact), and the
/// collider within this frame's step is hit. A hit zone gets OnHit; in a server game a hit on an
/// enemy is reported with playerHitEnemy and the server decides the damage. A powerup is collected,
/// any other surface gets an impact mark. Colliders of characters that are no hit zone (character
/// controllers, aim helpers, the own body) are passed through.
/// </summary>
public class AS_Bullet : MonoBehaviour
{
    public float Speed = 300f;
    public float HitForce = 10f;
    public float DetectLength = 100f;
    public float LifeTime = 5f;

    [HideInInspector] public int Damage;
    [HideInInspector] public bool OneShot;
    /// <summary>
    /// Whether the rifle was zoomed when this bullet left it.
    /// </summary>
    [HideInInspector] public bool Zooming;
    /// <summary>
    /// Where the bullet was fired from; hit zones measure the shot distance from it.
    /// </summary>
    [HideInInspector] public Vector3 pointShoot;

    private AS_ActionPreset actionPreset;
    private bool firstDetected;
    private bool targetDetected;

    void Start()
    {
        if (pointShoot == Vector3.zero)
        {
            pointShoot = transform.position;
        }

        actionPreset = GetComponent<AS_ActionPreset>();
        if (actionPreset)
        {
            actionPreset.Shoot(gameObject);
        }

        Destroy(gameObject, LifeTime);
    }

    void Update()
    {
        float step = Speed * Time.deltaTime;
        Vector3 direction = transform.forward;

        RaycastHit hit;
        if (FindHit(transform.position, direction, Mathf.Max(step, DetectLength), out hit))
        {
            float distance = Vector3.Distance(transform.position, hit.point);
            AS_BulletHiter hiter = hit.collider.GetComponent<AS_BulletHiter>();

            if (distance <= step)
            {
                Impact(hit, hiter);
                return;
            }

            if (hiter && actionPreset)
            {
                if (!firstDetected)
                {
                    firstDetected = true;
                    actionPreset.FirstDetected(this, hiter, hit.point);
                }
                if (!targetDetected && distance <= step * 2f)
                {
                    targetDetected = true;
                    actionPreset.TargetDetected(this, hiter, hit.point);
                }
            }
        }

        transform.position = transform.position + direction * step;
    }

    /// <summary>
    /// The first collider along the ray that stops a bullet.
    /// </summary>
    private bool FindHit(Vector3 origin, Vector3 direction, float length, out RaycastHit hit)
    {
        for (int i = 0; i < 8; i++)
        {
            if (!Physics.Raycast(origin, direction, out hit, length))
            {
                return false;
            }

            Collider hitCollider = hit.collider;
            bool passThrough = hitCollider.GetComponent<AS_BulletHiter>() == null
                && hitCollider.GetComponentInParent<Powerup>() == null
                && hitCollider.GetComponentInParent<DamageManager>() != null;
            if (!passThrough)
            {
                return true;
            }

            length -= Vector3.Distance(origin, hit.point);
            origin = hit.point + direction * 0.01f;
        }

        hit = new RaycastHit();
        return false;
    }

    private void Impact(RaycastHit hit, AS_BulletHiter hiter)
    {
        transform.position = hit.point;

        if (hiter)
        {
            hiter.OnHit(hit, this);
            ReportEnemyHit(hiter);

            if (actionPreset)
            {
                actionPreset.TargetHited(this, hiter, hit.point);
            }
        }
        else
        {
            Powerup powerup = hit.collider.GetComponentInParent<Powerup>();
            if (powerup)
            {
                CollectPowerup(powerup);
            }
            else
            {
                Transform mark = Pooly.Spawn("BulletHitGround", hit.point, Quaternion.identity);
                if (mark)
                {
                    mark.forward = hit.normal;
                }
            }
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// In server games the server applies the damage: it is told which enemy and body part were
    /// hit, with the one-shot booster and the zoom.
    /// </summary>
    private void ReportEnemyHit(AS_BulletHiter hiter)
    {
        if (!IsServerGame())
        {
            return;
        }

        EnemyAdvanced enemy = hiter.GetComponentInParent<EnemyAdvanced>();
        if (enemy && enemy.enabled && !enemy.isAllied)
        {
            GameplayServerConnector.Instance.PlayerHitEnemy(enemy.playerIndex, hiter.Suffix, OneShot, Zooming);
        }
    }

    /// <summary>
    /// A shot powerup is the server's to hand out in server games; in local games it applies at
    /// once to the local player.
    /// </summary>
    private void CollectPowerup(Powerup powerup)
    {
        if (IsServerGame())
        {
            GameplayServerConnector.Instance.PowerupHit(powerup.spawnId);
        }
        else if (DebugSettings.Asset.StandardGameLogicActive && !SmartFoxConnection.LoggedInUser.TutorialActive)
        {
            powerup.OnShot(ScoreManager.Instance.GetLocalPlayerData());
        }
    }

    private bool IsServerGame()
    {
        return DebugSettings.Asset.StandardGameLogicActive
            && !SmartFoxConnection.LoggedInUser.TutorialActive
            && SmartFoxConnection.LoggedInUser.RunningServerSideLogic;
    }
}
