/*
 * Applies the saved music, effects and ambience volumes to the matching MasterAudio buses, with
 * defaults of 0.3, 0.3 and 1.0 when nothing has been saved. The method is static, so it can be
 * called without an instance.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class VolumeControl : MonoBehaviour
{
    void Awake()
    {
        InitializeVolume();
    }

    public static void InitializeVolume()
    {
        float musicVolume = PlayerPrefs.GetFloat("MusicVolume", 0.3f);
        float effectsVolume = PlayerPrefs.GetFloat("SoundEffectsVolume", 0.3f);
        float ambienceVolume = PlayerPrefs.GetFloat("AmbienceVolume", 1.0f);

        MasterAudio.SetBusVolumeByName("Music", musicVolume);
        MasterAudio.SetBusVolumeByName("Effects", effectsVolume);
        MasterAudio.SetBusVolumeByName("Ambience", ambienceVolume);
    }
}
