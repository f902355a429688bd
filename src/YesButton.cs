/*
 * Confirms a new game over an existing save. It resets maxLevel to 0, then fades to scene 3 while
 * showing its streaming percentage until the scene can load.
 */
using UnityEngine;
using System.Collections;

public class YesButton : Buttons
{	
	void OnMouseUpAsButton ()
	{
			PlayerPrefs.SetInt("maxLevel", 0);
			StartCoroutine( loadLevel() );
	}
	
	private IEnumerator loadLevel()
	{
		BlackVeil.gameObject.active = true;
		while(BlackVeil.color.a < 1)
		{
			Color lColor = BlackVeil.color;
			lColor.a += Time.deltaTime;
			BlackVeil.color = lColor;
			yield return null;
		}
		
		// Progress is read once before the loop, so an already streamed scene skips the wait.
		float lProgress = Application.GetStreamProgressForLevel(3);
		
		while( lProgress < 1.0f )
		{
			lProgress = Application.GetStreamProgressForLevel(3);
			
			LoadingTxt.text = "Loading : " + (int)(lProgress*100);
			yield return new WaitForSeconds(0.1f);
		}
		
		Application.LoadLevel(3);
	}
}
