/*
 * Once the player first enters this trigger, fades the shared music out over half of TimeToFade,
 * swaps in and plays NewMusic, then raises it back to the starting volume over the other half.
 */
using UnityEngine;
using System.Collections;

public class CrossFadeMusic : MonoBehaviour {

	public AudioClip NewMusic;
	public float TimeToFade;

	private bool mLaunched;

	private void OnTriggerEnter(Collider pOther)
	{
		if(!mLaunched && pOther.GetComponent<PlayerController>() != null)
		{
			mLaunched = true;
			StartCoroutine(Fade());
		}
	}


	private IEnumerator Fade()
	{
		float lElapsed = 0;
		float lVol = MusiquePlayer.instance.audio.volume;
		float lHalfTimeFade = TimeToFade*.5f;
		while(lElapsed < lHalfTimeFade)
		{
			MusiquePlayer.instance.audio.volume = lVol - (lVol*(lElapsed/lHalfTimeFade));
			yield return null;
			lElapsed += Time.deltaTime;
		}
		MusiquePlayer.instance.audio.clip = NewMusic;
		MusiquePlayer.instance.audio.volume = 1.0f;
		MusiquePlayer.instance.audio.Play();
		while(lElapsed < TimeToFade)
		{
			// Rises linearly from 0 at the midpoint. For example, with TimeToFade 4 and a start
			// volume of 0.8, the volume is 0.4 at 3 s.
			MusiquePlayer.instance.audio.volume = lVol - (lVol*(1-((lElapsed-lHalfTimeFade)/(TimeToFade-lHalfTimeFade))));
			yield return null;
			lElapsed += Time.deltaTime;
		}
	}
}
