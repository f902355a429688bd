/*
 * Platform that flips between two orientations on each activation. It turns by Angle about
 * LocalRotationAxe around its own position, then back, with a sound for each direction.
 */
using UnityEngine;

public class RotatePlateform : ActivatorAction {
    public Vector3 LocalRotationAxe;
    public float Angle;
    public AudioClip ActivatingSound;
    public AudioClip DeactivatingSound;

    int mState;

	// Use this for initialization
	void Start () {
        mState = 0;
        // An AudioSource is added when missing, because Activated plays its sounds through audio.
        if(audio == null) {
            gameObject.AddComponent<AudioSource>();
        }
    }

    public override void Activated() {
        base.Activated();
        // mState toggles between 0 and 1, where 1 means the rotation is currently applied.
        mState = 1 - mState;
        if(mState == 1) {
            audio.PlayOneShot(ActivatingSound);
            // The axis is given in local space and converted to world space, so it follows the
            // platform's current orientation.
            transform.RotateAround(transform.position, transform.TransformDirection(LocalRotationAxe), Angle);
        }
        else {
            audio.PlayOneShot(DeactivatingSound);
            transform.RotateAround(transform.position, transform.TransformDirection(LocalRotationAxe), -Angle);
        }
    }

    // Update is called once per frame
    void Update () {
	}
}
