/*
 * Pushes layer 12 objects in the trigger back along forward at 3 units per second.
 */
using UnityEngine;

public class GrilleSlide : MonoBehaviour {

	void OnTriggerStay(Collider other) {
		if(other.gameObject.layer == 12)
		{
			other.transform.position -= transform.forward * Time.deltaTime * 3;
		}
	}

}
