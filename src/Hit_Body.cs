/*
 * Handles a bullet striking an enemy body part, resolving the DamageManager and enemy from parent
 * objects on Start when they are unassigned. Outside the tutorial, the client computes damage from
 * a server-supplied multiplier chosen by hit type and applies it. While the server runs the logic,
 * it only records the hit force and part. The enemy reaction follows: tutorial stages may kill the
 * enemy and advance the tutorial, and normal client-side play shows a hurt animation. Every path
 * calls base.OnHit exactly once.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;

public class Hit_Body : AS_BulletHiter
{
    public DamageManager damageManage;
    public float DamageMult = 1;
    public EnemyAdvanced enemy;

    public void OnSpawned()
    {
        
    }
    
    void Start()
    {
        // Start fills only fields left empty, so references assigned in the inspector are kept.
        if (damageManage == null)
            damageManage = GetComponentInParent<DamageManager>();

        if (enemy == null)
            enemy = GetComponentInParent<EnemyAdvanced>();
    }

    public override void OnHit(RaycastHit hit, AS_Bullet bullet)
    {
        if (!SmartFoxConnection.LoggedInUser.TutorialActive)
        {
            float Dist = Vector3.Distance(bullet.pointShoot, hit.point);
            if (damageManage)
            {
                if (!SmartFoxConnection.LoggedInUser.RunningServerSideLogic)
                {
                    float hitMulti = 1;
                    // AlwaysHeadshot forces hit type 1, which picks the head multiplier and is
                    // also passed to ApplyDamage. A Suffix outside 0 to 5 matches no case, so
                    // hitMulti stays 1.
                    int hitType = SmartFoxConnection.LoggedInUser.HasAbility(Constants.AbilityType.AlwaysHeadshot) ? 1 : Suffix;
                    
                    switch (hitType)
                    {
                        case 0:
                        {
                            hitMulti = SmartFoxConnection.ServerData.DamageMultBody;
                            
                            break;
                        }
                        case 1:
                        {
                            hitMulti = SmartFoxConnection.ServerData.DamageMultHead;
                            
                            break;
                        }
                        case 2:
                        case 3:
                        case 4:
                        case 5:
                        {
                            hitMulti = SmartFoxConnection.ServerData.DamageMultLimb;
                            
                            break;
                        }
                    }

                    // The cast truncates: Damage 25 with multiplier 1.5 gives 37.5, applied as 37.
                    int calcDam = (int) (bullet.Damage * hitMulti);

                    damageManage.ApplyDamage(calcDam, bullet.transform.forward *bullet.HitForce, gameObject, Dist, hitType);
                }
                else
                {
                    // With server-side logic, no damage is applied locally; only the force and the
                    // struck object are stored.
                    damageManage.RememberHitPosition(bullet.transform.forward * bullet.HitForce, gameObject);
                }
            }
        }

        if (enemy)
        {
            // Entered for client-side logic or any tutorial. With server logic and no tutorial,
            // control goes straight to the shared sound at the end.
            if(!SmartFoxConnection.LoggedInUser.RunningServerSideLogic || SmartFoxConnection.LoggedInUser.TutorialActive)
            {
                if (SmartFoxConnection.LoggedInUser.TutorialActive)
                {
                    // In the Shoot stage any hit kills, whatever the damage.
                    if (TutorialController.Instance.currentStage == TutorialStage.Shoot)
                    {
                        enemy.Die();
                        DarkTonic.MasterAudio.MasterAudio.PlaySound("ingame_kill_enemy");
                        TutorialController.Instance.MoveToNextStage();
                        base.OnHit(hit, bullet);
                        return;
                    }
                    else if(TutorialController.Instance.currentStage == TutorialStage.KillEnemy)
                    {
                        // In the KillEnemy stage only a OneShot bullet kills; other hits just play
                        // the hurt reaction.
                        if (bullet.OneShot)
                        {
                            enemy.Die();
                            DarkTonic.MasterAudio.MasterAudio.PlaySound("ingame_kill_enemy");
                            TutorialController.Instance.MoveToNextStage();
                            base.OnHit(hit, bullet);
                        }
                        else
                        {
                            DarkTonic.MasterAudio.MasterAudio.PlaySound("ingame_hit_enemy");
                            base.OnHit(hit, bullet);
                            // HurtAnimation gets Suffix, not hitType, so AlwaysHeadshot does not
                            // change the animation.
                            enemy.HurtAnimation(Suffix);
                        }
                        return;
                    }
                }
                else
                {
                    DarkTonic.MasterAudio.MasterAudio.PlaySound("ingame_hit_enemy");
                    base.OnHit(hit, bullet);
                    enemy.HurtAnimation(Suffix);
                    return;
                }
            }
        }

        // Hits not handled above (no enemy, the server's logic, other tutorial stages) sound here.
        DarkTonic.MasterAudio.MasterAudio.PlaySound("ingame_hit_enemy");
        base.OnHit(hit, bullet);
    }

    public override void OnHitGenericObject(RaycastHit hit, GameObject hittingObject)
    {
        // Non-bullet hits only play the sound and defer to the base.
        DarkTonic.MasterAudio.MasterAudio.PlaySound("ingame_hit_enemy");
        base.OnHitGenericObject(hit, hittingObject);
    }
}
