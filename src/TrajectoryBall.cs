/*
 * A ball that records its flight and can later fly its thrower along that path. While it is
 * spawned and EffectEnable is on, Update stores the ball's position each frame in the thrower's
 * local frame as captured at launch, and it sends the ball back after LimitTime seconds. Once the
 * ball is unspawned, the path is shown under a "Preview" object on the thrower: a particle line, a
 * marker that travels the path and a decal where the path first meets geometry. ApplyEffect starts
 * PlayTrajectory, which steers the thrower toward each stored point in turn, and CleanUp hands
 * control back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TrajectoryBall : ABall{
    public GameObject mPrefabParticulePreview;
    public GameObject MeshObj;

    public Material mLineMaterial;
    public Material mBallToLineMat;

    public GameObject mDecalPortal;

	public float Distance;
	public float FadeFactor;
	public float LimitTime;

	public List<AudioClip> FlyingSound;
	public AudioClip OffTrajectory;
	
	float mUpdateTimer = 0.0f;

	Trajectory mTrajectory = new Trajectory();
	
    /// <summary>
    /// The thrower's world-to-local matrix at launch, so points are relative to where the throw
    /// started and can be replayed from wherever the thrower later stands.
    /// </summary>
    Matrix4x4 mReferenceWorldToLocal;
    bool mPreviewCreated = false;

	float mTimeRef;

	GameObject mTrajectoryPreview;
	/// <summary>
	/// Allows one playback per landing: cleared when a playback starts, and set again in Update
	/// while no playback runs and the thrower is grounded.
	/// </summary>
	bool mEffectUsable = true;
	
	/// <summary>
	/// The setter calls TogglePreview, which does nothing before the first Spawned has made the
	/// preview.
	/// </summary>
	public bool enableTrajectory{
		get{ return mEnableTrajectory; }
		set{ TogglePreview(value); }
	}
	
	//true is on, false is off
	bool mEnableTrajectory = false;
	
	float mLastTimePreviewSpawned;

    GameObject mLineToBallGO;

    GameObject mInstantiateDecal;

	// Use this for initialization
	void Start () {
        // The decal lives unparented in the world and stays hidden until a path segment hits
        // something.
        mInstantiateDecal = Instantiate(mDecalPortal) as GameObject;
        mInstantiateDecal.transform.parent = null;
        mInstantiateDecal.SetActiveRecursively(false);

        mIsLaunchable = true;
	}
	
	public override void Spawned(PlayerController pCaller, Vector3 pLaunchVector){
		base.Spawned(pCaller, pLaunchVector);
        transform.localEulerAngles = Vector3.zero;

		// A respawn clears the old line and marker; Destroy takes effect at the end of the frame.
		if(mTrajectoryPreview != null){
			foreach(Transform lGo in mTrajectoryPreview.transform){
				Destroy(lGo.gameObject);
			}
		} else {
			mTrajectoryPreview = new GameObject("Preview");
			mTrajectoryPreview.transform.parent = mCreator.transform;
			mTrajectoryPreview.transform.localPosition = Vector3.zero;
			mTrajectoryPreview.transform.localRotation = Quaternion.identity;
		}

		//initialisation of ball's force
        mForceToApply = pLaunchVector;
        mHaveForceToApply = true;

        //save reference to be used during path calcul
        mReferenceWorldToLocal = mCreator.transform.worldToLocalMatrix;
        
        //reset trajectory
        mTrajectory.Init();
		
		// Recorded times are seconds since this launch.
		mTimeRef = Time.time;

        // A fresh line object is made on each spawn and starts hidden.
        if(mLineToBallGO != null){
            Destroy(mLineToBallGO);
        }
        mLineToBallGO = new GameObject("LineToBall");
        mLineToBallGO.AddComponent<MeshFilter>();
        mLineToBallGO.AddComponent<MeshRenderer>().material = mBallToLineMat;
        mLineToBallGO.active = false;

        // Lets Update build a new travelling marker after the next unspawn.
        mPreviewCreated = false;
	}

    public override void ApplyEffect(){
		// Nothing has been recorded, so there is nothing to play.
		if(mTrajectory.Size == 0){
			return;
		}
		
		if(!mEffectIsActive && mEffectUsable){
			mEffectIsActive = true;
			mEffectUsable = false;
			
			//remove trajectory preview from ball
			if(mTrajectoryPreview != null){
				// Detached so the shown path stays where it is in the world while the thrower
				// moves along it.
				mTrajectoryPreview.transform.parent = null;
			}
			
			//play the recorded trajectory
			StartCoroutine(PlayTrajectory());
		}

    }
    
    public override void Unspawned(){
        // A ball never thrown has no creator, path or preview yet: there is nothing to recall.
        if(mCreator == null){
            return;
        }
        base.Unspawned();

        // The particle line is built here; the travelling marker comes from Update once the ball
        // is no longer spawned.
        CreateLinePreview();
		
		//Prevent immediate repawn of preview after coming back to ball
		mLastTimePreviewSpawned = 0.0f;
		
		// Returns to the thrower's attach point over 1 s through the base GoTo.
		GoTo(mCreator.BallAttachPoint, 1.0f);
    }

    public override void ImmediateDeletion(){
        Destroy(gameObject);
    }

    // Update is called once per frame
    public override void Update(){
        base.Update();
		// Cleared after base.Update, so collisions allow at most one surface sound between two
		// Updates.
		mSoundThisFrame = false;
        // Unlike the base check, this runs even when the ball is not spawned.
        if(transform.position.y < -100.0f){
            GoBack();
        }
        //To compute ball trajetory
        mUpdateTimer += Time.deltaTime;
        
		if(!mEffectIsActive){
            
			if(mCreator != null && mCreator.mController.isGrounded){
				mEffectUsable = true;
			}
			
			if(!EffectEnable){
				return;
			}
			
			// Skips recording while time is stopped.
			if(mIsSpawned && Time.timeScale > 0){
                Vector3 lNewLocalPos = mReferenceWorldToLocal.MultiplyPoint(transform.position);
				mTrajectory.RegisterPoint(lNewLocalPos, Time.time - mTimeRef);
				
				if(Time.time - mTimeRef > LimitTime){
					GoBack();
				}
			}
		}  
        
        // After an unspawn with a recorded path: build the marker once, keep the ball on its
        // attach point and place the decal.
        if(!mIsSpawned && mTrajectory.Size != 0){
            if(!mPreviewCreated){
                CreatePreview();
                TogglePreview(true);
            }
            
            if(transform.parent != null){
                transform.localPosition = Vector3.zero;
            }

            mInstantiateDecal.SetActiveRecursively(false);
            int lSize = mTrajectory.Size;

            // Every layer except 9 and 10.
            int lLayerMask = ~((1 << 9) | (1 << 10));
            RaycastHit hit = new RaycastHit();

            // Each test spans two steps, from point i-2 to point i, mapped through the thrower's
            // current transform, and the first hit wins; with 3 points a single ray runs from
            // point 0 to point 2.
            for (int i = 2; i < lSize; i++)
            {
                Vector3 lBefore = mCreator.transform.TransformPoint(mTrajectory.GetRaw(i - 2));
                Vector3 lAfter = mCreator.transform.TransformPoint(mTrajectory.GetRaw(i));

                Vector3 lAxis = lAfter - lBefore;

                if (Physics.Raycast(new Ray(lBefore, lAxis), out hit, lAxis.magnitude, lLayerMask))
                {
                    // Pushed 0.001 along the normal so it sits just off the surface, facing out of
                    // it.
                    mInstantiateDecal.transform.position = hit.point + (hit.normal * 0.001f);
                    mInstantiateDecal.transform.rotation = Quaternion.LookRotation(hit.normal);
                    mInstantiateDecal.SetActiveRecursively(true);
                    break;
                }
            }

            LineToBallCompute();
        }
    }

    void LineToBallCompute(){
        mLineToBallGO.GetComponent<MeshFilter>().mesh = null;
    }
    
    public override void ResetBall(){
        if(mCreator == null){
            return;
        }
        // CleanUp comes first, so a running playback loop sees IsExternVelocityAffected false and
        // stops.
        CleanUp();
		if(mTrajectoryPreview != null){
			foreach(Transform child in mTrajectoryPreview.transform){
				Destroy(child.gameObject);
			}
		}
        mTrajectory.Init();
        mLineToBallGO.active = false;
        mInstantiateDecal.SetActiveRecursively(false);
    }

    void FixedUpdate(){
        // The launch vector is applied once, on the first physics step after Spawned, together
        // with a random spin.
        if(mHaveForceToApply){
            rigidbody.AddForce(mForceToApply);
            rigidbody.AddRelativeTorque(Random.insideUnitSphere * 10.0f);
            mHaveForceToApply = false;
        }
    }
	
	void TogglePreview(bool pValue){
		// Before the first Spawned there is no preview or line object to switch.
		if(mTrajectoryPreview == null){
			return;
		}
		mEnableTrajectory = pValue;
		mTrajectoryPreview.SetActiveRecursively(pValue);
        mLineToBallGO.active = pValue;
	}
    
    void CreateLinePreview(){
        GameObject lNewLineGo = new GameObject("LinePreview");
        
        lNewLineGo.transform.parent = mTrajectoryPreview.transform;
        lNewLineGo.transform.localPosition = Vector3.zero;
        lNewLineGo.transform.localRotation = Quaternion.identity;
        
        ParticleSystem lPs = lNewLineGo.AddComponent< ParticleSystem >();
        
        lPs.renderer.material = mLineMaterial;
        lPs.renderer.castShadows = false;
        lPs.renderer.receiveShadows = false;
        
        // Paused so it does not simulate on its own; ParticulePreviewScript supplies the particles
        // from the shared Trajectory.
        lPs.Pause();
        
        lNewLineGo.AddComponent<ParticulePreviewScript>().mTrajectory = mTrajectory;
    }
    
    void CreatePreview(){
        GameObject lMarker = Instantiate(mPrefabParticulePreview) as GameObject;
        lMarker.transform.parent = mTrajectoryPreview.transform;
        // The marker reads this same Trajectory instance, so clearing or re-recording it changes
        // what the marker walks.
        lMarker.GetComponent<PreviewTrajectoryMover>().SetTrajectory(mTrajectory);
        mPreviewCreated = true;
    }
	
	public void DeleteTrajectory(){
		if(mTrajectory != null){
			mTrajectory.Init();	
		}
	}
	
	IEnumerator PlayTrajectory(){
		// During the flight the thrower loses input and gravity and follows mExternVelocity;
		// CleanUp reverses all three.
		mCreator.IsControlable = false;
		mCreator.IsGravityAffected = false;
		mCreator.IsExternVelocityAffected = true;
		
		// Rewinds the raw cursor so GetNextRaw starts from the first point.
		mTrajectory.Restart();
		
		//To simulate player controller update
		mUpdateTimer = 0.0f;
		
		Vector3 lPos = Vector3.zero;
		float lTime = 0.0f;
		float lTimer = 0.0f;
		
		// Captured once, so the path is replayed relative to where the thrower stands when the
		// effect starts.
		Matrix4x4 lNewLocalToWorld = mCreator.transform.localToWorldMatrix;

		mCreator.FlyingSource.audio.clip = FlyingSound[Random.Range(0, FlyingSound.Count)];
		mCreator.FlyingSource.audio.volume = 0.4f;
		mCreator.FlyingSource.audio.pitch = 0.9f;
		mCreator.FlyingSource.audio.Play();

		// Runs while points remain, the trajectory input is held and nothing else has switched
		// external velocity off.
		while(mTrajectory.GetNextRaw(out lPos, out lTime) && mCreator.isTrajectoryPressed && mCreator.IsExternVelocityAffected){
			// Points older than the elapsed flight time are skipped without waiting a frame, so
			// slow frames catch up instead of lagging.
			if(lTime < lTimer){
			} else {
				// Velocity toward the point lifted 1 unit, recomputed each frame from the
				// thrower's current position.
				Vector3 lVector = (lNewLocalToWorld.MultiplyPoint(lPos) + Vector3.up) - mCreator.transform.position;
                mCreator.mExternVelocity = lVector;
                
                // Pitch stays within 0.95 to 1.0: a point 0.1 above the first gives 0.95 + 0.1 / 3
                // * 0.95 ≈ 0.98, and any point at or below the start gives 0.95.
                mCreator.FlyingSource.audio.pitch = Mathf.Max(0.95f, Mathf.Min(1.0f, 0.95f + (lNewLocalToWorld.MultiplyPoint(lPos).y - lNewLocalToWorld.MultiplyPoint(mTrajectory.GetRaw(0)).y) / 3.0f * 0.95f));
                
				yield return 0;
				lTimer += Time.deltaTime;
			}
		}

		// Leaving early carries momentum toward the next point. When the path has run out, inertia
		// is taken from the second-to-last point toward the player instead. A flight ended elsewhere
		// (a reset or a respawn) carries none.
		if(mCreator.IsExternVelocityAffected && mTrajectory.GetNextRaw(out lPos, out lTime)){
			mCreator.mInertia = lNewLocalToWorld.MultiplyPoint(lPos) + Vector3.up - mCreator.transform.position;
		} else if(mCreator.IsExternVelocityAffected) {
			mCreator.mInertia = mCreator.transform.position - (lNewLocalToWorld.MultiplyPoint(mTrajectory.GetRaw(mTrajectory.Size - 2)) + Vector3.up);
		}

		// Fades out the flying sound, then releases the thrower.
		StartCoroutine(SoundFadeOut());
		CleanUp();
	}
	
	IEnumerator SoundFadeIn(){
		// Raises the flying source's volume by FadeFactor per second while the thrower's own audio
		// is below 0.5 and is playing one of the FlyingSound clips.
		while(mCreator.audio.volume < 0.5f && FlyingSound.Contains(mCreator.audio.clip)){
			mCreator.FlyingSource.audio.volume += FadeFactor * Time.deltaTime;
			yield return null;
		}
	}
	
	IEnumerator SoundFadeOut(){
		// From the 0.4 set at takeoff, this takes about 0.8 s.
		while(mCreator.FlyingSource.audio.volume > 0.00f){
			mCreator.FlyingSource.audio.volume -= 0.5f * Time.deltaTime;
			yield return 0;
		}
		if(FlyingSound.Contains(mCreator.audio.clip)){
			mCreator.audio.Stop();
		}
	}
	
	void CleanUp(){
		// Clearing IsExternVelocityAffected also ends a running PlayTrajectory loop at its next
		// check.
		mCreator.IsControlable = true;
		mCreator.IsGravityAffected = true;
		mCreator.IsExternVelocityAffected = false;
		
		mEffectIsActive = false;
		
		if(mTrajectoryPreview != null){
			// Puts the preview back under the thrower at its origin, undoing the detach in
			// ApplyEffect.
			mTrajectoryPreview.transform.parent = mCreator.transform;
			mTrajectoryPreview.transform.localPosition = Vector3.zero;
			mTrajectoryPreview.transform.localRotation = Quaternion.identity;
		}
	}
}
