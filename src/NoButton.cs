/*
 * Cancels the new-game prompt by showing Menu again and hiding Confirmation.
 */
using UnityEngine;

public class NoButton : MonoBehaviour 
{
	public GameObject Menu;
	public GameObject Confirmation;
		
	void OnMouseUpAsButton ()
	{
		Menu.SetActiveRecursively(true);
		Confirmation.SetActiveRecursively(false);
	}
}
