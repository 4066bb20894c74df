/*
 * While a game runs, reads steering and one button each frame after updates, and pushes them to
 * every InputReciever. In the editor these come from the Horizontal axis and the Jump button; on
 * devices they come from tilt and the first touch. The start, stop and dead messages switch
 * forwarding on and off.
 */
using UnityEngine;

public class InputHandler : MonoBehaviour 
{
	public InputReciever[] inputRecievers;
	
	public float accelerometerThreshold = 0.2f;
	public float iPhoneInputAccelerationFactor;
	public float iPadInputAccelerationFactor;
	
	public Transform referenceTransform;
	
	private float inputAccelerationFactor;
	private bool inputActive;
	private bool suppressNextButtonUp;
	private bool touchInputActive = true;
	
	private void Awake ()
	{
		inputAccelerationFactor = iPhoneInputAccelerationFactor;	
	}
	
	private void LateUpdate ()
	{
		if(!inputActive)
			return;
		
		if(Application.isEditor)
		{
			Vector3 handleVector = new Vector3(Input.GetAxis("Horizontal"), 0f, 0f);
			bool buttonPressed = Input.GetButton("Jump");
			bool buttonUp = Input.GetButtonUp("Jump");

			foreach(InputReciever i in inputRecievers)
			{
				i.SetInputVector(handleVector);
				i.SetButtonPressed(buttonPressed);
				
				if(buttonUp)
					i.ButtonRelease();
			}
		}
		else
		{
			Vector3 handleVector = Vector3.zero;
			
			// The y tilt is negated for LandscapeLeft but not for LandscapeRight, then scaled and
			// clamped to -1..1. For example, y 0.3 with a factor of 2 in LandscapeRight gives 0.6.
			// Any other orientation leaves zero.
			if(Screen.orientation == ScreenOrientation.LandscapeLeft)
				handleVector = new Vector3(Mathf.Clamp(-Input.acceleration.y * inputAccelerationFactor, - 1f, 1f), 0f, 0f);
			
			if(Screen.orientation == ScreenOrientation.LandscapeRight)
				handleVector = new Vector3(Mathf.Clamp(Input.acceleration.y * inputAccelerationFactor, - 1f, 1f), 0f, 0f);
			
			bool buttonPressed = Input.GetMouseButton(0);
			bool buttonUp = Input.GetMouseButtonUp(0);
			
			if(!touchInputActive)
				buttonPressed = false;
			
			// A pending suppression drops a single release and is then cleared, so only the next
			// release is swallowed.
			if(suppressNextButtonUp)
			{
				buttonUp = false;
				suppressNextButtonUp = false;
			}

			foreach(InputReciever i in inputRecievers)
			{
				// Tilt at or below accelerometerThreshold counts as none; with 0.2, an x of 0.15
				// sends zero.
				if(Mathf.Abs(handleVector.x) > accelerometerThreshold)
					i.SetInputVector(handleVector);
				else
					i.SetInputVector(Vector3.zero);
				
				i.SetButtonPressed(buttonPressed);
				
				if(buttonUp)
					i.ButtonRelease();
			}
		}
	}
	
	void DoStartGame ()
	{
		foreach(InputReciever i in inputRecievers)
		{
			i.SetInputVector(Vector3.zero);
			i.SetButtonPressed(false);
		}
		
		inputActive = true;
	}
	
	void DoStopGame ()
	{
		foreach(InputReciever i in inputRecievers)
		{
			i.SetInputVector(Vector3.zero);
			i.SetButtonPressed(false);
		}
	}
	
	void DoDead ()
	{
		inputActive = false;
	}
	
	private void EnableTouchInput ()
	{
		touchInputActive = true;
	}
	
	private void DisableTouchInput ()
	{
		touchInputActive = false;
	}
	
	private void SuppressButtonUp ()
	{
		suppressNextButtonUp = true;
	}
}
