// Stand-in for the Unity engine (AudioSource, AudioClip): the source keeps its settings; no sound is played.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public float pitch { get; set; } = 1f;

        /// <summary>Plays a clip once over whatever plays; there is no sound device here.</summary>
        public void PlayOneShot(AudioClip clip) { }
    }
}
