using UnityEngine;

/// <summary>
/// A collider a bullet can hit: a body part of a character (Hit_Body, Hit_Head, Hit_Box) or a
/// surface that only sounds (Hit_Normal). Suffix names the part: 0 body, 1 head, 2 to 5 limbs.
/// </summary>
public class AS_BulletHiter : MonoBehaviour
{
    public int Suffix;

    /// <summary>
    /// Effect left at the hit point (blood, sparks); removed after EffectLifeTime.
    /// </summary>
    public GameObject HitEffect;
    public float EffectLifeTime = 3f;

    /// <summary>
    /// Impact sounds, one picked at random; played by this object's AudioSource.
    /// </summary>
    public AudioClip[] Sounds;

    /// <summary>
    /// The player's bullet hit this collider.
    /// </summary>
    public virtual void OnHit(RaycastHit hit, AS_Bullet bullet)
    {
        PlaceHitEffect(hit);
    }

    /// <summary>
    /// Something other than the player's bullet hit this collider (an enemy's visual bullet).
    /// </summary>
    public virtual void OnHitGenericObject(RaycastHit hit, GameObject hittingObject)
    {
        PlaceHitEffect(hit);
    }

    public void AddAudio(Vector3 point)
    {
        AudioSource source = GetComponent<AudioSource>();
        if (source && Sounds != null && Sounds.Length > 0)
        {
            source.PlayOneShot(Sounds[Random.Range(0, Sounds.Length)]);
        }
    }

    private void PlaceHitEffect(RaycastHit hit)
    {
        if (HitEffect)
        {
            GameObject effect = Instantiate(HitEffect, hit.point, Quaternion.LookRotation(hit.normal));
            Destroy(effect, EffectLifeTime);
        }
    }
}
