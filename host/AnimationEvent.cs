// Stand-in for an animation clip's event, which a scene file would carry: when its object is shown, the
// clip plays for a while and then calls a method on a script, as the Unity animation event does.
using UnityEngine;

public class AnimationEvent : MonoBehaviour
{
    public MonoBehaviour Target;
    public string Method;
    public float ClipLength = 1f;

    System.Collections.IEnumerator Start()
    {
        yield return new WaitForSeconds(ClipLength);
        Target.SendMessage(Method);
    }
}
