/*
 * Picks a random DynamicContent entry on each enable, downloads its image into uiTexture, and
 * enables the button behaviours only once that image loads without error. DoLink then opens the
 * chosen entry's linkURL.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class DynamicContent
{
    public string linkURL;
    public string imageURL;
}

public class DynamicContentManager : MonoBehaviour
{
    public Texture2D defaultTexture;
    public DynamicContent[] dynamicContent;
    public UITexture uiTexture;
    public Behaviour[] uiButtonBehaviours;
    private int contentIndex;

    void OnEnable()
    {
        // Dropping the earlier coroutine means only the latest pick can apply its texture and
        // buttons.
        StopAllCoroutines();
        StartCoroutine(GetContentRoutine());
    }
    
    IEnumerator GetContentRoutine()
    {
        foreach (Behaviour b in uiButtonBehaviours)
        {
            b.enabled = false;
        }
        
        if (dynamicContent.Length > 0)
        {
            // Int Random.Range excludes the max, so with 3 entries the index is 0, 1 or 2.
            contentIndex = Random.Range(0, dynamicContent.Length);
            WWW www = new WWW(dynamicContent[contentIndex].imageURL);
    
            yield return www;
    
            Texture2D mTex = www.texture;
                
            // If texture was loaded OK, apply it to the UI texture
            if (mTex != null && www.error == null)
            {
                uiTexture.material.mainTexture = mTex;
                
                foreach (Behaviour b in uiButtonBehaviours)
                {
                    b.enabled = true;
                }
            }
    
            www.Dispose();
        }
    }
    
    void DoLink()
    {
        GoogleAnalyticsElmeto.DynamicContent();
        Application.OpenURL(dynamicContent[contentIndex].linkURL);
    }
}
