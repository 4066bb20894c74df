// Stand-in for the Google Analytics plug-in: page views are logged and kept.
using System.Collections.Generic;
using UnityEngine;

public static class Google
{
	public static readonly GoogleAnalytics analytics = new GoogleAnalytics();
}

public class GoogleAnalytics
{
	public readonly List<string> pageViews = new List<string>();

	public void logPageView(string path)
	{
		pageViews.Add(path);
		Debug.Log("Page view: " + path);
	}
}
