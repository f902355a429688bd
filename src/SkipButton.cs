/*
 * Shows scene 4's streaming percentage until it has fully streamed, then reads Skip. Clicking
 * after that stops the intro story and loads scene 4.
 */
using UnityEngine;

public class SkipButton : Buttons
{
	public StoryAutmaton Story;
	
	void Update()
	{
		if( Application.GetStreamProgressForLevel(4) < 1.0f )
		{
			guiText.text = "Loading " + (int)(Application.GetStreamProgressForLevel(4)*100);
		}
		else
		{
			guiText.text = "Skip";
		}
	}
	
	void OnMouseUpAsButton ()
	{
		if( Application.GetStreamProgressForLevel(4) == 1.0f )
		{
			Story.enabled = false;
			StartCoroutine( loadLevel(4) );
		}
	}
}
