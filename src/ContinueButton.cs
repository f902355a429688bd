/*
 * Menu button that is grey and clickable only when a saved maxLevel exists; otherwise it is black.
 * On click it loads the saved level's scene.
 */
using UnityEngine;

public class ContinueButton : Buttons
{
	void Start()
	{
		base.Start ();
		if( PlayerPrefs.HasKey("maxLevel") )
		{
			isHoverable = true;
			guiText.material.color = new Color(0.44f, 0.43f, 0.38f);
		}
		else
		{
			isHoverable = false;
			guiText.material.color = new Color(0, 0, 0);
		}
	}
		
	void OnMouseUpAsButton () 
	{
		if( PlayerPrefs.HasKey("maxLevel") )
		{
			// The scene index is the saved level plus 4, so a saved 2 loads scene 6.
			int lLevelToLoad = PlayerPrefs.GetInt("maxLevel") + 4;
			
			StartCoroutine( loadLevel(lLevelToLoad) );
		}
	}
}
