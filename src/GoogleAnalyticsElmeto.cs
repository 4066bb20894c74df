using UnityEngine;

/// <summary>
/// Class to format google analytics request in accordance with 
/// the agreed page structure.
/// Use this class when trying to send google analytics requests throughout
/// the game.
/// 
/// Request format:
/// 
/// // Data to send in various format
/// GoogleAnalyticsElmeto.MainMeny();
/// 
/// From this point Go into google analytics and setup your account and authenticate yourself.
/// When that is done you can see how much data you have collected, now were to find data
/// with what happened.
/// 
/// AUDIENCE REPORTS:
///     Demographics - This is useful to see what countries have you have recived the most Playloads from
///     Technology   - This is useful to see what platform people have
/// 
/// BEHAVIOUR REPORTS:
///     All pages - Cool look at all site stats, aka the URL
/// </summary>
public static class GoogleAnalyticsElmeto
{
    /// <summary>
    /// Helper to make it a bit more smooth
    /// </summary>
    /// <param name="pPage">
    /// Name of the page, the page path is generated from this<br>
    /// How to structure the name:<br>
    /// [PLATFORM]/se/gui/[FUNCTIONAREA]/[STARTANCHOR]/<br>
    ///   e.g. Android/se/gui/cloudshopping/start/
    /// </param>
    private static string FormatPageString(string pPage)
    {
        // Application.platform is a RuntimePlatform enum, so its name becomes the prefix, e.g.
        // "/gui/start/" on Android gives "Android/se/gui/start/". pPage must begin with "/"
        // because no separator is inserted after "se".
        return Application.platform + "/se" + pPage;
    }

    /// <summary>
    /// Easy way of logging a page view
    /// </summary>
    /// <param name="pPage">
    /// The page to log, the platform and country prefix is added by FormatPageString
    /// </param>
    private static void LogPageView(string pPage)
    {
        // Every public method goes through here, so the prefix is added exactly once. Passing an
        // already formatted path would double it.
        Google.analytics.logPageView(FormatPageString(pPage));
    }

    #region Metrics_start

    /// <summary>
    /// Call this when the player enters the main menu
    /// </summary>
    public static void MainMeny()
    {
        LogPageView("/gui/start/");
    }

    /// <summary>
    /// Call this when the player decides to log in via facebook
    /// </summary>
    /// <param name="pLateLogin">
    /// True if the player is trying to login by pressing facebook tab inside the game<br>
    /// False if the player reaches the login screen with a click on the login facebook button on start screen
    /// </param>
    public static void FacebookLogin(bool pLateLogin)
    {
        // The two entry points share one event and differ only by path: score screen versus start
        // screen.
        if (pLateLogin)
        {
            LogPageView("/gui/score/facebook/login/");
        }
        else
        {
            LogPageView("/gui/start/facebook/login/");
        }
    }

    /// <summary>
    /// Call this when the player decides to load new content based on the gradient bar<br>
    /// If the player click on get more content from the main screen.<br>
    /// !!! THIS WILL AUTO MATICALLY MEASURE HOW MANY TIMES THE PLAYER PRESSED THE<br>
    /// GET MORE CONTENT BUTTON, SO DON'T CALL THIS EVERYTIME THE PLAYER CLICKS<br>
    /// THE BUTTON AND GET MORE CONTENT, ONLY CALL THIS AFTER THE SECOND TIME OF CLOUD <br>
    /// SHOPPING !!!
    /// </summary>
    public static void DynamicContent()
    {
        // Logs a fixed path, so each call counts as one more view of it. Keep calls to the rule in
        // the summary above.
        LogPageView("/gui/start/dynamic/");
    }

    #endregion
    #region Metrics_end

    /// <summary>
    /// Call this when the player has died and faced with the option to share or view leaderboard,<br>
    /// be sure to only call this ONCE per facebook page view since this is auto measured by google analytics
    /// </summary>
    public static void FacebookShare()
    {
        // Each call adds a view of this fixed path, so call it once per share screen.
        LogPageView("/gui/score/facebook/share/");
    }

    #endregion
    #region Event_game

    /// <summary>
    /// Call this function when the player starts a game
    /// </summary>
    public static void StartGame()
    {
        LogPageView("/game/start/");
    }

    /// <summary>
    /// Call this function when the player dies
    /// </summary>
    public static void EndGame()
    {
        LogPageView("/game/end/");
    }

    /// <summary>
    /// Call this function with the chunk when the player dies, use after EndGame for best result
    /// </summary>
    /// <param name="pChunk"></param>
    public static void LogChunk(string pChunk)
    {
        // pChunk is appended as is, without a trailing slash, e.g. "lava3" gives
        // "/game/die/lava3". Null concatenates as empty, giving "/game/die/".
        LogPageView("/game/die/" + pChunk);
    }

    #endregion
    #region Event_leaderboard

    /// <summary>
    /// Call this when the player enters the leaderboard
    /// </summary>
    public static void LeaderboardTop()
    {
        // The three leaderboard methods each log a fixed path, one path per tab.
        LogPageView("/gui/leaderboard/top/");
    }

    /// <summary>
    /// Call this when the player enters the leaderboard
    /// </summary>
    public static void LeaderboardFriends()
    {
        LogPageView("/gui/leaderboard/friends/");
    }

    /// <summary>
    /// Call this when the player enters the leaderboard contest
    /// </summary>
    public static void LeaderboardContest()
    {
        LogPageView("/gui/leaderboard/contest/");
    }

    #endregion
}
