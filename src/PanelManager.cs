/*
 * Shows one panel at a time from each of two lists and hides the rest. It blocks UI input through
 * uiCamera until the incoming panel's transition time has passed. Its coroutines also run the
 * delayed deactivations that Panel requests.
 */
using UnityEngine;
using System.Collections;

public class PanelManager : MonoBehaviour 
{
	public UICamera uiCamera;
	public Panel[] panels;
	public Panel[] backgroundPanels;

	void Awake ()
	{
		foreach(Panel p in panels)
			p.Initialize(this);
		
		foreach(Panel p in backgroundPanels)
			p.Initialize(this);
	}
	
	public void BringInPanel (int panelIndex)
	{
		uiCamera.enabled = false;
		float transitionTime = 0f;
		
		for(int i = 0; i < panels.Length; i++)
		{
			if(panelIndex == i)
			{
				if(!panels[i].isActive)
				{
					panels[i].SetPanelState(true);
					if(panels[i].transitionTime > transitionTime)
						transitionTime = panels[i].transitionTime;
				}
			}
			else
			{
				if(panels[i].isActive)
					panels[i].SetPanelState(false);
			}
		}
		
		// If the requested panel was already active, the delay stays zero and input is enabled
		// again at once.
		StartCoroutine(EnableInput(transitionTime));
	}
	
	/// <summary>
	/// Switches panels the same way as BringInPanel, but without blocking input.
	/// </summary>
	public void BringInBackground (int panelIndex)
	{
		for(int i = 0; i < backgroundPanels.Length; i++)
		{
			if(panelIndex == i)
			{
				if(!backgroundPanels[i].isActive)
					backgroundPanels[i].SetPanelState(true);
			}
			else
			{
				if(backgroundPanels[i].isActive)
					backgroundPanels[i].SetPanelState(false);
			}
		}
	}
	
	public IEnumerator DeactivatePanel (GameObject go, float delay)
	{
		// Real time is used so the wait does not depend on timeScale.
		float delayTime = Time.realtimeSinceStartup + delay;
		while(Time.realtimeSinceStartup < delayTime)
			yield return 0;
		NGUITools.SetActive(go, false);
	}
	
	public IEnumerator EnableInput (float delay)
	{
		float delayTime = Time.realtimeSinceStartup + delay;
		while(Time.realtimeSinceStartup < delayTime)
			yield return 0;
		uiCamera.enabled = true;
	}
}
