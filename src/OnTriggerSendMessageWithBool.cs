using UnityEngine;

public class OnTriggerSendMessageWithBool : MonoBehaviour
{
	//Attach to a trigger that should sendmessage to various game objects
	public string message;
	public bool argument;
	public bool deactivateOnTrigger = false;
	GameObject ownGameObject;

	void Awake()
	{
		ownGameObject = this.gameObject;
	}

	void OnTriggerEnter(Collider other)
	{
		other.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
		if (deactivateOnTrigger)
			ownGameObject.SetActiveRecursively(false);
	}
}
