using UnityEngine;

/// <summary>
/// This script, when added to a panel or button, will make it show a drop-down list of available
/// languages. The list is built based on the data retrieved from the Localization class.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Language Selection")]
[RequireComponent(typeof(UIPopupList))]
public class LanguageSelection : MonoBehaviour
{
	UIPopupList mList;

	void Start ()
	{
		mList = GetComponent<UIPopupList>();

		UpdateList();

		mList.eventReceiver = gameObject;
		// The popup calls this method by name, so the string must match the method below.
		mList.functionName = "OnLanguageSelection";
	}

	void UpdateList ()
	{
		// If Localization or its language list is absent, the popup keeps its existing items.
		if (Localization.instance != null && Localization.instance.languages != null)
		{
			mList.items.Clear();
			
			for (int i = 0, imax = Localization.instance.languages.Length; i < imax; ++i)
			{
				TextAsset asset = Localization.instance.languages[i];

				// Unassigned slots in the language array are skipped.
				if (asset != null)
				mList.items.Add(asset.name);
			}
			mList.selection = Localization.instance.currentLanguage;
		}
	}

	void OnLanguageSelection (string language)
	{
		if (Localization.instance != null)
			Localization.instance.currentLanguage = language;
	}
}
