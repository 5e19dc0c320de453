/*
 * A pooled bullet that casts a short ray ahead along its flight each frame and acts on the first
 * thing the ray hits. A hit notifies any Hit_Body. Outside server-side logic it also triggers
 * powerups for the shooter, applies damage along with the distance travelled and the Hit_Body
 * suffix, and credits the shooter with a kill. The bullet then returns itself to the Pooly pool
 * and, unless it struck a bot or a powerup, spawns an impact effect facing along the surface
 * normal.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using Ez.Pooly;

public class EnemyBulletDummy : MonoBehaviour
{
    public int DamageAmount = 50;
    public float Raysize = 3f;

    private Rigidbody rigidBody;
    private Vector3 positionTmp;

    public GameObject GroundHitFX;
    public GameObject BodyHitFX;
    public EnemyAdvanced shooter;
    ScoreManager scoreManager;

    [SerializeField]
    private AmbientSound ambientSound;

    private TrailRenderer trail;
    /// <summary>
    /// Resets per-use state, clearing the old trail so it doesn't streak from the previous
    /// position.
    /// </summary>
    public void OnSpawned()
    {
        if (trail)
            trail.Clear();
        rigidBody = GetComponent<Rigidbody>();
        ambientSound.enabled = true;
        // The pool has placed the bullet where it is fired; hits measure their distance from here.
        positionTmp = transform.position;
    }
    /// <summary>
    /// Stops the body so a reused bullet starts with no leftover velocity.
    /// </summary>
    public void OnDespawned()
    {
        if (rigidBody != null)
        {
            rigidBody.velocity = Vector3.zero;
        }
    }
    void Start()
    {
        rigidBody = GetComponent<Rigidbody>();
        trail = GetComponent<TrailRenderer>();
    }
    void Awake()
    {
        scoreManager = ScoreManager.Instance;
    }
    void Update()
    {
        shootRay();
    }
    void shootRay()
    {
        Vector3 direction = transform.forward;
        // With a rigidbody the ray follows the actual velocity direction, so it looks where the
        // bullet is really moving.
        if (rigidBody)
            direction = rigidBody.velocity.normalized;
        RaycastHit hit;

        // RAYCAST //
        if (Physics.Raycast(transform.position, direction, out hit, Raysize))
        {

            if (hit.collider)
            {
                Hit_Body hitBody = hit.transform.GetComponentInChildren<Hit_Body>();
                if (hitBody != null)
                {
                    hitBody.OnHitGenericObject(hit, this.gameObject);
                }

                Powerup powerUP = hit.collider.GetComponent<Powerup>();

                if (!SmartFoxConnection.LoggedInUser.RunningServerSideLogic)
                {
                    if (shooter != null && powerUP != null)
                    {
                        powerUP.OnShot(scoreManager.GetPlayerData(shooter.playerIndex));
                    }

                    // DAMAGE //
                    DamageManager damageManager = hit.collider.GetComponentInParent<DamageManager>();
                    if (damageManager)
                    {

                        // Credit goes only to the hit that takes hp from above zero to zero or
                        // below; for example, at hp 30 a 50-damage hit credits the shooter, but a
                        // later hit at hp -20 doesn't.
                        bool wasDead = damageManager.hp <= 0;
                        damageManager.ApplyDamage(DamageAmount, rigidBody.velocity, null, Vector3.Distance(positionTmp, hit.point), hitBody != null ? hitBody.Suffix : 0);

                        if (damageManager.hp <= 0 && !wasDead && shooter != null)
                        {
                            damageManager.lastToShootThis = scoreManager.GetPlayerData(shooter.playerIndex);
                        }

                    }
                }

                // Despawns on any hit, whether or not damage was applied.
                Pooly.Despawn(transform);
                // HIT UNITY //
                if (!hit.collider.CompareTag("BotPlayer") && powerUP == null)
                {
                    GameObject newHitGround = Pooly.Spawn("BulletHitGround", hit.point, Quaternion.identity).gameObject;
                    newHitGround.transform.forward = hit.normal;
                }
            }
        }
    }
}
