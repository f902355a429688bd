using UnityEngine;
using System.Collections;

/// <summary>
/// Counts frames, then fades for one second of game time and destroys its own game object.
/// </summary>
public class FrameCountDeleter : MonoBehaviour {

	//nombre de frames à attendre avant de lancer le fadeOut puis la suppression
	public int nbFrameBeforeDeletion;
	//nombre de frames déjà passées depuis le début
	private int nbFrameSinceStart;

	//timer qu'on ajoute pour le fadeOut
	private float timeFadeOut;

	// Use this for initialization
	void Start () {
		timeFadeOut = 1.0f;
		nbFrameSinceStart = 0;
		StartCoroutine(FrameCounting());
	}
	
	// Update is called once per frame
	void Update () {

	}

	IEnumerator FrameCounting()
	{
		bool ok = true;
		do 
		{
			// Yielding before counting means zero or negative still waits one frame.
			yield return null;
			nbFrameSinceStart++;

			//on a fini, on lance le fadeOut
			if(nbFrameSinceStart >= nbFrameBeforeDeletion)
			{
				// The fade runs as a separate coroutine, so this loop stops here.
				StartCoroutine(FadeOut());
				ok = false;
			}
		} 
		while(ok);
	}

	IEnumerator FadeOut()
	{
		bool ok = true;

		do
		{
			yield return null;
			timeFadeOut-= Time.deltaTime;

			//on a fini, on destroy
			if(timeFadeOut <= 0.0f)
			{
				Destroy(gameObject);
				ok = false;
			}

		}
		while(ok);

	}
}
