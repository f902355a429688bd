/*
 * Single persistent music source kept across scene loads. The instance getter builds a looping
 * AudioSource when needed, using the player's level music if a player exists. Awake keeps the
 * first copy it sees and destroys any later one.
 */
using UnityEngine;

public class MusiquePlayer : MonoBehaviour
{
	private static MusiquePlayer mInstance = null;
	public static MusiquePlayer instance
	{
		get
		{
			if( mInstance != null) return mInstance;
			
			GameObject lNewMusique = new GameObject("MUSIQUE");
			AudioSource lSource = lNewMusique.AddComponent<AudioSource>();
			lSource.volume = 0.5f;
			// Without a player the source is created with no clip.
			if( PlayerController.instance != null )
			{
				lNewMusique.audio.clip = PlayerController.instance.MusiqueLevel;
			}
			lNewMusique.audio.loop = true;
						
			mInstance = lNewMusique.AddComponent<MusiquePlayer>();
			Debug.Log("Create Singleton");
			Debug.Log(mInstance);
			return mInstance;
		}
	}
	
	void Awake()
	{
		if( mInstance != null )
		{
			Destroy(gameObject);
			return;
		}
		
		mInstance = this;
		DontDestroyOnLoad(gameObject);
		audio.loop = true;
		audio.Play();
	}
	
	void Update () 
	{
	}
}
