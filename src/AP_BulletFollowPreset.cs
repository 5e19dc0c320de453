/*
 * Steers a shared action camera through one bullet's flight: Shoot aims it at the bullet,
 * FirstDetected switches it to following the bullet in slow motion, and TargetHited frames the
 * impact. Each override returns at once when no ActionCam is set, so the base handler is skipped
 * as well. The detected field links the calls. Shoot clears it, FirstDetected sets it only when
 * the camera was not already InAction, and TargetHited picks its framing from it. Shoot must
 * therefore run before the other handlers for each bullet.
 */
using UnityEngine;

public class AP_BulletFollowPreset : AS_ActionPreset
{
    /// <summary>
    /// True only when FirstDetected took over the camera for the current bullet.
    /// </summary>
    bool detected = false;
    public override void Shoot(GameObject bullet)
    {
        if (!ActionCam)
            return;

        // Cleared per shot so a flag left by the previous bullet cannot send TargetHited down the
        // follow branch.
        detected = false;

        ActionCam.FOVTarget = 20;

        ActionCam.InAction = false;

        ActionCam.ObjectLookAt = bullet;

        ActionCam.SetPosition(bullet.transform.position);

        base.Shoot(bullet);
    }

    public override void FirstDetected(AS_Bullet bullet, AS_BulletHiter target, Vector3 point)
    {
        if (!ActionCam)
            return;
        
        // When the camera is already InAction, nothing changes here and detected stays false.
        if (!ActionCam.InAction)
        {
            ActionCam.ObjectLookAt = bullet.gameObject;

            ActionCam.Follow = true;

            ActionCam.ActionBullet(10);

            ActionCam.SlowmotionNow(0.5f, 3);

            ActionCam.LengthMult = 0.1f;

            ActionCam.SetPosition(bullet.transform.position + bullet.transform.right - bullet.transform.forward, ActionCam.Detected);

            // With right (1,0,0) and forward (0,0,1), the offset is (0.2,0,-0.2).
            ActionCam.CameraOffset = (bullet.transform.right - bullet.transform.forward) * 0.2f;

            detected = true;
        }

        base.FirstDetected(bullet, target, point);
    }

    public override void TargetDetected(AS_Bullet bullet, AS_BulletHiter target, Vector3 point)
    {
        if (!ActionCam)
            return;

        // Unlike FirstDetected, the offset below scales only the right vector, keeping a full unit
        // step backward.
        if (!ActionCam.HitTarget)
        {
            ActionCam.Follow = true;

            ActionCam.ActionBullet(10);

            ActionCam.Slowmotion(0.015f, 10);

            ActionCam.LengthMult = 0.1f;

            ActionCam.SetFOV(10, true, 0.1f);

            ActionCam.SetPosition(bullet.transform.position + bullet.transform.right - bullet.transform.forward, ActionCam.Detected);

            ActionCam.CameraOffset = bullet.transform.right * 0.2f - bullet.transform.forward;
        }
        
        base.TargetDetected(bullet, target, point);
    }

    public override void TargetHited(AS_Bullet bullet, AS_BulletHiter target, Vector3 point)
    {
        if (!ActionCam)
            return;

        // Releases the look-at only if it still points at this bullet, leaving any other target
        // alone.
        if (ActionCam.ObjectLookAt == bullet.gameObject)
        {
            ActionCam.ObjectLookAt = null;
        }

        if (detected)
        {
            ActionCam.ActionBullet(2);

            ActionCam.SlowmotionNow(0.1f, 1.6f);

            ActionCam.Follow = false;

            ActionCam.lookAtPosition = point;

            ActionCam.SetPosition(bullet.transform.position + bullet.transform.right);

            ActionCam.CameraOffset = Vector3.zero;

            ActionCam.ResetFOV();
        }
        else
        {
            ActionCam.ResetFOV();

            ActionCam.FOVTarget = 20;

            ActionCam.ActionBullet(2);

            ActionCam.SlowmotionNow(0.1f, 1.6f);

            ActionCam.Follow = false;

            // Places the camera five units behind the impact point along the bullet's travel
            // direction.
            ActionCam.SetPosition(point - bullet.transform.forward*5);

            ActionCam.lookAtPosition = point;
        }

        base.TargetHited(bullet, target, point);
    }
}
