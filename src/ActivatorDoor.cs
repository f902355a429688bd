/*
 * Door that, once activated, slides two units up in local space at 0.1 units per frame until it
 * reaches its target.
 */
using UnityEngine;

public class ActivatorDoor : ActivatorAction {

    Vector3 mTargetPos;
    bool mMove;
    float mTimeActivated;

	// Use this for initialization
	void Start () {
        mMove = false;
    }

    public override void Activated() {
        base.Activated();
        // The target is measured from where the door stands now, so each activation adds two more
        // units of height.
        mTargetPos = transform.localPosition + new Vector3(0, 2, 0);
        mTimeActivated = 0;
        mMove = true;
    }
	
	// Update is called once per frame
	void Update () {
        if (isActivated && mMove) {
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, mTargetPos, 0.1f);
            // Exact equality holds because MoveTowards returns the target itself once it is within
            // reach.
            if (transform.localPosition == mTargetPos)
                mMove = false;
        }
	}
}
