/*
 * On click, stops the ending story and fades to scene 1.
 */
using UnityEngine;

public class SkipEndButton : Buttons
{
	public EndStoryAutomaton mAutomaton;
	
	void OnMouseUpAsButton()	
	{
		mAutomaton.enabled = false;
		StartCoroutine( loadLevel(1) );
	}
}
