/*
 * Plays the ending cutscene. It switches the persistent music to Clip and shows text lines one
 * after another, each faded out, replaced, faded in and held. A throw sound plays before the last
 * line. Then the music and text fade away and scene 1 loads behind a black veil. Each step is
 * chained with yield return StartCoroutine, so the steps run strictly in order.
 */
using UnityEngine;
using System.Collections;

public class EndStoryAutomaton : MonoBehaviour 
{	
	public GUITexture BlackVeil;
	
	public GUIText LoadingTxt;
	
	public AudioClip Clip;
	public AudioClip LancerBall;
	
	void Start()
	{
		MusiquePlayer.instance.audio.clip = Clip;
		MusiquePlayer.instance.audio.volume = 0.5f;
		MusiquePlayer.instance.audio.Play();
		
		StartCoroutine( StartStory() );
	}
	
	private IEnumerator StartStory()
	{
		yield return new WaitForSeconds (1.0f);
		
		// Each NextLine call returns only after its line has faded in and been held for four
		// seconds.
		yield return StartCoroutine( NextLine("The last steps seem eternal.") );
		yield return StartCoroutine( NextLine("The light is blinding.\nI'm on top of the tower") );
		yield return StartCoroutine( NextLine("Alone") );
		yield return StartCoroutine( NextLine("I stoop to look below.\nA silhouette is lying in the grass.") );
		yield return StartCoroutine( NextLine("I throw her the sphere.") );
		audio.PlayOneShot(LancerBall);
		yield return StartCoroutine( NextLine("I throw me the sphere...") );
		yield return new WaitForSeconds(3.0f);	
		
		// Volume drops by one unit per second, so from the 0.5 set in Start this takes about half
		// a second.
		while( MusiquePlayer.instance.audio.volume > 0)
		{
			MusiquePlayer.instance.audio.volume -= Time.deltaTime;
			yield return null;
		}
		
		while( LoadingTxt.material.color.a > 0)
		{
			Color lColor = LoadingTxt.material.color;
			lColor.a -= Time.deltaTime;
			LoadingTxt.material.color = lColor;
			yield return null;
		}
		
		// This coroutine is started, not yielded, so StartStory ends here while loadStart runs on
		// its own.
		StartCoroutine( loadStart() );

	}
	
	private IEnumerator NextLine(string pLine)
	{
		// Alpha falls by one unit per second, so a full fade out takes about a second before the
		// text is swapped.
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
		
		// Each line takes roughly six seconds: one to fade out, one to fade in and four held.
		yield return new WaitForSeconds(4.0f);
	}
	
	private IEnumerator loadStart()
	{
		BlackVeil.gameObject.active = true;
		while(BlackVeil.color.a < 1)
		{
			Color lColor = BlackVeil.color;
			lColor.a += Time.deltaTime;
			BlackVeil.color = lColor;
			yield return null;
		}
		
		float lProgress = Application.GetStreamProgressForLevel(1);
		
		while( lProgress < 1.0f )
		{
			lProgress = Application.GetStreamProgressForLevel(1);
			
			// The text faded out with the story, so it is shown again for the progress.
			Color lTxtColor = LoadingTxt.material.color;
			lTxtColor.a = 1;
			LoadingTxt.material.color = lTxtColor;
			LoadingTxt.text = "Loading : " + (int)(lProgress*100);
			yield return new WaitForSeconds(0.1f);
		}
		
		Application.LoadLevel(1);
	}
}
