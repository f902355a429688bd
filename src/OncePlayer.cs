using UnityEngine;

public class OncePlayer : MonoBehaviour {

	public AudioClip clipToPlay;

	private float mTimeSinceStart;

	// Use this for initialization
	void Start () {
		// Doppler disabled on the added source before the one-shot plays.
		gameObject.AddComponent<AudioSource>().dopplerLevel = 0;
		audio.PlayOneShot(clipToPlay);
		mTimeSinceStart = 0;
	}
	
	// Update is called once per frame
	void Update () {
		mTimeSinceStart+=Time.deltaTime;
		// The one-second wait keeps the object alive before isPlaying reports the clip.
		if(!audio.isPlaying && mTimeSinceStart > 1.0f)
		{
			Destroy(gameObject);
		}
	}
}
