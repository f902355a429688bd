/*
 * Base for scene reactions fired by activators; Activated sets isActivated, so overrides should
 * call base first.
 */
using UnityEngine;

public abstract class ActivatorAction : MonoBehaviour {
    public virtual void Activated() {
        isActivated = true;
    }

    public bool isActivated;
}
