using UnityEngine;

public class SpawnPoint : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnTriggerEnter(Collider other)
	{
		PlayerController lPlayer = other.GetComponent<PlayerController>();
		if(lPlayer != null)
		{
			// The last spawn point touched replaces the previous one, whatever its distance.
			lPlayer.SpawnClosest = this;
		}
	}
}
