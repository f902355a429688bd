/*
 * Moves a marker along a Trajectory's points in local space, one point about every 0.06 s. At each
 * point it faces the next one, keeps its roll and spins slowly about its forward axis. It idles
 * until SetTrajectory is called and destroys its GameObject on reaching the second-to-last point.
 */
using UnityEngine;

public class PreviewTrajectoryMover: MonoBehaviour {
	
	public GameObject mParticules;
	
	Trajectory mTrajectory;
	bool mSet;
	int mCurrentIndex;
	
	float mLastIndexIncrement;
	
	// Use this for initialization
	void Start () {
		mCurrentIndex = 0;
		mLastIndexIncrement = 0.0f;
	}
	
	// Update is called once per frame
	void Update () {
		
		if(mSet){
			if(mCurrentIndex >= mTrajectory.Size - 1){
				Destroy(gameObject);
				return;
			}
			
			var lPosFirst = mTrajectory.GetRaw(mCurrentIndex);
			var lPosSecond = mTrajectory.GetRaw(mCurrentIndex + 1);
			
			var lRot = transform.localEulerAngles;
			
			transform.localPosition = lPosFirst;

			if((lPosSecond - lPosFirst).normalized != Vector3.zero){
				transform.forward = (lPosSecond - lPosFirst).normalized;
			}
			// Setting forward rewrites all three angles; restoring the saved z keeps the
			// accumulated spin.
			transform.localEulerAngles = new Vector3(transform.localEulerAngles.x,transform.localEulerAngles.y, lRot.z );
			transform.RotateAroundLocal (Vector3.forward, 10.0f * Time.deltaTime);
			
			// With 50 points that is 49 steps, close to 3 s.
			if(Time.time - mLastIndexIncrement > 0.06f){
				mCurrentIndex++;
				mLastIndexIncrement  = Time.time;
			}
		}
	}
	
	public void SetTrajectory(Trajectory pTrajectory){
		mTrajectory = pTrajectory;
		mSet = true;
	}
}
