/*
 * On click, fades the screen and loads scene 1 through Buttons.loadLevel.
 */
using UnityEngine;

public class BackToMenu : Buttons
{	
	void OnMouseUpAsButton () 
	{
		StartCoroutine( loadLevel(1) );
	}
}
