/*
 * Enables the ambient music source once musicDelay seconds (5 by default) have passed after Start,
 * using a coroutine that waits just once.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using System.Collections;

public class MusicController : MonoBehaviour
{
    [SerializeField]
    private AmbientSound musicSource;

    [SerializeField]
    private float musicDelay = 5f;

    private void Start()
    {
        StartCoroutine(TurnOnMusicAfterDelay());
    }

    private IEnumerator TurnOnMusicAfterDelay()
    {
        yield return new WaitForSeconds(musicDelay);
        
        musicSource.enabled = true;
    }
}
