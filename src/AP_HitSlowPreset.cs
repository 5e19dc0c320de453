/*
 * Leaves the camera untargeted while the bullet flies and acts only on impact. Shoot clears the
 * look-at object, the detection handlers only forward to the base class, and TargetHited aims at
 * the hit point and places the camera five units behind it along the bullet's direction. Handlers
 * return early without an ActionCam.
 */
using UnityEngine;

public class AP_HitSlowPreset : AS_ActionPreset
{
    public override void Shoot(GameObject bullet)
    {
        if (!ActionCam)
            return;

        ActionCam.ObjectLookAt = null;

        base.Shoot(bullet);
    }

    public override void FirstDetected(AS_Bullet bullet, AS_BulletHiter target, Vector3 point)
    {
        // Unlike the other handlers, this one reaches the base class even when no ActionCam is
        // set.
        base.FirstDetected(bullet, target, point);
    }

    public override void TargetDetected(AS_Bullet bullet, AS_BulletHiter target, Vector3 point)
    {
        if (!ActionCam)
            return;
        
        base.TargetDetected(bullet, target, point);
    }

    public override void TargetHited(AS_Bullet bullet, AS_BulletHiter target, Vector3 point)
    {
        if (!ActionCam)
            return;

        ActionCam.SetPositionDistance(point, true);

        ActionCam.lookAtPosition = point;

        ActionCam.ActionBullet(2);

        ActionCam.SlowmotionNow(0.03f, 1);

        ActionCam.SetFOV(20,true,0.1f);

        ActionCam.ObjectFollowing = null;

        ActionCam.Follow = true;

        ActionCam.SetPosition(point - bullet.transform.forward * 5);

        base.TargetHited(bullet, target, point);
    }
}
