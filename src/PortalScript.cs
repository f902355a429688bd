using UnityEngine;

public class PortalScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnTriggerEnter(Collider other)
	{
		// Only objects carrying PlayerController are reset; anything else passes through.
		PlayerController lPlayer = other.gameObject.GetComponent<PlayerController>();
		if(lPlayer != null)
		{
			lPlayer.ResetBall();
		}
	}
}
