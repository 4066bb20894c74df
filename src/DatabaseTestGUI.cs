/*
 * Draws a debug IMGUI panel for trying the backend by hand: an email login, top-list and per-user
 * highscore requests, a dummy score submit and replay of cached queries. Each button sends a query
 * object through Backend.Instance.Request with a success and an error callback; login stores the
 * returned user, whose session UID the user-only buttons need, and results and failures are
 * appended to a text area or logged.
 */
using UnityEngine;

/// <summary>
/// Testing purpose for the database
/// </summary>
public class DatabaseTestGUI : MonoBehaviour
{

    private BackendUserVO _user = null;

    private string Feedback = string.Empty;

    // --------------------------------
    // User-accessible strings
    // --------------------------------
    private string userMail = string.Empty;

    /// <summary>
    /// Unity may call OnGUI several times per frame, but GUILayout.Button returns true only for the
    /// click event, so each press sends one request.
    /// </summary>
    private void OnGUI()
    {
        // Login
        GUILayout.BeginHorizontal();
        GUILayout.Label("Email");
        userMail = GUILayout.TextField(userMail);
        GUILayout.EndHorizontal();

        // --------------------------------
        // BUTTONS
        // --------------------------------
        GUILayout.Space(20.0f);
        if (GUILayout.Button("Login", GUILayout.Width(500.0f)))
        {
            Backend.Instance.Request(new BackendUserCreateOrLogin(Backend.LoginType.Email,"Other","Guy",string.Empty,
                string.Empty,this.userMail,string.Empty,string.Empty,string.Empty,string.Empty,string.Empty,string.Empty,
                string.Empty,string.Empty),OnLogin,OnLoginFailed);
        }

        if (GUILayout.Button("GetHighscore"))
        {
            Backend.Instance.Request(new BackendHighscoreTopList(10, string.Empty, -1, string.Empty, string.Empty, string.Empty),OnHighscoreReceived,OnHigscoreFailed);
        }

        GUILayout.Space(20.0f);
        // The null check comes first, so before login the Button call is skipped and the button is
        // not drawn at all.
        if (_user != null && GUILayout.Button("GetUserHighscore"))
        {
            Backend.Instance.Request(new BackendHighscoreUserList(_user.sessionUID, 5,5, string.Empty, -1, string.Empty, string.Empty, string.Empty), OnHighscoreReceived, OnHigscoreFailed);
            
        }
        if(_user != null && GUILayout.Button("Submit dummy-score"))
        {
            // The score is the whole number of seconds since startup, so repeated submits send
            // rising values, e.g. 37 after 37.8 s.
            Backend.Instance.Request(new BackendHighscoreSave(_user.sessionUID, (int)Time.realtimeSinceStartup, 
                string.Empty,string.Empty, 1, string.Empty,0,0,0,0,0,0,0,0,0), OnSubmitSuccess, OnSubmitFailed, true);
        }
        if (GUILayout.Button("Perform cached"))
        {
            Backend.Instance.PerformCached();
        }

        // "Simple" feedback text area
        if (GUILayout.Button("Clear"))
        {
            Feedback = string.Empty;
        }
        GUILayout.TextArea(Feedback);        
    }

    private void OnLogin(BackendUserVO userVO)
    {
        _user = userVO;
    }
    private void OnLoginFailed(ErrorId error, string errorMsg, IQuery<BackendUserVO> query)
    {
        DebugErrorMessage(error, errorMsg);
    }

    private void OnSubmitSuccess(bool success)
    {
        Feedback += "Submit success!\n";
        Debug.Log("Success!");
    }
    private void OnSubmitFailed(ErrorId errorId, string errorMessage, IQuery<bool> failedSubmit)
    {
        Feedback += "Submit Failed: " + errorId + "\n";
        DebugErrorMessage(errorId, errorMessage);
    }

    private void OnHighscoreReceived(System.Collections.Generic.List<BackendHighscoreVO> highscore)
    {
        // Each entry is written both to the on-screen text area and to the console; Feedback only
        // grows until Clear resets it.
        foreach (var hs in highscore)
        {
            Feedback += hs.ToString() + "\n";
            Debug.Log(hs.ToString());
        }
    }
    private void OnHigscoreFailed(ErrorId errorId, string errorMessage, IQuery<System.Collections.Generic.List<BackendHighscoreVO>> query)
    {
        DebugErrorMessage(errorId, errorMessage);
    }

    private void DebugErrorMessage(ErrorId errorId, string errorMessage)
    {
        Debug.Log("Error: " + errorId + "  msg: " + errorMessage);
    }
}
