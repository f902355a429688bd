/*
 * Pairs a material with candidate clips. PlaySound spawns an object at the point carrying a
 * OncePlayer with a randomly chosen clip.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SurfaceSound 
{
	public Material TargetMaterial;
	public List<AudioClip> SoundsList;

	public void PlaySound(Vector3 pPosition)
	{
		GameObject newSound = new GameObject("ContactSoundPlayer");
		newSound.transform.position = pPosition;
		OncePlayer script = newSound.AddComponent<OncePlayer>();
		script.clipToPlay = SoundsList[Random.Range(0,SoundsList.Count)];
	}
}
