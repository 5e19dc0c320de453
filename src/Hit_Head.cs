/*
 * Same damage path as Hit_Box, with DamageMult defaulting to 3 and a fixed "hit" sound. It
 * requires a CapsuleCollider on the object.
 */
using UnityEngine;
using UnityEngine.Assertions;

[RequireComponent(typeof(CapsuleCollider))]
public class Hit_Head : AS_BulletHiter
{
    public DamageManager damageManage;
    public float DamageMult = 3;

    void Start()
    {
        if (damageManage == null)
            if(transform.root)
                damageManage = transform.root.GetComponentInChildren<DamageManager>();
    }

    public override void OnHit(RaycastHit hit, AS_Bullet bullet)
    {
        float Dist = Vector3.Distance(bullet.pointShoot, hit.point);
        if (damageManage)
        {
            // With the default multiplier, Damage 10.5 gives 31.5, applied as 31.
            int calcDam = (int)(bullet.Damage * DamageMult);
            damageManage.ApplyDamage(calcDam, bullet.transform.forward*bullet.HitForce, gameObject, Dist,Suffix);
        }

        DarkTonic.MasterAudio.MasterAudio.PlaySound("hit");

        base.OnHit(hit, bullet);
    }
}
