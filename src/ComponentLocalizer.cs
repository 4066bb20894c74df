/*
 * Keeps a UILabel's text in step with Globalizer: it subscribes on Start, rewrites the label from
 * phraseKey whenever OnLocalized fires, and unsubscribes on destroy.
 */
using UnityEngine;

public class ComponentLocalizer : MonoBehaviour 
{
    public bool forceUppercase;
    public bool forceLowercase;

    public string phraseKey = string.Empty;

    private void Start() 
    {
        Globalizer.OnLocalized += LocalizeComponent;

        // When a language is already loaded the whole OnLocalized delegate is invoked, so every
        // subscribed component re-translates, not just this one.
        if (Globalizer.isReady)
            Globalizer.OnLocalized();
    }
	
	private void LocalizeComponent() 
    {
        var label = GetComponent<UILabel>();
        if (label == null)
            return;
        
        var translation = Globalizer.GetLocalizedPhrase(phraseKey);
        if (forceUppercase)
            translation = translation.ToUpper();
        else if (forceLowercase)
            translation = translation.ToLower();

        label.text = translation;
	}

    private void OnDestroy() 
    {
        Globalizer.OnLocalized -= LocalizeComponent;
    }
}
