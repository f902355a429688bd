/*
 * The first trigger entry starts the persistent music; later entries do nothing once StartMusic
 * has run.
 */
using UnityEngine;

public class StartStopMusic : MonoBehaviour
{
	private bool mContinueFadeIn = true;
	
	public void StartMusic()
	{
		mContinueFadeIn = false;
		MusiquePlayer.instance.audio.Play();
	}
	
	private void OnTriggerEnter()
	{
		if( mContinueFadeIn )
		{
			StartMusic();
		}
	}
}
