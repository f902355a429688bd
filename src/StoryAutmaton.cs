/*
 * Plays the opening cutscene. It frees the cursor, waits and plays the ball sound. Then it shows
 * each text line in turn, fading the old line out and the new one in and holding it, with a door
 * sound before the last line. Afterwards it fades out the persistent music and hides the cursor.
 * Scene 4 loads behind a black veil once it has streamed, with a door-closed sound. Steps chain
 * with yield return StartCoroutine, so they run in order.
 */
using UnityEngine;
using System.Collections;

public class StoryAutmaton : MonoBehaviour 
{	
	public GUITexture BlackVeil;
	
	public GUIText LoadingTxt;
	
	public AudioClip BallArrived;
	public AudioClip Door;
	public AudioClip DoorClosed;
	
	void Start()
	{
		Screen.showCursor = true;
		Screen.lockCursor = false;
		
		StartCoroutine( StartStory() );
	}
	
	private IEnumerator StartStory()
	{
		yield return new WaitForSeconds(3.0f);
		
		audio.PlayOneShot(BallArrived);
				
		yield return new WaitForSeconds(2.1f);
		
		yield return StartCoroutine( NextLine("A dull sound. I open my eyes and sit down.\nA Sphere is at my feet") );
		yield return StartCoroutine( NextLine("The coldness of the metal in my hand\nfinishes waking me up") );
		yield return StartCoroutine( NextLine("I look up.\nA huge shadow splits the sky in two") );
		yield return StartCoroutine( NextLine("This tower was not there\nwhen I dozed off") );
		yield return StartCoroutine( NextLine("At its peak,\na silhouette vanishes") );
		yield return StartCoroutine( NextLine("This sphere is a call for help,\nan invitation.") );
		audio.PlayOneShot(Door);
		yield return StartCoroutine( NextLine("I approach the building,\na door opens in front of me...") );
		
		
		// Volume falls by one unit per second until it reaches zero or below.
		while( MusiquePlayer.instance.audio.volume > 0)
		{
			MusiquePlayer.instance.audio.volume -= Time.deltaTime;
			yield return null;
		}
		
		// This coroutine is started, not yielded, so StartStory finishes while loadStart keeps
		// running.
		StartCoroutine( loadStart() );
	}
	
	private IEnumerator NextLine(string pLine)
	{
		while( LoadingTxt.material.color.a > 0)
		{
			Color lColor = LoadingTxt.material.color;
			lColor.a -= Time.deltaTime;
			LoadingTxt.material.color = lColor;
			yield return null;
		}
		
		LoadingTxt.text = pLine;
		
		while( LoadingTxt.material.color.a < 1)
		{
			Color lColor = LoadingTxt.material.color;
			lColor.a += Time.deltaTime;
			LoadingTxt.material.color = lColor;
			yield return null;
		}
		
		// The line stays held for four seconds; the next call fades it out first.
		yield return new WaitForSeconds(4.0f);
	}
	
	private IEnumerator loadStart()
	{
		Screen.showCursor = false;
		Screen.lockCursor = true;

		BlackVeil.gameObject.active = true;
		while(BlackVeil.color.a < 1)
		{
			Color lColor = BlackVeil.color;
			lColor.a += Time.deltaTime;
			BlackVeil.color = lColor;
			yield return null;
		}
		
		float lProgress = Application.GetStreamProgressForLevel(4);
		
		// Progress is polled every 0.1 s and shown as a whole percentage, so 0.374 shows 37.
		while( lProgress < 1.0f )
		{
			lProgress = Application.GetStreamProgressForLevel(4);
			
			LoadingTxt.text = "Loading : " + (int)(lProgress*100);
			yield return new WaitForSeconds(0.1f);
		}
		
		audio.PlayOneShot(DoorClosed);
		Application.LoadLevel(4);
	}
}
