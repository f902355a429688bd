/*
 * Target hit by a ball: the first ball collision switches it to its activated colours, calls
 * Activated on every listed ActivatorAction, and plays Sound. If TimeBeforeReactivation is
 * anything but -1, a coroutine later clears the activated state and restores the inactive colours,
 * so the target can be hit again. Otherwise it stays activated for good.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TargetActivator : MonoBehaviour {

    public List<ActivatorAction>    Targets;
    /// <summary>
    /// -1 means never rearm; any other value is the wait in seconds.
    /// </summary>
    public float                    TimeBeforeReactivation = -1f;
    public AudioClip                Sound;

    public Color                    ColorInactivated;
    public Color                    ColorActivated;

    public Color                    RimColorInactivated;
    public Color                    RimCOlorActivated;
    
    /// <summary>
    /// Blocks a second activation while set; it is protected so TriggerActivator can share it.
    /// </summary>
    protected bool                  mActivated;

	// Use this for initialization
	void Start () {
        mActivated = false;
        if(renderer != null) {
            renderer.material.color = ColorInactivated;
            renderer.material.SetColor("_RimColor", RimColorInactivated);
        }
    }

    void OnCollisionEnter(Collision collision) {
        if(!mActivated)
        {
            // Collisions with objects that have no ABall are ignored and leave the target armed.
            ABall aball = collision.gameObject.GetComponent<ABall>();
            if(aball == null) {
                return;
            }

            // Only a ball's hit switches the colour.
            if(renderer != null) {
                renderer.material.color = ColorActivated;
                renderer.material.SetColor("_RimColor", RimCOlorActivated);
            }

            mActivated = true;

            foreach(var target in Targets) {
                target.Activated();
            }
            audio.PlayOneShot(Sound);

            if(TimeBeforeReactivation != -1) {
                StartCoroutine(BeforeReactivation(TimeBeforeReactivation));
            }
        }
    }

    public IEnumerator BeforeReactivation(float pSeconds) {
        yield return new WaitForSeconds(pSeconds);
        // Clearing the flag rearms the target, but targets already activated are not reversed.
        mActivated = false;
        if(renderer != null) {
            renderer.material.color = ColorInactivated;
            renderer.material.SetColor("_RimColor", RimColorInactivated);
        }
    }
}
