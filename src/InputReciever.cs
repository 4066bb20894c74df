/*
 * Base receiver that stores the latest steering vector and button state for subclasses. Its swipe
 * and release hooks do nothing unless overridden.
 */
using UnityEngine;

public class InputReciever : MonoBehaviour 
{
	protected Vector3 inputVector = Vector3.zero;
	protected bool buttonIsPressed;
	
	public virtual void SetInputVector (Vector3 targetInputVector)
	{
		inputVector = targetInputVector;
	}
	
	public virtual void SetButtonPressed (bool buttonState)
	{
		buttonIsPressed = buttonState;
	}
	
	public virtual void SwipeUp ()
	{
		
	}
	
	public virtual void SwipeDown ()
	{
		
	}
	
	public virtual void ButtonRelease ()
	{
		
	}
}
