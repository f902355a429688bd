/*
 * New game button. It frees the cursor on start. On click, if a save exists it swaps the Menu
 * group for the Confirmation group to ask first. Otherwise it resets maxLevel to 0 and fades to
 * scene 3 while showing streaming progress.
 */
using UnityEngine;
using System.Collections;

public class NewGameButton : Buttons
{	
	public GameObject Menu;
	public GameObject Confirmation;
	
	void Start()
	{
		base.Start();
		Screen.showCursor = true;
		Screen.lockCursor = false;
		
	}
	
	void OnMouseUpAsButton ()
	{
		if( PlayerPrefs.HasKey("maxLevel") )
		{
			Confirmation.SetActiveRecursively(true);
			Menu.SetActiveRecursively(false);
		}
		else
		{
			PlayerPrefs.SetInt("maxLevel", 0);
			StartCoroutine( loadLevel() );
		}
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
