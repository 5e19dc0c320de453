/*
 * Plays AddAudio at the hit point, then defers to the base handling.
 */
using UnityEngine;

public class Hit_Normal : AS_BulletHiter
{
    public override void OnHit(RaycastHit hit,AS_Bullet bullet)
    {
        AddAudio(hit.point);

        base.OnHit(hit, bullet);
    }
}
