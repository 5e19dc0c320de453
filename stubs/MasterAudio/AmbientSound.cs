// Small replacement for the Master Audio plug-in (DarkTonic.MasterAudio.AmbientSound): while enabled, its sound group loops (recorded in MasterAudio.PlayingAmbientSounds).
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class AmbientSound : MonoBehaviour
    {
        /// <summary>The sound group it loops; when left empty, the GameObject's name.</summary>
        public string AmbientSoundGroup;

        private string playing;

        private void OnEnable()
        {
            playing = string.IsNullOrEmpty(AmbientSoundGroup) ? gameObject.name : AmbientSoundGroup;
            MasterAudio.StartAmbient(playing);
        }

        private void OnDisable()
        {
            if (playing == null)
                return;
            MasterAudio.StopAmbient(playing);
            playing = null;
        }
    }
}
