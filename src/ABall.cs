/*
 * Base behaviour for a throwable ball. Spawned arms it with its thrower and enables its collider,
 * and Unspawned turns the collider off. GoTo, driven by Update, carries the ball back to a target
 * transform over a set time and then parents it there. Subclasses supply ApplyEffect,
 * ImmediateDeletion and ResetBall, and GoBack asks the creator to recall the ball. On each
 * collision a surface sound is chosen by matching material names against SurfacesSounds, and
 * mSoundThisFrame holds it to one sound until a subclass clears the flag.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class ABall : MonoBehaviour {
    public  List<SurfaceSound> SurfacesSounds;

    public bool EffectEnable;

    protected float TimeOut;

    protected PlayerController mCreator;
    /// <summary>
    /// True between Spawned and Unspawned; only then does Update recall a ball that has fallen
    /// below y = -1000.
    /// </summary>
    protected bool mIsSpawned;

    protected bool mHaveForceToApply;
    protected Vector3 mForceToApply;

    protected Transform mTarget;

    protected float mTimeToTarget;
    protected float mCurrentTimeTarget;
    /// <summary>
    /// mHaveTarget, mTimeToTarget and mCurrentTimeTarget make up the return move set by GoTo;
    /// Update clears mHaveTarget once the time runs out.
    /// </summary>
    protected bool mHaveTarget;

	[HideInInspector]
	public bool mIsLaunchable = true;

	protected bool mEffectIsActive;

    /// <summary>
    /// Set when a collision plays a sound, after which OnCollisionEnter plays nothing more; nothing
    /// in this class clears it, TrajectoryBall.Update does.
    /// </summary>
    protected bool mSoundThisFrame;

    public virtual void Spawned(PlayerController pCaller, Vector3 pLaunchVector){
        mIsSpawned = true;
        mHaveTarget = false;
        mCurrentTimeTarget = 0.0f;
        mTimeToTarget = 0.0f;
        mCreator = pCaller;
		mEffectIsActive = false;
        collider.enabled = true;
		// The ball cannot be launched again until the return move brings it within 1 unit of its
		// target or finishes.
		mIsLaunchable = false;
    }

    public virtual void Unspawned(){
        mIsSpawned = false;
		collider.enabled = false;
    }

    public void GoTo(Transform pTarget, float pTime){
        mTarget = pTarget;
        mTimeToTarget = pTime;
        mCurrentTimeTarget = 0.0f;
        mHaveTarget = true;
    }

    public void GoBack(){
        mCreator.RecallBall();
    }

    public abstract void ApplyEffect();

    public abstract void ImmediateDeletion();

    public abstract void ResetBall();

    public virtual void OnCollisionEnter(Collision collision){

        if(mSoundThisFrame){
            return;
        }

        // An object without a renderer is looked up on layer 26 instead: a ray from the ball back
        // along the first contact normal, at most 7 units long, must reach a mesh there that
        // carries a MeshCollider and a renderer.
        if(!collision.gameObject.renderer){
            Ray toHit = new Ray(transform.position, -collision.contacts[0].normal);
            RaycastHit hit = new RaycastHit();    
            
            if(Physics.Raycast(toHit, out hit, 7.0f, 1 << 26)){
                Mesh mesh = hit.collider.GetComponent<MeshCollider>().sharedMesh;
                    
                int subMeshes = mesh.subMeshCount;
                int index = -1;
                
                int[] meshTriangles = mesh.triangles;
                int[] triangles = null;

                // Find which submesh holds the hit triangle by comparing its three vertex indices;
                // for triangleIndex 5 those are mesh.triangles[15], [16] and [17]. The submesh
                // index also indexes the renderer material drawn on it.
                for(int i = 0; i < subMeshes; ++i){
                    triangles = mesh.GetTriangles(i);          
                    for(int t = 0; t < triangles.Length / 3; ++t){
                        
                        if(triangles[t * 3 + 0] == meshTriangles[hit.triangleIndex * 3 + 0] &&
                           triangles[t * 3 + 1] == meshTriangles[hit.triangleIndex * 3 + 1] && 
                           triangles[t * 3 + 2] == meshTriangles[hit.triangleIndex * 3 + 2]){
                           index = i;
                            break;
                        }
                    }
                    if(index != -1){
                        break;
                    }
                }
                
                // No submesh matched, so no sound is played.
                if(index == -1){
                    return;
                }
                
                for (int i = 0; i < SurfacesSounds.Count; i++){
                    if (hit.collider.renderer.materials[index] == null || SurfacesSounds[i] == null || SurfacesSounds[i].TargetMaterial == null){
                        continue;
                    }
                
                    // Contains rather than equality, so a material whose name extends the
                    // target's, such as a runtime instance copy, still matches; the first matching
                    // entry in list order wins.
                    if (hit.collider.renderer.materials[index].name.Contains(SurfacesSounds[i].TargetMaterial.name)){
                        mSoundThisFrame = true;
                        SurfacesSounds[i].PlaySound(transform.position);
                        return;
                    }
                }
            }
        } else {
            // With a renderer, every material of the hit object is tried against each
            // SurfaceSound, in list order.
            for (int i = 0; i < SurfacesSounds.Count; i++){
                for (int j = 0; j < collision.gameObject.renderer.materials.Length; j++){
                    if (collision.gameObject.renderer.materials[j] == null || SurfacesSounds[i].TargetMaterial == null){
                        continue;
                    }
                
                    if (collision.gameObject.renderer.materials[j].name.Contains(SurfacesSounds[i].TargetMaterial.name)){
                        mSoundThisFrame = true;
                        SurfacesSounds[i].PlaySound(transform.position);
                        return;
                    }
                }
            }
        }
    }

    public virtual void Update(){

        // While parented to the return target, the ball is held at the parent's origin.
        if(transform.parent != null){
            transform.localPosition = Vector3.zero;
        }
        if(mIsSpawned){
            if(transform.position.y < -1000.0f){
                GoBack();
            }
        }
        if(mHaveTarget){
            mCurrentTimeTarget += Time.deltaTime;
            if((mTarget.position - transform.position).sqrMagnitude <= 1.0f){
                mIsLaunchable = true;
            }
            // When time runs out, the ball is parented to the target and becomes launchable
            // whether or not it got close.
            if(mCurrentTimeTarget >= mTimeToTarget){
                transform.parent = mTarget;
                transform.localPosition = Vector3.zero;
                mIsLaunchable = true;
                mHaveTarget = false;
            }
            // Lerp starts from the current position each frame with t = elapsed / total, so the
            // ball eases in: with pTime 1, the frame at 0.5 s covers half the remaining gap, and
            // the target is reached once t hits 1, because Lerp clamps t.
            transform.position = Vector3.Lerp(transform.position, mTarget.position, mCurrentTimeTarget / mTimeToTarget);
        }
    }
}
