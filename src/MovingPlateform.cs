/*
 * Moves and rotates a platform toward each entry of Points in turn, waiting WaitTime at each. With
 * Loop it goes back and forth; without it, it stops at the last point. mVelocity exposes this
 * frame's displacement. A PlateformActivator on the same object leaves the platform inactive until
 * activated is set.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PlateformPoint
{
	public Transform Position;
	public float WaitTime;
}

public class MovingPlateform : MonoBehaviour 
{
	public float Speed;
	public bool Loop;
	public List<PlateformPoint> Points;
	
	[HideInInspector]public Vector3 mVelocity;
	
	private Transform mCurrentTarget;
	private int mCurrentIdx;
	/// <summary>
	/// +1 while walking forward through Points, -1 while walking back.
	/// </summary>
	private int currentMulti;
	private float mTimeSinceLastChange;
	public float RotateSpeed = 90.0f;
	
	[HideInInspector]public bool activated = true;
	
	void Start()
	{
		gameObject.layer = 8;

		if( Points.Count < 2 )
		{
			Debug.LogError("Pas assez de point sur la pateforme!");
			return;
		}
			
		activated = true;
		if( GetComponent<PlateformActivator>() != null )
			activated = false;
		
		// The platform starts by heading to point 1; point 0 is reached only on the way back.
		mCurrentIdx = 1;
		mCurrentTarget = Points[mCurrentIdx].Position;
		currentMulti = 1;
		mTimeSinceLastChange = 0;
	}

	void Update () 
	{
		if( !activated || Time.timeScale == 0) return;
		
		Vector3 lLast = transform.position;
		
		transform.position = Vector3.MoveTowards(transform.position, mCurrentTarget.position, Speed * Time.deltaTime);
	
		float step = RotateSpeed * Time.deltaTime;
		if( step != 0 )
			transform.rotation = Quaternion.RotateTowards(transform.rotation, mCurrentTarget.rotation, step);
		
		mVelocity = transform.position - lLast;
		
		// The wait timer starts only once both position and rotation match the target exactly.
		if( transform.position == mCurrentTarget.position && transform.rotation == mCurrentTarget.rotation )
		{
			mTimeSinceLastChange += Time.deltaTime;
			
			if( mTimeSinceLastChange > Points[mCurrentIdx].WaitTime )
			{
				mCurrentIdx = mCurrentIdx + 1 * currentMulti;
				
				if( mCurrentIdx == Points.Count )
				{
					if( !Loop )	{	activated = false; return;	}
					currentMulti = -1;
					// Stepping past the end turns back. With 3 points, index 3 becomes 1, so the
					// last point is not visited twice in a row.
					mCurrentIdx-=2;
				}
				else if( mCurrentIdx == -1 )
				{
					// At index -1 the walk turns forward again at 1, so point 0 is not stopped at
					// twice.
					currentMulti = 1;
					mCurrentIdx = 1;
				}
				
				mCurrentTarget = Points[mCurrentIdx].Position;
				mTimeSinceLastChange = 0;
			}
		}
	}
	
	void OnDrawGizmos()
	{
		for( int i = 1; i < Points.Count; i++ )
		{
			if( Points[i-1] == null || Points[i] == null )
				return;
			Gizmos.DrawLine(Points[i-1].Position.position, Points[i].Position.position);
		}
	}
}
