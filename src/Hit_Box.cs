/*
 * Applies bullet damage to a box part. Start searches everything under the root object for a
 * DamageManager when none is assigned. A hit scales the damage by DamageMult, truncates it to an
 * int and applies it with the hit force, distance and Suffix. It then plays audio at the hit point
 * before the base handling.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class Hit_Box : AS_BulletHiter
{
    public DamageManager damageManage;
    public float DamageMult = 1;

    void Start()
    {
        // The search begins at transform.root, so it can find a DamageManager in a sibling branch,
        // not only in parents.
        if (damageManage == null)
            if(transform.root)
                damageManage = transform.root.GetComponentInChildren<DamageManager>();
    }

    public override void OnHit(RaycastHit hit, AS_Bullet bullet)
    {
        float Dist = Vector3.Distance(bullet.pointShoot, hit.point);
        if (damageManage)
        {
            // Truncates: Damage 7 with DamageMult 1.5 gives 10.5, applied as 10.
            int calcDam = (int)(bullet.Damage * DamageMult);
            damageManage.ApplyDamage(calcDam, bullet.transform.forward * bullet.HitForce, gameObject, Dist,Suffix);
        }
        AddAudio(hit.point);
        base.OnHit(hit, bullet);
    }
}
