/*
 * One leaderboard row: UpdateEntry shows it with name and score text and downloads an avatar into
 * its sprite's material, and Deactivate clears and hides it. On Deactivate the downloaded texture
 * is destroyed unless the material already holds the default texture passed in.
 */
using UnityEngine;
using System.Collections;

public class HighscoreEntry : MonoBehaviour
{
	public UITexture sprite;
	public UILabel nameLabel;
	public UILabel scoreLabel;
	private GameObject ownGameObject;
	private WWW www;

	void Awake()
	{
		ownGameObject = gameObject;
	}

	public void Deactivate(Texture2D defaultTexture)
	{
		if (sprite.material.mainTexture != defaultTexture)
		{
			Object.Destroy(sprite.material.mainTexture);
			sprite.material.mainTexture = defaultTexture;
		}
		
		nameLabel.text = string.Empty;
		scoreLabel.text = string.Empty;
		ownGameObject.SetActiveRecursively(false);
	}
	
	public void UpdateEntry(string name, string score, string url)
	{
		ownGameObject.SetActiveRecursively(true);
		nameLabel.text = name;
		scoreLabel.text = score;
		
		// A newer URL replaces any pending download, so only the latest request's texture can be
		// applied.
		StopAllCoroutines();
		if (www != null)
			www.Dispose();
		StartCoroutine(UpdateTexture(url));
	}
	
	IEnumerator UpdateTexture(string url)
	{
		www = new WWW(url);
		yield return www;
		if (www.error != null)
		{
			Debug.Log(www.error);
		}
		
		Texture2D texture = www.error == null ? www.texture : null;
		if (texture != null)
		{
			sprite.material.mainTexture = texture;
			sprite.enabled = false;
			sprite.enabled = true;
		}
		
		www.Dispose();
	}
}
