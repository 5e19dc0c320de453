/*
 * Turns this object toward a target and fires a pooled dummy bullet at it, recording which enemy
 * gets credit as the shooter and pushing the bullet with an impulse.
 */
using Ez.Pooly;
using UnityEngine;

public class DummyBotTarget : MonoBehaviour
{
    public GameObject Bullet;

    public float ShootForce = 3f;

    public void ShootAtTarget(EnemyAdvanced originalShooter, GameObject target)
    {
        if (target == null)
            return;

        transform.rotation = Quaternion.LookRotation((target.transform.position - transform.position).normalized);

        // Targets with an EnemyAdvanced in their children are aimed 0.8 units above their pivot;
        // any other target is aimed at its pivot.
        var aimTargetOffset = target.GetComponentInChildren<EnemyAdvanced>() != null
            ? Vector3.up * 0.8f
            : Vector3.zero;

        // Not normalized, so the impulse grows with distance. A target 10 units away gives an
        // impulse of magnitude 10 * ShootForce.
        Vector3 shotDirection = (target.transform.position + aimTargetOffset - transform.position);
        // The bullet starts one unit above this object, while the aim line is measured from the
        // object's own position.
        Vector3 shootPosition = transform.position + Vector3.up;

        var bullet = Pooly.Spawn("Enemy_Bullet_Dummy", shootPosition, transform.rotation).gameObject;
        bullet.GetComponent<EnemyBulletDummy>().shooter = originalShooter;
        bullet.transform.forward = shotDirection;
        var rb = bullet.GetComponent<Rigidbody>();
        // Without a Rigidbody the bullet stays where it spawned, only turned to face along the
        // shot.
        if (rb)
        {
            rb.AddForce(shotDirection * ShootForce, ForceMode.Impulse);
        }
    }
}
