using Ez.Pooly;
using UnityEngine;

/// <summary>
/// An enemy's bullet: pooled "Enemy_Bullet" for shots the server reports, or the enemy's own
/// Projectile in local bot games. Its rigidbody carries it; each frame it casts RaycastLength ahead
/// along its flight (steering to Target when it has one) and reacts to the first collider met. Only
/// local games apply its damage; in server games the server has already done so (takeDamage).
/// </summary>
public class EnemyBullet : MonoBehaviour
{
    public int DamageAmount = 10;
    public float RaycastLength = 3f;

    [HideInInspector] public EnemyAdvanced shooter;
    /// <summary>
    /// When set, the bullet flies at this object.
    /// </summary>
    [HideInInspector] public GameObject Target;

    private Rigidbody rigidBody;
    private TrailRenderer trail;
    private bool pooled;

    void Awake()
    {
        rigidBody = GetComponent<Rigidbody>();
        trail = GetComponent<TrailRenderer>();
    }

    public void OnSpawned()
    {
        pooled = true;
        if (trail)
            trail.Clear();
    }

    public void OnDespawned()
    {
        if (rigidBody != null)
        {
            rigidBody.velocity = Vector3.zero;
        }
        shooter = null;
        Target = null;
    }

    void Update()
    {
        Vector3 direction = transform.forward;
        if (rigidBody && rigidBody.velocity != Vector3.zero)
            direction = rigidBody.velocity.normalized;

        if (Target)
        {
            direction = (Target.transform.position - transform.position).normalized;
            if (rigidBody)
                rigidBody.velocity = direction * rigidBody.velocity.magnitude;
        }

        RaycastHit hit;
        if (Physics.Raycast(transform.position, direction, out hit, RaycastLength))
        {
            OnBulletHit(hit);
        }
    }

    private void OnBulletHit(RaycastHit hit)
    {
        AS_BulletHiter hiter = hit.collider.GetComponent<AS_BulletHiter>();
        if (hiter != null)
        {
            hiter.OnHitGenericObject(hit, gameObject);
        }

        Powerup powerup = hit.collider.GetComponent<Powerup>();

        if (DebugSettings.Asset.StandardGameLogicActive && !SmartFoxConnection.LoggedInUser.TutorialActive && !SmartFoxConnection.LoggedInUser.RunningServerSideLogic)
        {
            if (shooter != null && powerup != null)
            {
                powerup.OnShot(ScoreManager.Instance.GetPlayerData(shooter.playerIndex));
            }

            DamageManager damageManager = hit.collider.GetComponentInParent<DamageManager>();
            if (damageManager && !damageManager.IsDead())
            {
                if (shooter != null)
                {
                    damageManager.lastToShootThis = ScoreManager.Instance.GetPlayerData(shooter.playerIndex);
                }

                float distance = shooter != null ? Vector3.Distance(shooter.transform.position, hit.point) : 0f;
                Vector3 force = rigidBody ? rigidBody.velocity : transform.forward;
                damageManager.ApplyDamage(DamageAmount, force, hit.collider.gameObject, distance, hiter != null ? hiter.Suffix : 0);

                // The local player sees where the shot came from; auto adrenaline may kick in.
                if (damageManager.CompareTag("Player"))
                {
                    if (shooter != null)
                    {
                        PlayerHUD.Instance.DisplayDamageIndicator(shooter.transform.position);
                    }
                    AbilitiesManager.Instance.OnDamageTaken();
                }
            }
        }

        if (!hit.collider.CompareTag("BotPlayer") && powerup == null)
        {
            Transform mark = Pooly.Spawn("BulletHitGround", hit.point, Quaternion.identity);
            if (mark)
            {
                mark.forward = hit.normal;
            }
        }

        if (pooled)
        {
            Pooly.Despawn(transform);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
