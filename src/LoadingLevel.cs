/*
 * A PlayerController entering this trigger has its input locked, and the player's black veil fades
 * in, optionally fading the music with it. Once the scene named Name has streamed, the music track
 * can be swapped, then volume and control are restored and the scene loads. IsLoading stops a
 * second entry from starting another load.
 */
using UnityEngine;
using System.Collections;

public class LoadingLevel : MonoBehaviour 
{
	public string Name;
	public GUIText LoadingText;

	public bool restartMusique = false;
	public AudioClip MusiqueToStart;
	
	[HideInInspector]public bool IsLoading;
	private PlayerController mCtrl;
	
	private void OnTriggerEnter(Collider hit) 
	{
		if( hit.gameObject.GetComponent<PlayerController>() != null && !IsLoading )
		{
			mCtrl = hit.gameObject.GetComponent<PlayerController>();
			mCtrl.IsControlable = false;
			StartCoroutine(LoadLevel());
		}
	}
	
	public IEnumerator LoadLevel()
	{
		IsLoading = true;
		// The volume is saved here so it can be restored after the fade out, whether or not the
		// track is swapped.
		float lVol = MusiquePlayer.instance.audio.volume;
		
		while( mCtrl.BlackVeil.color.a < 1  )
		{
			if( restartMusique && MusiquePlayer.instance != null)
			{
				MusiquePlayer.instance.audio.volume -= Time.deltaTime;
			}
			
			Color lCol = mCtrl.BlackVeil.color;
			lCol.a += Time.deltaTime;
			mCtrl.BlackVeil.color = lCol;
			yield return null;
		}
		
		while( Application.GetStreamProgressForLevel(Name) < 1 )
		{
			// Progress is polled every 0.1 s and shown as a truncated whole percentage.
			LoadingText.text = "Loading " + (int)(Application.GetStreamProgressForLevel(Name) * 100);
			yield return new WaitForSeconds(0.1f);
		}
		
	
		
		if( restartMusique && MusiquePlayer.instance != null)
		{
			MusiquePlayer.instance.audio.Stop();
			MusiquePlayer.instance.audio.clip = MusiqueToStart;
			MusiquePlayer.instance.audio.loop = true;
			MusiquePlayer.instance.audio.Play();
		}
		
		MusiquePlayer.instance.audio.volume = lVol;
		mCtrl.IsControlable = true;
		Application.LoadLevel(Name);
	}
}
