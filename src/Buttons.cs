/*
 * Base class for the menu's text buttons. It tints the GUIText grey at rest and white under the
 * mouse while isHoverable is set. It also offers a coroutine that fades in a black veil, shows
 * streaming progress and then loads a scene. Subclasses start that coroutine from their click
 * handlers.
 */
using UnityEngine;
using System.Collections;

public class Buttons : MonoBehaviour 
{
	protected void Start()
	{
		isHoverable = true;
		guiText.material.color = new Color(0.44f, 0.43f, 0.38f);
	}
	
	/// <summary>
	/// When false, hover, exit and enable leave the colour alone. OnEnable runs before Start, so on
	/// the first enable this is still false and Start sets the grey instead.
	/// </summary>
	protected bool isHoverable;
	
	public GUITexture BlackVeil;
	public GUIText LoadingTxt;
	
	void OnMouseOver () 
	{
		if( !isHoverable )
			return;
		guiText.material.color = Color.white;
	}
	
	void OnMouseExit () 
	{
		if( !isHoverable )
			return;
		guiText.material.color = new Color(0.44f, 0.43f, 0.38f);
	}
	
	void OnEnable()
	{
		if( !isHoverable )
			return;
		guiText.material.color = new Color(0.44f, 0.43f, 0.38f);
	}
	
	/// <summary>
	/// Raises the veil's alpha to 1 from whatever value it holds, shows the stream percentage every
	/// 0.1 s, then loads the scene.
	/// </summary>
	protected IEnumerator loadLevel(int pLevel)
	{
		BlackVeil.gameObject.active = true;
		while(BlackVeil.color.a < 1)
		{
			Color lColor = BlackVeil.color;
			lColor.a += Time.deltaTime;
			BlackVeil.color = lColor;
			yield return null;
		}
		
		float lProgress = Application.GetStreamProgressForLevel(pLevel);
		
		while( lProgress < 1.0f )
		{
			lProgress = Application.GetStreamProgressForLevel(pLevel);
			
			// The cast truncates, so a progress of 0.999 shows 99.
			LoadingTxt.text = "Loading : " + (int)(lProgress*100);
			yield return new WaitForSeconds(0.1f);
		}
		
		Application.LoadLevel(pLevel);
	}
}
