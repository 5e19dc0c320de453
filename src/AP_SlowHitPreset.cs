/*
 * Starts the camera at the bullet with no look-at object. It eases into slow motion on first
 * detection and switches to stronger slow motion and a narrower view, aimed at the reported point,
 * on target detection. TargetHited branches on the camera's own Detected flag rather than on any
 * state kept by this preset.
 */
using UnityEngine;

public class AP_SlowHitPreset : AS_ActionPreset
{
    public override void Shoot(GameObject bullet)
    {
        if (!ActionCam)
            return;

        ActionCam.ObjectLookAt = null;

        ActionCam.FOVTarget = 20;

        ActionCam.SetPosition(bullet.transform.position);

        base.Shoot(bullet);
    }

    public override void FirstDetected(AS_Bullet bullet, AS_BulletHiter target, Vector3 point)
    {
        if (!ActionCam)
            return;

        if (!ActionCam.InAction)
        {
            // Skipped when the camera is already InAction, so an ongoing action is not overridden.
            ActionCam.Slowmotion(0.5f, 1);
        }
        
        base.FirstDetected(bullet, target, point);
    }

    public override void TargetDetected(AS_Bullet bullet, AS_BulletHiter target, Vector3 point)
    {
        if (!ActionCam)
            return;

        ActionCam.lookAtPosition = point;

        ActionCam.Follow = false;

        ActionCam.SlowmotionNow(0.02f, 3);

        ActionCam.SetPositionDistance(point);

        ActionCam.ActionBullet(10);

        ActionCam.SetFOV(10, true, 0.1f);

        base.TargetDetected(bullet, target, point);
    }

    public override void TargetHited(AS_Bullet bullet, AS_BulletHiter target, Vector3 point)
    {
        if (!ActionCam)
            return;

        // When Detected is set, only ActionBullet is called, so the framing from TargetDetected
        // stays in place.
        if (ActionCam.Detected)
        {
            ActionCam.ActionBullet(3);
        }
        else
        {
            // Runs when Detected is false, placing the camera relative to the hit point instead.
            ActionCam.SetPositionDistance(point, true);
            ActionCam.ActionBullet(3);

            ActionCam.SlowmotionNow(0.03f, 2);

            ActionCam.ObjectFollowing = null;

            ActionCam.Follow = false;
        }

        base.TargetHited(bullet, target, point);
    }
}
