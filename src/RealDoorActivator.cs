/*
 * Door that plays its sound and toggles its animation on each activation. The first toggle plays
 * the clip forward, the next plays it backward from the end, and so on. Update applies a pending
 * toggle on the following frame.
 */
using UnityEngine;

public class RealDoorActivator : ActivatorAction
{
	private Vector3 mTargetPos;
	private bool mMove;
	private float mTimeActivated;
	private bool open;
	
	private bool changed;
	
	private void Start()
	{
		// If already activated at start, the door opens on the first Update.
		changed = isActivated;
	}
	
	public override void Activated ()
	{
		base.Activated ();
		changed = true;
		
		
	}
	
	private void Update()
	{
		if( changed )
		{
			if( !open )
			{
				audio.Play();
				animation[animation.clip.name].speed = 1;
				animation.Play();
				animation.Rewind();
				open = true;
			}
			else
			{
				audio.Play();
				animation[animation.clip.name].normalizedTime = 1;
				// Flipping the sign plays in the opposite direction from the last run; the opening
				// branch resets the speed to forward.
				animation[animation.clip.name].speed *= -1;
				animation.Play();
				open = false;
			}
			changed = false;
		}
	}
}
