/*
 * Drives the alpha of this object's GUITexture over time. It goes from opaque to clear over
 * FadeInTime, stays clear for Duration, then goes back to opaque over FadeOutTime. At the end it
 * sets a final alpha, removes itself and deactivates the object. A value of -1 turns a fade phase
 * off.
 */
using UnityEngine;

public class FadeScreen : MonoBehaviour 
{
	public float Duration;
	private float mElapsedTime;
	
	public float FadeInTime = -1;
	public float FadeOutTime = -1;	
	
	void Start () 
	{
		mElapsedTime = Time.deltaTime;
	}
	
	void Update () 
	{
		// With FadeIn 1, Duration 2 and FadeOut 1, the block time is 3 and the end comes after 4
		// seconds.
		float lBlockTime = Duration + Mathf.Max(FadeInTime, 0);
		mElapsedTime += Time.deltaTime;
		
		if( mElapsedTime > lBlockTime + Mathf.Max(0, FadeOutTime) )
		{
			if( FadeOutTime >= 0)
			{
				Color lColor = guiTexture.color;
				lColor.a = 1;
				guiTexture.color = lColor;
			}
			else
			{
				Color lColor = guiTexture.color;
				lColor.a = 0;
				guiTexture.color = lColor;
			}
			
			Destroy(this);
			
			gameObject.active = false;
		}
		
		if( FadeInTime != -1 && mElapsedTime <= FadeInTime )
		{
			 Color lColor = guiTexture.color;
			lColor.a = 1.0f - (mElapsedTime / (FadeInTime));
			guiTexture.color = lColor;
		}
		else if( FadeOutTime != -1 && mElapsedTime >= lBlockTime )
		{
			 Color lColor = guiTexture.color;
			lColor.a = (mElapsedTime - lBlockTime) / (FadeOutTime );
			guiTexture.color = lColor;
		}
		else 
		{
			Color lColor = guiTexture.color;
			lColor.a = 0;
			guiTexture.color = lColor;
		}
	}
}
