/*
 * In-game options overlay. While present it pauses time, frees the cursor and disables the
 * PlayerController; OnDestroy undoes all three and saves the player's preferences. OnGUI edits
 * mouse sensitivity, axis inversion, the crosshair and quality directly on their owners. It also
 * lists the levels reached so far for loading and offers a return button and a two-step exit. F1,
 * the return button or a finished level load destroys the component.
 */
using UnityEngine;
using System.Collections;

public class OptionsScreen : MonoBehaviour
{
	public PlayerController mController;
	public GUIStyle mStyle;
	
	bool exitGame;
	
	//QUality
	public int currentQuality;
	private int nbQuality;
	
	//Level
	private bool levelLoading;
	private string[] mLevelLoadable;
	
	private bool inExitGame = false;
	
	void Start()
	{
		mController.enabled = false;
		Time.timeScale = 0;
		Screen.showCursor = true;
		Screen.lockCursor = false;
		
		levelLoading = false;
		// One entry per level reached plus the next one, capped at the scenes after the first
		// four. For example, mMaxLevel 2 with 10 scenes gives min(3, 6) = 3 entries.
		int lNbMaxLevel = Mathf.Min(mController.mMaxLevel + 1, Application.levelCount - 4);
		mLevelLoadable = new string[lNbMaxLevel];
		for( int i = 0; i < lNbMaxLevel; i++ )
		{
			mLevelLoadable[i] = "Level " + (i+1);
		}
		
		currentQuality = QualitySettings.GetQualityLevel();
		nbQuality = QualitySettings.names.Length;
		
		exitGame = false;
		inExitGame = false;
	}
	
	void OnDestroy()
	{
		Screen.showCursor = false;
		Screen.lockCursor = true;
		Time.timeScale = 1;
		
		mController.SavePref();
		
		mController.enabled = true;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if( Input.GetKeyDown(KeyCode.F1) )
		{
			Destroy(this);
		}
	}
	
	void OnGUI()
	{
		if( levelLoading )
			return;
		
		int lResultChangeQuality = -1;
		int lResultLevelChange = -1;
		bool lReturnGame = false;

		GUILayout.BeginArea(new Rect(200,100, Screen.width - 400, Screen.height - 200));
		GUILayout.BeginVertical("box");
		
		if( !inExitGame )
		{
			//	Mouse Sensitivity
			GUILayout.BeginHorizontal();
			GUILayout.Label("Mouse sensitivity : ", GUILayout.ExpandWidth(false));
			mController.MouseSensivity = GUILayout.HorizontalSlider(mController.MouseSensivity, 0, 1);
			GUILayout.EndHorizontal();
			
			//	Inverse axe
			GUILayout.BeginHorizontal();
			GUILayout.Label("Inverse Axe : ", GUILayout.ExpandWidth(false));
			mController.InverseAxis = GUILayout.Toggle(mController.InverseAxis, string.Empty);
			GUILayout.EndHorizontal();
			
			//	Crosshair, for a player that has one
			if( mController.CrossHair != null )
			{
				GUILayout.BeginHorizontal();
				GUILayout.Label("Crosshair : ", GUILayout.ExpandWidth(false));
				mController.CrossHair.active = GUILayout.Toggle(mController.CrossHair.active, string.Empty);
				GUILayout.EndHorizontal();
			}
			
			//	Quality
			GUILayout.Space(30);
			GUILayout.Label("Quality:");
			lResultChangeQuality = GUILayout.SelectionGrid(currentQuality, QualitySettings.names, 3);
			
			//	Level
			GUILayout.Space(40);
			GUILayout.Label("Load Level:");
			// Because -1 is passed in, no button starts selected, so any other result means a
			// click during this event.
			lResultLevelChange = GUILayout.SelectionGrid(lResultLevelChange, mLevelLoadable, 3);
			
			GUILayout.Space(40);
			lReturnGame = GUILayout.Button("Return to game");
			
			if( !Application.isWebPlayer
				&& !Application.isEditor)
				inExitGame = GUILayout.Button("Exit game");
		}
		else
		{
			GUILayout.Label ("Quit? Sure?");
			
			GUILayout.BeginHorizontal ();
			
			exitGame = GUILayout.Button ("Yes");
			// Clicking No sets this false and returns to the options; otherwise the prompt stays
			// up.
			inExitGame = !GUILayout.Button ("No");
			
			GUILayout.EndHorizontal ();
		}
		
		GUILayout.EndVertical();
		GUILayout.EndArea();
		
		if( exitGame == true )
		{
			mController.SavePref();
			Application.Quit();
		}
		
		if( lResultChangeQuality != -1 )
		{
			QualitySettings.SetQualityLevel(lResultChangeQuality, true);
			currentQuality = lResultChangeQuality;
		}
		
		if( lResultLevelChange != -1 )
		{
			// Grid entry i maps to scene i + 4, so entry 0, labelled Level 1, is scene 4.
			StartCoroutine(LoadLevel(lResultLevelChange + 4));
		}
		
		if( lReturnGame )
			Destroy(this);
	}
	
	private IEnumerator LoadLevel(int pLevel)
	{
		// Stops OnGUI from drawing or taking input while the scene loads.
		levelLoading = true;
		AsyncOperation lOp = Application.LoadLevelAsync(pLevel);
		yield return lOp;
		Destroy(this);
	}
}
