/*
 * When a ball stops touching this surface, it gets an impulse along its current velocity, scaled
 * by ForceAdded.
 */
using UnityEngine;

public class BouncySurface : MonoBehaviour 
{
	public float ForceAdded = 10;
	
	void OnCollisionExit(Collision collision)
	{
		ABall lBall = collision.gameObject.GetComponent<ABall>();
		if( lBall == null)
			return;
		
		lBall.rigidbody.AddForce(lBall.rigidbody.velocity*ForceAdded, ForceMode.Impulse);
	}
}
