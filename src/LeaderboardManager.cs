/*
 * Fills the leaderboard panel from the backend. DoTopList asks for as many top rows as there are
 * entries, and OnTopList writes each row into its entry or deactivates the entries left over.
 * DoMeStatusCheck shows a localized phrase when no user is logged in, and otherwise requests the
 * user's list, from which OnMeStatus prints the user's position and score. Errors are only logged.
 */
using UnityEngine;
using System.Collections.Generic;

public class LeaderboardManager : MonoBehaviour
{
	public HighscoreEntry[] entries;
	public Texture2D defaultTexture;
	public UILabel meStatusLabel;
	public string pictureUrlFormat = "https://graph.facebook.com/{0}/picture";
	public string loggedOutString = "LOGGA IN MED FACEBOOK";
	
	private void DoTopList ()
	{
		GoogleAnalyticsElmeto.LeaderboardTop();
		Backend.Instance.Request<List<BackendHighscoreVO>>(new BackendHighscoreTopList(entries.Length), OnTopList, OnError, false);
	}
	
	private void OnTopList (List<BackendHighscoreVO> rows)
	{
		for(int i = 0; i < entries.Length; i++)
		{
			// For example, 3 rows and 5 entries fill entries 0 to 2 and deactivate entries 3 and 4
			// with the default texture.
			if(i < rows.Count)
				entries[i].UpdateEntry(rows[i].firstname + " " + rows[i].lastname, rows[i].score.ToString(), string.Format(pictureUrlFormat, rows[i].facebookID));
			else
				entries[i].Deactivate(defaultTexture);
		}
	}
	
	private void DoMeStatusCheck ()
	{
		if(FacebookLoginManager._user == null)
		{
			meStatusLabel.text = Globalizer.GetLocalizedPhrase(loggedOutString);
			return;
		}
		
		Backend.Instance.Request<List<BackendHighscoreVO>>(new BackendHighscoreUserList(FacebookLoginManager._user.sessionUID, 0, 0), OnMeStatus, OnError, false);
	}
	
	// The list around the player holds the player's own row; without a saved score it is empty.
	private void OnMeStatus (List<BackendHighscoreVO> rows)
	{
		// The label is cleared first, so it stays empty when no row's Facebook ID matches the
		// user.
		meStatusLabel.text = string.Empty;
		foreach(BackendHighscoreVO row in rows)
		{
			if(FacebookLoginManager._user != null && row.facebookID == FacebookLoginManager._user.facebookId)
				meStatusLabel.text = row.position + ". " + row.score;
		}
	}
	
	private void OnError (ErrorId error, string errorMessage, IQuery<List<BackendHighscoreVO>> query)
	{
		Debug.Log("Leaderboard error: " + error + " " + errorMessage);
	}
}
