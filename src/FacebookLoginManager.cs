/*
 * Drives the Android Facebook login cycle and mirrors it in the UI and the game backend. Awake
 * registers for the login events and branches on whether a session is already valid. A successful
 * login triggers a graph request for the user; the returned id leads to a backend login, which
 * stores the static _user, submits a queued highscore when one is pending and sends the user's
 * app-using friends to the backend. Logout clears _user only once the session has actually ended.
 * isLocked blocks overlapping login and logout attempts until a result arrives.
 */
using UnityEngine;
using Prime31;
using System.Collections;
using System.Collections.Generic;

//This class handles the Facebooklogin/logout

public class FacebookLoginManager : MonoBehaviour
{
	public UILabel debugLabel;
	
	public UILabel mainMenuLabel;
	public UILabel summaryLabel;
	
	public string loggedOutString = "LOGGA IN MED FACEBOOK";
	public string loggedInString = "LOGGA UT";
	
	public Behaviour[] facebookShareBehaviours;
	
	public static BackendUserVO _user;
	
	bool isLocked;
	
	void Awake()
	{
		// Kept in BlackBox so that OnBackendLogin can read it; false means no highscore is
		// submitted after login.
		BlackBox.Set<bool>("SubmitOnLogin", false);
		
        FacebookAndroid.init("YOUR_FACEBOOK_APP_ID");
		
		FacebookManager.loginSucceededEvent += OnLogin;
		FacebookManager.loginFailedEvent += OnLoginFailed;
		
        // A session that is still valid skips the button and goes straight through OnLogin.
        if(FacebookAndroid.isSessionValid())
        {
			OnLogin();
        }
		else
		{
			OnLogout();
		}
	}
	
	void LoginLogoutFacebook()
	{
		// Ignores presses while a request is pending; OnLogin, OnLoginFailed and OnLogout each
		// clear the lock.
		if (isLocked)
		{
			return;
		}
		
		isLocked = true;
		
		if(FacebookAndroid.isSessionValid())
		{
			debugLabel.text = "Trying to log out from Facebook!";
			FacebookAndroid.logout();
			// The session can stay valid for some frames after logout, so OnLogout waits until it
			// is no longer valid.
			StartCoroutine(LogoutRoutine());
		}
		else
		{
			debugLabel.text = "Trying to log in to Facebook!";
			FacebookAndroid.loginWithRequestedPermissions(new string[] { "email" });
		}
	}
	
	IEnumerator LogoutRoutine()
	{
		while(FacebookAndroid.isSessionValid())
		{
			yield return null;
		}
		
		OnLogout();
	}
	
	void OnLogin()
	{
		debugLabel.text = "Logged In!";

		mainMenuLabel.text = Globalizer.GetLocalizedPhrase(loggedInString);
		summaryLabel.text = Globalizer.GetLocalizedPhrase(loggedInString);
		
		foreach(var b in facebookShareBehaviours)
		{
			b.enabled = true;
		}
		
		// Unlocks before the graph request returns, so the button works again right away.
		isLocked = false;
		
		var parameters = new Dictionary<string,object>();
		parameters.Add("field","id,email");
		Facebook.instance.graphRequest("me",HTTPVerb.GET, parameters, OnAuthentication);
	}
	
	void OnAuthentication(string error, object result) {
		debugLabel.text = "Authenticated!\n" + error;
		Debug.Log("Authenticated! " + error);
		
		// The result is expected as a Hashtable; anything else ends the flow and no backend login
		// follows.
		var dict = result as Hashtable;
        if(dict != null)
        {
        	foreach(string key in dict.Keys)
        	{
        		debugLabel.text += key;
        	}
			
			// A response without an id stops here.
			if(dict.ContainsKey("id"))
			{
				DoBackendLogin(dict["id"].ToString(), dict["first_name"].ToString(), dict["last_name"].ToString(), dict["email"].ToString());
			}
        }
	}

