using System.Collections;
using Ez.Pooly;
using UnityEngine;

/// <summary>
/// Health of one character: the local player, an enemy model ("BotNewModel") or a training dummy.
/// In server-run games the server sets hp and decides deaths (EnemyAdvanced.TakeDamage / Die); in
/// local bot games, training and the tutorial the hit zones apply damage here and Dead runs locally.
/// </summary>
public class DamageManager : MonoBehaviour
{
    [SerializeField] private int health = 100;
    [SerializeField] private int maximumHp = 100;

    /// <summary>
    /// Health at or below this share of the maximum makes auto adrenaline fire (AbilitiesManager).
    /// </summary>
    public float AdrenalineHealthThreshold = 0.3f;

    /// <summary>
    /// Seconds a killed enemy lies as a ragdoll before it is despawned (destroyed in bot games).
    /// </summary>
    public float BodyRemoveDelay = 5f;

    /// <summary>
    /// Body part of the last hit (0 body, 1 head, 2-5 limbs), set by TakeDamage or ApplyDamage.
    /// </summary>
    [HideInInspector] public int deadsuffix;

    /// <summary>
    /// The player who last hurt this character in a local bot game; null means the local player.
    /// </summary>
    [HideInInspector] public PlayerData lastToShootThis;

    // The maximum that ResetMaximumHp returns to; DoubleMaximumHp doubles it for adrenaline.
    private int baseMaximumHp;
    private bool isDeadHandled;

    private Vector3 hitForce;
    private GameObject hitObject;

    public int hp
    {
        get { return health; }
        set
        {
            health = value;
            // A character brought back above 0 (respawn, new model data) can die again.
            if (health > 0)
            {
                isDeadHandled = false;
            }
        }
    }

    public bool IsAtFullHealth
    {
        get { return health >= maximumHp; }
    }

    public bool ShouldUseAdrenaline
    {
        get { return !IsDead() && GetScaledHealth() <= AdrenalineHealthThreshold; }
    }

    void Awake()
    {
        if (baseMaximumHp <= 0)
        {
            baseMaximumHp = maximumHp;
        }
    }

    /// <summary>
    /// Pooled enemies come back alive; OnlineGameManager sets their real health right after.
    /// </summary>
    public void OnSpawned()
    {
        maximumHp = baseMaximumHp;
        hp = maximumHp;
        deadsuffix = 0;
        lastToShootThis = null;
        hitObject = null;
        hitForce = Vector3.zero;
    }

    /// <summary>
    /// Maximum from the server; the current hp is set by the caller.
    /// </summary>
    public void InitMaximumHp(int maxHp)
    {
        baseMaximumHp = maxHp;
        maximumHp = maxHp;
    }

    /// <summary>
    /// New maximum with full health (training dummies).
    /// </summary>
    public void SetMaximumHp(int maxHp)
    {
        InitMaximumHp(maxHp);
        hp = maxHp;
    }

    public int GetMaximumHp()
    {
        return maximumHp;
    }

    public void ResetMaximumHp()
    {
        maximumHp = baseMaximumHp;
        if (health > maximumHp)
        {
            health = maximumHp;
        }
    }

    public void DoubleMaximumHp()
    {
        maximumHp = baseMaximumHp * 2;
    }

    public void RestoreHpFully()
    {
        hp = maximumHp;
    }

    public void RestoreHpPercent(int percent)
    {
        hp = Mathf.Min(maximumHp, health + maximumHp * percent / 100);
    }

    /// <summary>
    /// Health as 0..1 of the current maximum.
    /// </summary>
    public float GetScaledHealth()
    {
        if (maximumHp <= 0)
        {
            return 0f;
        }
        return Mathf.Clamp01((float)health / maximumHp);
    }

    public bool IsDead()
    {
        return health <= 0;
    }

    /// <summary>
    /// Local damage (hit zones, enemy bullets in local games). Reaching 0 kills at once.
    /// </summary>
    public void ApplyDamage(int damage, Vector3 force, GameObject hitPart, float distance, int suffix)
    {
        if (isDeadHandled)
        {
            return;
        }

        hp = health - damage;
        deadsuffix = suffix;
        RememberHitPosition(force, hitPart);

        if (health <= 0)
        {
            health = 0;
            Dead(suffix);
        }
    }

    /// <summary>
    /// Keeps the last hit's force and body part so the ragdoll falls away from the shot.
    /// </summary>
    public void RememberHitPosition(Vector3 force, GameObject hitPart)
    {
        hitForce = force;
        hitObject = hitPart;
    }

    /// <summary>
    /// Death of this character. Enemies turn into a ragdoll, stop and are removed after
    /// BodyRemoveDelay; training dummies tell their spawner and go. In local bot games the kill is
    /// scored and the bot manager queues a respawn.
    /// </summary>
    public void Dead(int suffix)
    {
        if (isDeadHandled)
        {
            return;
        }
        isDeadHandled = true;
        deadsuffix = suffix;
        health = 0;

        EnemyAdvanced enemy = GetComponent<EnemyAdvanced>();
        DummyTarget dummy = GetComponent<DummyTarget>();
        bool localBotGame = IsLocalBotGame();

        if (localBotGame && dummy == null)
        {
            // The local player has index 0; a kill with no recorded shooter is the local player's.
            int killedIndex = enemy != null ? enemy.playerIndex : 0;
            int killerIndex = lastToShootThis != null ? lastToShootThis.playerIndex : 0;
            if (killerIndex != killedIndex)
            {
                ScoreManager.Instance.OnKill(killerIndex, killedIndex, suffix == 1, enemy != null && enemy.isAvengerTarget);
            }
        }

        if (enemy != null)
        {
            enemy.OnDeath();

            if (hitObject != null)
            {
                Rigidbody hitBody = hitObject.GetComponent<Rigidbody>();
                if (hitBody != null)
                {
                    hitBody.AddForce(hitForce, ForceMode.Impulse);
                }
            }

            Animator animator = GetComponent<Animator>();
            if (animator != null)
            {
                animator.enabled = false;
            }
            // OnlineGameManager treats a disabled model as gone; ActivateComponents turns this
            // component on again.
            enemy.enabled = false;
            enabled = false;

            if (localBotGame)
            {
                BotManager.Instance.OnBotDeath(gameObject);
                Destroy(gameObject, BodyRemoveDelay);
            }
            else
            {
                StartCoroutine(DespawnBody());
            }
        }

        if (dummy != null)
        {
            dummy.OnDeath();
            Destroy(gameObject);
        }

        hitObject = null;
    }

    private IEnumerator DespawnBody()
    {
        yield return new WaitForSeconds(BodyRemoveDelay);
        Pooly.Despawn(transform);
    }

    /// <summary>
    /// Bots are spawned locally (BotManager) only in a standard game outside the tutorial without
    /// server-side logic.
    /// </summary>
    private bool IsLocalBotGame()
    {
        return DebugSettings.Asset.StandardGameLogicActive
            && !SmartFoxConnection.LoggedInUser.TutorialActive
            && !SmartFoxConnection.LoggedInUser.RunningServerSideLogic
            && BotManager.Instance != null;
    }
}
