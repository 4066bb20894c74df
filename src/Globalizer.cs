/*
 * Holds the current translation table and tells listeners when it changes: LoadLanguage reads a
 * JSON TextAsset from a Resources folder under Locale/, replaces the table and calls OnEndParsing,
 * which sets isReady and fires OnLocalized. The chosen language code is kept in PlayerPrefs,
 * defaulting to "en".
 */
using UnityEngine;
using System.Collections;

public class Globalizer  
{
    static Globalizer _instance = null;
    public static Globalizer Instance
    {
        get
        {
            if (_instance == null)
                _instance = new Globalizer();
            return _instance;
        }
    }

    public delegate void Localized();
    public static Localized OnLocalized;

    private static string _defaultLanguageKey = "DEFAULT_LANGUAGE";
    public static string CurrentLanguage 
    { 
        get
        { 

            return PlayerPrefs.GetString(_defaultLanguageKey, "en");
        }
        set
        {

            PlayerPrefs.SetString(_defaultLanguageKey, value);
        }
    }

    public static bool isReady = false;

    private static Hashtable _dictionary = new Hashtable();

    public static string GetLocalizedPhrase(string key)
    {
        if (_dictionary.ContainsKey(key))
            return _dictionary[key].ToString();
        // A missing key yields a visible marker instead of an exception, e.g. key "TITLE" gives
        // "(L): TITLE".
        return "(L): " + key;
    }

    public void OnEndParsing()
    {
        Debug.Log("Language Parse Completed");
        isReady = true;

        if (OnLocalized != null) 
        {
            OnLocalized();
        }
    }

    public static void LoadLanguage(string file)
    {
        Debug.Log("Load language: " + file);
        var resource = Resources.Load("Locale/" + file, typeof(TextAsset)) as TextAsset;
        // If no TextAsset exists at that path, resource is null and this line throws, so the
        // table, isReady and OnLocalized are left untouched.
        var fileString = resource.text;
        _dictionary = (Hashtable)JSON.JsonDecode(fileString);

        Instance.OnEndParsing();
    }
}
