/*
 * Stores timestamped positions in insertion order and reads them back in two ways. GetNextRaw
 * walks them one by one from a cursor that Restart rewinds, while GetNextPoint interpolates
 * between neighbours by accumulated time. Init clears the points and resets both read states, so
 * it must run before a new recording. GetRaw gives indexed access for drawing and returns zero for
 * an index at or past the end.
 */
using UnityEngine;
using System.Collections.Generic;

public class Trajectory {
	
	List<KeyValuePair<float, Vector3>> mPoints = new List<KeyValuePair<float, Vector3>>();
	
	float mReferenceTime;
	int mCurrentIndex;
	int mNextIndex;
	float mCurrentTime;
	
	public int Size{
		get{return mPoints.Count;}
	}
	
	public void Init(){
		mPoints = new List<KeyValuePair<float, Vector3>>();
		
		mReferenceTime = Time.time;
		mCurrentIndex = 0;
		mNextIndex = 1;
		mCurrentTime = 0.0f;
	}
	
	public void Restart(){
		mCurrentIndex = 0;
	}
	
	public void RegisterPoint(Vector3 pPoint, float pTime){
        // Points beyond 100000 are dropped silently.
        if(mPoints.Count < 100000)
        {
            mPoints.Add(new KeyValuePair<float, Vector3>(pTime, pPoint));
        }
	}
	
	public bool GetNextPoint(float pDeltaTime, out Vector3 poVector){
		bool lAdvanced = false;
		mCurrentTime += pDeltaTime;
		// Skip every point whose time has already passed; passing the last one ends reading with
		// false and a zero vector.
		while(mCurrentTime > mPoints[mNextIndex].Key){
			if(mNextIndex + 1 >= mPoints.Count){
				poVector = Vector3.zero;
				//drop
				return false;
			}
			lAdvanced = true;
			mNextIndex++;
		}
		// The fraction is the time elapsed since the current point over the gap to the next point.
		poVector = Vector3.Lerp(mPoints[mCurrentIndex].Value, mPoints[mNextIndex].Value, (mCurrentTime - mPoints[mCurrentIndex].Key) / (mPoints[mNextIndex].Key - mPoints[mCurrentIndex].Key));
		if(lAdvanced){
			mCurrentIndex = mNextIndex - 1;
		}
		return true;
	}
	
	public bool GetNextRaw(out Vector3 poVector, out float poTime){
		if(mCurrentIndex >= mPoints.Count){
			poVector = Vector3.zero;
			poTime = 0.0f;
			return false;
		}
		poVector = mPoints[mCurrentIndex].Value;
		poTime = mPoints[mCurrentIndex].Key;
		mCurrentIndex++;
		return true;
	}
	
	public Vector3 GetRaw(int i){
		if(i < mPoints.Count){
			return mPoints[i].Value;   
		}
		return Vector3.zero;
	}
}
