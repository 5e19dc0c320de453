// Small replacement for the Master Audio plug-in (DarkTonic.MasterAudio.MasterAudio): no sound device; what is played is recorded, what is played and stopped is logged, bus volumes are kept.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public static class MasterAudio
    {
        /// <summary>Every sound group played, in order (PlaySound).</summary>
        public static readonly List<string> PlayedSounds = new List<string>();
        /// <summary>The sound groups of the ambient loops now playing (AmbientSound components that are enabled).</summary>
        public static readonly List<string> PlayingAmbientSounds = new List<string>();
        /// <summary>Bus volumes by bus name, as last set (a bus never set is at full volume).</summary>
        public static readonly Dictionary<string, float> BusVolumes = new Dictionary<string, float>();

        static MasterAudio()
        {
            Engine.Resetting += () =>
            {
                PlayedSounds.Clear();
                PlayingAmbientSounds.Clear();
                BusVolumes.Clear();
            };
        }

        public static void PlaySound(string sType)
        {
            PlayedSounds.Add(sType);
            Debug.Log("[MasterAudio] play " + sType);
        }

        public static void StopAllOfSound(string sType)
        {
            Debug.Log("[MasterAudio] stop all of " + sType);
        }

        public static void SetBusVolumeByName(string busName, float newVolume)
        {
            BusVolumes[busName] = Mathf.Clamp01(newVolume);
            Debug.Log("[MasterAudio] bus " + busName + " volume " + BusVolumes[busName]);
        }

        internal static void StartAmbient(string soundGroup)
        {
            PlayingAmbientSounds.Add(soundGroup);
            Debug.Log("[MasterAudio] ambient loop start " + soundGroup);
        }

        internal static void StopAmbient(string soundGroup)
        {
            if (PlayingAmbientSounds.Remove(soundGroup))
                Debug.Log("[MasterAudio] ambient loop stop " + soundGroup);
        }
    }
}
