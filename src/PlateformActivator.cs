using UnityEngine;

public class PlateformActivator : ActivatorAction {

	// Use this for initialization
	void Start () {
        
	}

    /// <summary>
    /// Starts the MovingPlateform on the same object; one is required there.
    /// </summary>
    public override void Activated() {
        base.Activated();
        GetComponent<MovingPlateform>().activated = true;
    }
	
	// Update is called once per frame
	void Update () {
	}
}
