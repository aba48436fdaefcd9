/*
 * Keeps an AudioSource's volume synced to the shared OpenAp.volumeSystem value each physics step,
 * and plays it on request.
 */
using UnityEngine;

public class VolumeSet : MonoBehaviour {
    public AudioSource audio;
	// Use this for initialization
	void Start () {
	}
	
	void FixedUpdate () {
        if (audio == null)
        {
            audio = gameObject.GetComponent<AudioSource>();
        }
        else
        {
            audio.volume = OpenAp.volumeSystem;
        }
	}

    public void MakeSound()
    {
        audio.Play();
    }
}
