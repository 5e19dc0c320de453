/*
 * A collectible item that grants an effect when a player shoots it. OnShot applies the effect
 * chosen by type, reports the pickup to the powerup manager and destroys the object. The manager
 * references are hidden from the Inspector and must be assigned before a pickup happens.
 * PerformClientSideUpdate replays only the ability effects, and DespawnAnimate shrinks the item
 * before handing control back through a callback.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class Powerup : MonoBehaviour
{
    public string DestroyedParticlePrefab;
    public int spawnId;
    public GameObject spawnPosition;
    public PowerupType type;

    [HideInInspector]
    public AbilitiesManager abilitiesManager;
    [HideInInspector]
    public MessageManager messageManager;
    [HideInInspector]
    public PowerupManager powerupManager;
    [HideInInspector]
    public ScoreManager scoreManager;
    [HideInInspector]
    public ResourceManager resourceManager;

    public void OnSpawned()
    {
        //resetting back to original scale (spawning animation may get broken if player takes powerup)
        transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Posts a pickup message for every listed type, then applies the effect. Apart from health and
    /// adrenaline, the effects run only when playerIndex is 0.
    /// </summary>
    public void ApplyPowerup(PlayerData receivingPlayer)
    {
        switch (type)
        {
            default:
                break;
            case PowerupType.POWERUP_HEALTH:
                // When the player has no damage manager, health is skipped entirely, message
                // included; otherwise 20 percent of hit points is restored.
                if (receivingPlayer.damageManager)
                {
                    messageManager.AddMessage(receivingPlayer.name + " подобрал аптечку");
                    receivingPlayer.damageManager.RestoreHpPercent(20);
                }
                break;
            case PowerupType.POWERUP_ADRENALINE:
            {
                messageManager.AddMessage(receivingPlayer.name + " подобрал адреналин");
                abilitiesManager.UseAdrenalineForPlayer(receivingPlayer);
                break;
            }
            case PowerupType.POWERUP_ONESHOT:
            {
                messageManager.AddMessage(receivingPlayer.name + " подобрал разрывную пулю");
                if (receivingPlayer.playerIndex == 0)
                    abilitiesManager.GiveOneShotKillToPlayer(receivingPlayer);
                break;
            }
            case PowerupType.POWERUP_TRACKER:
            {
                messageManager.AddMessage(receivingPlayer.name + " подобрал наводчик");
                if (receivingPlayer.playerIndex == 0)
                    abilitiesManager.EnableTracker();
                break;
            }
            case PowerupType.POWERUP_ENERGY:
            {
                messageManager.AddMessage(receivingPlayer.name + " подобрал энергию");
                if (receivingPlayer.playerIndex == 0)
                {
                    // Counters stored in PlayerPrefs default to 0 when missing and are saved
                    // immediately, so a pickup survives a quit right after it.
                    int number = PlayerPrefs.GetInt("Energy", 0);
                    number = number + 1;
                    PlayerPrefs.SetInt("Energy", number);
                    PlayerPrefs.Save();
                }
                break;
            }
            case PowerupType.POWERUP_MONEY:
            {
                messageManager.AddMessage(receivingPlayer.name + " подобрал деньги");
                if (receivingPlayer.playerIndex == 0)
                {
                    int value = PlayerPrefs.GetInt("Money", 0);
                    // For example, a stored balance of 1000 becomes 1500.
                    value = value + 500;
                    PlayerPrefs.SetInt("Money", value);
                    PlayerPrefs.Save();
                }
                break;
            }
            case PowerupType.POWERUP_DIAMOND:
            {
                messageManager.AddMessage(receivingPlayer.name + " подобрал алмаз");
                if (receivingPlayer.playerIndex == 0)
                {
                    SmartFoxConnection.LoggedInUser.Diamonds++;
                }
                break;
            }
        }
    }

    /// <summary>
    /// Applies only the adrenaline, one-shot, tracker and diamond effects, with no pickup message
    /// and no playerIndex check; health, energy and money are left out.
    /// </summary>
    public void PerformClientSideUpdate(PlayerData shootingPlayer)
    {
        switch (type)
        {
            default:
                break;
            case PowerupType.POWERUP_ADRENALINE:
                abilitiesManager.UseAdrenalineForPlayer(shootingPlayer);
                break;
            case PowerupType.POWERUP_ONESHOT:
                abilitiesManager.GiveOneShotKillToPlayer(shootingPlayer);
                break;
            case PowerupType.POWERUP_TRACKER:
                abilitiesManager.EnableTracker();
                break;
            case PowerupType.POWERUP_DIAMOND:
            {
                SmartFoxConnection.LoggedInUser.Diamonds++;
                break;
            }
        }
    }

    /// <summary>
    /// The effect is applied and the manager notified first; Destroy only removes the object at the
    /// end of the frame.
    /// </summary>
    public void OnShot(PlayerData shootingPlayer)
    {
        ApplyPowerup(shootingPlayer);

        powerupManager.OnPowerupTaken(shootingPlayer, this);

        Destroy(gameObject);
    }

    public void DespawnAnimate(Action callback)
    {
        // Tweens the scale to zero over half a second and invokes the callback once the tween
        // completes; OnSpawned undoes the shrink.
        transform.DOScale(0, 0.5f).OnComplete(() => { callback.Invoke(); });
    }
}
