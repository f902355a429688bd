/*
 * Debug overlay that pauses time, frees the cursor and lists every scene as a button. Picking a
 * scene loads it, and F12 or a pick removes the overlay. Its OnDestroy then restores the pause,
 * the cursor and player control.
 */
using UnityEngine;

public class DevScreen : MonoBehaviour
{
	public PlayerController mController;
	public GUIStyle mStyle;
	
	//Level
	private int selected;
	public string[] levels;
	
	void Start()
	{
		mController.enabled = false;
		Time.timeScale = 0;
		Screen.showCursor = true;
		Screen.lockCursor = false;
		
		selected = -1;
		levels = new string[Application.levelCount];
		for( int i = 0; i < Application.levelCount; i++ )
		{
			levels[i] = "Level " + i;
		}
	}
	
	void OnDestroy()
	{
		Screen.showCursor = false;
		Screen.lockCursor = true;
		Time.timeScale = 1;
		mController.enabled = true;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if( Input.GetKeyDown(KeyCode.F12) )
		{
			Destroy(this);
		}
	}
	
	void OnGUI()
	{
		GUILayout.BeginVertical("niveau");
		// Because selected is -1 beforehand, the grid returns -1 until a button is clicked.
		selected = GUILayout.SelectionGrid (selected, levels, 3);
		GUILayout.EndVertical();
		
		if( selected != -1)
		{
			Application.LoadLevel(selected);
			selected = -1;
			Destroy(this);
		}
	}
}
