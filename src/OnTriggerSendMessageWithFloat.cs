using UnityEngine;

public class OnTriggerSendMessageWithFloat : MonoBehaviour
{
	//Attach to a trigger that should sendmessage to the object entering it
	public string message;
	public float argument;
	public bool deactivateOnTrigger = false;
	GameObject ownGameObject;

	void Awake()
	{
		ownGameObject = this.gameObject;
	}

	void OnTriggerEnter(Collider other)
	{
		other.SendMessage(message, argument);
		if (deactivateOnTrigger)
			ownGameObject.SetActiveRecursively(false);
	}
}
