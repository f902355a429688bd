/*
 * When an object on layer 12 enters, sends the message named by Function up the hierarchy.
 */
using UnityEngine;

public class MessageTrigger : MonoBehaviour 
{
	public string Function;
	
	private void OnTriggerEnter(Collider pOther)
	{
		if( pOther.gameObject.layer == 12)
		{
			SendMessageUpwards(Function);
		}
	}
}
