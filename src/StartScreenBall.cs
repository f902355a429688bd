/*
 * Animates the start screen from the time since start. Each frame the ball rotates, brightens from
 * black to white and moves from z 1 to z -0.5 as lColorTone climbs to 1 over TimeToWhite. The
 * title texts fade in over three seconds, and the audio starts after 3.8 s. One second past
 * TimeToWhite, LoadingLevel waits for level 1 to stream, fades the black veil to opaque, then
 * loads it.
 */
using UnityEngine;
using System.Collections;

public class StartScreenBall : MonoBehaviour {

	public MeshRenderer BallRenderer;
	public float TimeToWhite;
	public GUIText Team;
	public GUIText Sphere;
	public GUIText LoadingText;
	public GUITexture BlackVeil;

	private float mTimeSinceBeginning;
	private bool mHavePlayed;
	private bool mLoading;

	// Use this for initialization
	void Start () {
		mTimeSinceBeginning = 0;
		mHavePlayed = false;
		mLoading = false;
	}
	
	// Update is called once per frame
	void Update () {

		mTimeSinceBeginning += Time.deltaTime;

		// For example, with TimeToWhite 10, at 5 s the tone is 0.5, so the ball sits at z 0.25.
		float lColorTone = Mathf.Min(1,mTimeSinceBeginning/TimeToWhite);

		transform.RotateAround(Vector3.up, lColorTone* Time.deltaTime);

		if(mLoading)
			return;

		if(mTimeSinceBeginning < 3.0f)
		{
			Team.material.color = new Color(1.0f,1.0f,1.0f, (mTimeSinceBeginning/3.0f));
			Sphere.material.color = new Color(1.0f,1.0f,1.0f, (mTimeSinceBeginning/3.0f));
		}

		if(mTimeSinceBeginning > 3.8)
		{
			if(!mHavePlayed)
			{
				mHavePlayed = true;
				audio.Play();
			}
			audio.volume = mTimeSinceBeginning / TimeToWhite;
		}

		BallRenderer.material.SetColor("_diffusecolor", new Color(lColorTone,lColorTone,lColorTone,1));

		transform.position = Vector3.forward - (Vector3.forward*lColorTone*1.5f);

		if(mTimeSinceBeginning > TimeToWhite+1)
		{
			// LoadingLevel sets mLoading before its first yield, so the early return stops further
			// starts.
			StartCoroutine(LoadingLevel());
		}
		else if(mTimeSinceBeginning > TimeToWhite)
		{
			Team.material.color = new Color(1.0f,1.0f,1.0f, 1.0f - (mTimeSinceBeginning-TimeToWhite));
			Sphere.material.color = new Color(1.0f,1.0f,1.0f, 1.0f - (mTimeSinceBeginning-TimeToWhite));
			LoadingText.material.color = new Color(1.0f,1.0f,1.0f,mTimeSinceBeginning-TimeToWhite);
		}
	}

	private IEnumerator LoadingLevel()
	{
		LoadingText.material.color = Color.white;
		mLoading = true;
		while(!Application.CanStreamedLevelBeLoaded(1))
		{
			yield return new WaitForSeconds(0.1f);
			LoadingText.text = "Loading : "+(int)(Application.GetStreamProgressForLevel(1)*100.0f);
		}


		while(BlackVeil.color.a < 1.0f)
		{
			Color lCol = BlackVeil.color;
			lCol.a+=Time.deltaTime;
			BlackVeil.color = lCol;
			yield return null;
		}
		Application.LoadLevel(1);
	}

}
