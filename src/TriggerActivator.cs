/*
 * Trigger version of TargetActivator: anything on layer 12 entering activates the targets, with
 * the same rearm delay but no colour change or sound.
 */
using UnityEngine;

public class TriggerActivator : TargetActivator {
    /// <summary>
    /// Replaces the inherited collision reaction so only trigger entries count.
    /// </summary>
    void OnCollisionEnter(Collision coll) {
        return;
    }

    void OnTriggerEnter(Collider other) {
        if (!mActivated && other.gameObject.layer == 12)
        {
            mActivated = true;

            foreach (var target in Targets)
            {
                target.Activated();
            }

            if(TimeBeforeReactivation != -1) {
                StartCoroutine(BeforeReactivation(TimeBeforeReactivation));
            }
        }
    }
}