	void DoBackendLogin(string pId, string pFirstName, string pLastName, string pEmail) {
		// Sends a Facebook-type create-or-login request; only the names, email and Facebook id are
		// filled, and every other field is an empty string.
		Backend.Instance.Request<BackendUserVO>(
		new BackendUserCreateOrLogin(Backend.LoginType.Facebook, pFirstName, pLastName, string.Empty, string.Empty, pEmail, string.Empty,pId, 
			string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty), 
			OnBackendLogin, OnBackendLoginFailed, false);
	}
	
	void OnBackendLogin(BackendUserVO userVO) {
		debugLabel.text = "Logged in!";
		_user = userVO;

		// Reads whether a highscore submission was queued before login; the flag is reset after
		// sending, so the score is submitted once.
		var submitOnLogin = BlackBox.Get<bool>("SubmitOnLogin");
		
		GoogleAnalyticsElmeto.FacebookLogin(submitOnLogin);

		if(submitOnLogin) {
			Backend.Instance.Request<bool>(PlayerScoreHandler.CreateHighscoreSave(_user.sessionUID), null, null, true);
			BlackBox.Set<bool>("SubmitOnLogin", false);
		}
		
		// Subscribed on each backend login and removed by whichever of the two handlers runs, so
		// each friend query result is handled once.
		FacebookManager.customRequestReceivedEvent += UpdateFriendList;
		FacebookManager.customRequestFailedEvent += UpdateFriendListFailed;
		
		var query = new Dictionary<string, string>();
		// The query selects friends who also use the app; its result arrives through
		// customRequestReceivedEvent or customRequestFailedEvent.
		query.Add("query", "SELECT uid, name FROM user WHERE is_app_user AND uid IN (SELECT uid2 FROM friend WHERE uid1 = me())");
		FacebookAndroid.restRequest("fql.query", "POST", query);
	}
	
	void OnBackendLoginFailed(ErrorId error, string errorMsg, IQuery<BackendUserVO> query) {
		debugLabel.text += error + " " + errorMsg;
	}
	
	void UpdateFriendList(object result) {
		debugLabel.text = "Friend List populated with " + result + "\n";
		
		FacebookManager.customRequestReceivedEvent -= UpdateFriendList;
		FacebookManager.customRequestFailedEvent -= UpdateFriendListFailed;
		
		// Each row is a Hashtable and only its uid is sent; a result that is not an ArrayList
		// sends nothing.
		var res = result as ArrayList;
		if(res != null) {
			ArrayList friends = new ArrayList();
			foreach(Hashtable friend in res) {
				debugLabel.text += friend["uid"] + "\n";
				friends.Add(friend["uid"].ToString());
			}
			Backend.Instance.Request<bool>(new BackendUserUpdateFriendList(_user.sessionUID, friends),null, null, false);
		}
	}
	
	void UpdateFriendListFailed(string error) {
		debugLabel.text = "Friend list update failed: " + error;
		
		FacebookManager.customRequestReceivedEvent -= UpdateFriendList;
		FacebookManager.customRequestFailedEvent -= UpdateFriendListFailed;
	}
	
	void OnBackendFriendListUpdateSuccess(bool result) {
		debugLabel.text += "\nFriend list update success: " + result;
	}
	
	void OnBackendFriendListUpdateFailed(ErrorId error, string errorMsg, IQuery<bool> query) {
		debugLabel.text += "\n" + error + " " + errorMsg + " " + query;
	}
	
	void OnLoginFailed(string error)
	{
		debugLabel.text = error;
		isLocked = false;
	}
	
	void OnLogout()
	{
		debugLabel.text = "Logged Out!";
		
		_user = null;
		
		// On the web player the share behaviours stay enabled after logout.
		if(!Application.isWebPlayer)
		{
			foreach(var b in facebookShareBehaviours)
			{
				b.enabled = false;
			}
		}
		
		mainMenuLabel.text = Globalizer.GetLocalizedPhrase(loggedOutString);
		summaryLabel.text = Globalizer.GetLocalizedPhrase(loggedOutString);
		
		isLocked = false;
	}
}
