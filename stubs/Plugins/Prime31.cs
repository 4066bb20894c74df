// Stand-in for Prime31's Facebook and Etcetera Android plug-ins; the signed-in account is set by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public enum HTTPVerb { GET }

	public static class FacebookManager
	{
		public static Action loginSucceededEvent;
		public static Action<string> loginFailedEvent;
		public static Action<object> customRequestReceivedEvent;
		public static Action<string> customRequestFailedEvent;
	}

	public static class FacebookAndroid
	{
		// The account that signs in: id, first_name, last_name, email, friends (ArrayList of
		// Hashtables with uid and name); null = no account.
		public static Hashtable account;
		public static string appId;
		static bool session;

		public static void init(string appId) { FacebookAndroid.appId = appId; }

		public static bool isSessionValid() { return session; }

		public static void loginWithRequestedPermissions(string[] permissions)
		{
			session = account != null;
			FacebookRunner.Later(() =>
			{
				if (!session) { if (FacebookManager.loginFailedEvent != null) FacebookManager.loginFailedEvent("No Facebook account"); }
				else if (FacebookManager.loginSucceededEvent != null) FacebookManager.loginSucceededEvent();
			});
		}

		public static void logout() { session = false; }

		public static void restRequest(string restMethod, string method, Dictionary<string, string> parameters)
		{
			object friends = account["friends"];
			FacebookRunner.Later(() =>
			{
				if (FacebookManager.customRequestReceivedEvent != null) FacebookManager.customRequestReceivedEvent(friends);
			});
		}
	}

	public class Facebook
	{
		public static readonly Facebook instance = new Facebook();

		public void graphRequest(string graphPath, HTTPVerb httpMethod, Dictionary<string, object> parameters, Action<string, object> completionHandler)
		{
			Hashtable me = new Hashtable();
			foreach (string key in new[] { "id", "first_name", "last_name", "email" }) me[key] = FacebookAndroid.account[key];
			FacebookRunner.Later(() => completionHandler(null, me));
		}
	}

	// Runs an action a frame later, on a hidden object kept across level loads.
	class FacebookRunner : MonoBehaviour
	{
		static FacebookRunner runner;

		public static void Later(Action action)
		{
			if (!runner)
			{
				GameObject go = new GameObject("Prime31");
				DontDestroyOnLoad(go);
				runner = go.AddComponent<FacebookRunner>();
			}
			runner.StartCoroutine(Run(action));
		}

		static IEnumerator Run(Action action)
		{
			yield return null;
			action();
		}
	}
}

public static class EtceteraAndroid
{
	public static void showCustomWebView(string url, bool disableTitle, bool disableBackButton)
	{
		Debug.Log("Web view: " + url);
	}
}
