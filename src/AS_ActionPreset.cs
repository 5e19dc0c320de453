using UnityEngine;

/// <summary>
/// Bullet camera behaviour, on the bullet prefab next to its AS_Bullet. The bullet calls Shoot when
/// it leaves the rifle, FirstDetected when it first sees a hit zone ahead, TargetDetected just
/// before it hits and TargetHited on impact; the AP_* presets frame those moments with ActionCam.
/// </summary>
public class AS_ActionPreset : MonoBehaviour
{
    /// <summary>
    /// The scene's action camera; found in the scene when not set.
    /// </summary>
    public AS_ActionCamera ActionCam;

    void Awake()
    {
        if (ActionCam == null)
        {
            ActionCam = FindObjectOfType<AS_ActionCamera>();
        }
    }

    public virtual void Shoot(GameObject bullet)
    {
        if (!ActionCam)
            return;

        // A new shot starts with nothing detected or hit.
        ActionCam.Detected = false;
        ActionCam.HitTarget = false;
    }

    public virtual void FirstDetected(AS_Bullet bullet, AS_BulletHiter target, Vector3 point)
    {
    }

    public virtual void TargetDetected(AS_Bullet bullet, AS_BulletHiter target, Vector3 point)
    {
        if (!ActionCam)
            return;

        ActionCam.Detected = true;
    }

    public virtual void TargetHited(AS_Bullet bullet, AS_BulletHiter target, Vector3 point)
    {
        if (!ActionCam)
            return;

        ActionCam.HitTarget = true;
    }
}
