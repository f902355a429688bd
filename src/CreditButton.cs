/*
 * On click, fades the screen and loads scene 2 through Buttons.loadLevel.
 */
using UnityEngine;

public class CreditButton : Buttons
{	
	void OnMouseUpAsButton () 
	{
		StartCoroutine( loadLevel(2) );
	}
}
