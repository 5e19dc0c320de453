/*
 * Plays a random impact clip and spawns a particle effect, removed after 3 seconds, each time this
 * object collides.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class ShellDrop : MonoBehaviour {

	AudioSource audiosource;
	public GameObject ParticleHit;

	public AudioClip[] Sounds;
	
	void Start(){
		
		if(GetComponent<AudioSource>() != null && Sounds != null && Sounds.Length > 0){
			// audiosource is only assigned when clips exist, so the later checks on it skip all
			// sound otherwise.
			audiosource = GetComponent<AudioSource>();
		}
	}
	
	void Update() {

		if(audiosource != null && Sounds != null && Sounds.Length > 0){
			// Pitch follows the game's time scale, with a floor of 0.5.
			audiosource.pitch = Time.timeScale;
			if(audiosource.pitch < 0.5f){
				audiosource.pitch = 0.5f;
			}
		}

	}

	void OnCollisionEnter(Collision collision) {
		if(audiosource != null && Sounds != null && Sounds.Length > 0){
			audiosource.PlayOneShot(Sounds[Random.Range(0, Sounds.Length)]);
		}
		
		if(ParticleHit){
			GameObject hit = Instantiate(ParticleHit, transform.position, transform.rotation);
			Destroy(hit, 3.0f);
		}
	}
}
