using UnityEngine;

public class SetSoundVolume : MonoBehaviour {

    public AudioSource audioSource;
    private SoundSystem soundSystem;

	// Use this for initialization
	void Start () {
	
	}

    private SoundSystem findSoundSystem() {
        return (SoundSystem)FindObjectOfType(typeof(SoundSystem));
    }
	
	// Update is called once per frame
	void Update () {
        // Searches every frame until a SoundSystem exists; its volume is applied from the
        // following frame on.
        if (soundSystem == null) {
            soundSystem = findSoundSystem();
        } else {
            audioSource.volume = soundSystem.VideoVolume;
        }
	}
}
