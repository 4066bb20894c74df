/*
 * Describes a serializable UI panel. SetPanelState plays every UITweener on its targets forward to
 * show the panel or backward to hide it. When hiding, it asks PanelManager to switch each target
 * off after that target's longest tween. Initialize must be called first so the manager is set.
 */
using UnityEngine;

[System.Serializable]
public class Panel
{
	public GameObject[] tweenTargets;
	public bool includeChildren = false;
	
	public bool isActive {get; private set;}
	public float transitionTime = 0.5f;
	
	public bool callEventOnForward = false;
	public GameObject eventReceiver;
	public string callWhenFinished;
	
	public UITweener.OnFinished onFinished;
	private UITweener[] mTweens;
	private PanelManager panelManager;
	
	public void Initialize (PanelManager manager)
	{
		panelManager = manager;
	}
	
	public void SetPanelState (bool state)
	{
		isActive = state;
		
		foreach (GameObject go in tweenTargets)
		{
			// Targets are switched on first, so their tweeners are found and played even when
			// hiding.
			if (!NGUITools.GetActive(go))
				NGUITools.SetActive(go, true);
			
			mTweens = includeChildren ? go.GetComponentsInChildren<UITweener>() : go.GetComponents<UITweener>();
			
			if (mTweens.Length == 0)
			{
				if (!state)
					NGUITools.SetActive(go, false);
			}
			else
			{
				bool activeTweener = false;
				float maxDuration = 0f;
				
				for (int i = 0, imax = mTweens.Length; i < imax; ++i)
				{
					UITweener tweener = mTweens[i];
						
					if (tweener.duration > maxDuration)
						maxDuration = tweener.duration;
					
					if (!activeTweener && !NGUITools.GetActive(go))
					{
						activeTweener = true;
						NGUITools.SetActive(go, true);
					}

					tweener.Play(state);
					tweener.Reset();
					
					tweener.onFinished = onFinished;
					
					if(eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
					{
						// The finish event is sent only in the direction that matches
						// callEventOnForward; in the other direction the receiver is cleared.
						tweener.eventReceiver = callEventOnForward == state ? eventReceiver : null;
						tweener.callWhenFinished = callWhenFinished;
					}
				}
				
				// Deactivation waits for maxDuration, the longest tween on this target.
				if (!state)
					panelManager.StartCoroutine(panelManager.DeactivatePanel(go, maxDuration));
			}
		}
	}
	
	public void Deactivate ()
	{
		foreach(GameObject go in tweenTargets)
			NGUITools.SetActive(go, false);
	}
}
