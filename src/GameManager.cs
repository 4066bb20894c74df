/*
 * Coordinates the screen flow: it picks panelManager panels and backgrounds by index, swaps
 * between gameCamera and dummyCamera, and broadcasts DoStartGame, DoStopGame and ResetTransform to
 * receivers under this object. lastPanel remembers which panel HideLeaderboard returns to.
 * isPlaying turns true only after DelayIsPlaying's short wait and gates the automatic pause when
 * the app is backgrounded. Delays and volume fades use Time.realtimeSinceStartup, so they keep
 * running while timeScale is 0.
 */
using UnityEngine;
using System.Collections;

public class GameManager : MonoBehaviour
{
    public LevelBuilder levelBuilder;
    public PanelManager panelManager;
    public UILabel debugLabel;
    public Camera gameCamera;
    public Camera dummyCamera;
    public MusicHandler musicHandler;

    private int lastPanel;
    private bool isPlaying;

    public string tocURL = "http://www.operator.example";
    public float stopGameMenuDelay = 0.75f;

    void Awake()
    {
        // Starts on the dummy camera; the game camera renders only between StartGame and the stop
        // routines.
        gameCamera.enabled = false;
        dummyCamera.enabled = true;
        Globalizer.LoadLanguage("sv");
    }
    
    IEnumerator Start()
    {
        GoogleAnalyticsElmeto.MainMeny();
        
        yield return null;
        panelManager.BringInBackground(0);
        panelManager.BringInPanel(0);
        lastPanel = 0;
    }

    void StartGame()
    {
        GoogleAnalyticsElmeto.StartGame();
        panelManager.BringInPanel(1);
        lastPanel = 1;
        panelManager.BringInBackground(2);
        // ResetTransform goes out before the level is built and DoStartGame is sent, so listeners
        // start from their Awake poses.
        BroadcastMessage("ResetTransform", SendMessageOptions.DontRequireReceiver);
        levelBuilder.InitializeLevel();
        BroadcastMessage("DoStartGame", SendMessageOptions.DontRequireReceiver);   
        // The screen stays awake during play; pause and both stop paths restore SystemSetting.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        gameCamera.enabled = true;
        dummyCamera.enabled = false;
        
        panelManager.BringInBackground(2);
        musicHandler.PlayMusic(1, false);
        // Also ends any FadeVolume or stop routine still running before DelayIsPlaying restarts.
        StopAllCoroutines();
        StartCoroutine(DelayIsPlaying());
    }

    void StopGame()
    {
        GoogleAnalyticsElmeto.EndGame();
        GoogleAnalyticsElmeto.LogChunk(BlackBox.Get<string>("CHUNK"));
        StartCoroutine(StopGameRoutine());
    }

    /// <summary>
    /// Shows panel 5 for stopGameMenuDelay real seconds (0.75 by default), then panel 3, tears down
    /// the level and returns to the dummy camera and menu music; timeScale is left as it is.
    /// </summary>
    IEnumerator StopGameRoutine()
    {
        panelManager.BringInBackground(1);
        panelManager.BringInPanel(5);
        isPlaying = false;
        lastPanel = 5;
        
        // Real time keeps the wait independent of timeScale.
        float delayTime = Time.realtimeSinceStartup + stopGameMenuDelay;
        while (Time.realtimeSinceStartup < delayTime)
        {
            yield return 0;
        }
        
        panelManager.BringInPanel(3);
        lastPanel = 3;
        levelBuilder.DeactivateLevel();
        BroadcastMessage("DoStopGame", SendMessageOptions.DontRequireReceiver);
        BroadcastMessage("ResetTransform", SendMessageOptions.DontRequireReceiver);
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        gameCamera.enabled = false;
        dummyCamera.enabled = true;
        
        musicHandler.PlayMusic(0, false);
    }

    void StopGameFromPause()
    {
        StartCoroutine(StopGameFromPauseRoutine());
    }

    /// <summary>
    /// Entered while paused at timeScale 0: it fades volume back to 1 and restores timeScale only
    /// after the delay, so the level stays frozen while panel 5 shows.
    /// </summary>
    IEnumerator StopGameFromPauseRoutine()
    {
        // Coroutines started by string can only be stopped by string; stopping first keeps two
        // fades from fighting over the volume.
        StopCoroutine("FadeVolume");
        StartCoroutine("FadeVolume", 1f);
        panelManager.BringInBackground(0);
        panelManager.BringInPanel(5);
        isPlaying = false;
        lastPanel = 5;
        musicHandler.PlayMusic(0, false);
        
        float delayTime = Time.realtimeSinceStartup + stopGameMenuDelay;
        while (Time.realtimeSinceStartup < delayTime)
        {
            yield return 0;
        }
        
        panelManager.BringInPanel(0);
        lastPanel = 0;
        Time.timeScale = 1;
        levelBuilder.DeactivateLevel();
        BroadcastMessage("DoStopGame", SendMessageOptions.DontRequireReceiver);
        BroadcastMessage("ResetTransform", SendMessageOptions.DontRequireReceiver);
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        gameCamera.enabled = false;
        dummyCamera.enabled = true;
    }

    void PauseGame()
    {
        panelManager.BringInPanel(2);
        isPlaying = false;
        lastPanel = 2;
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        // Freezes deltaTime-driven motion; FadeVolume uses real time, so it still progresses.
        Time.timeScale = 0;
        StopCoroutine("FadeVolume");
        StartCoroutine("FadeVolume", 0.2f);
    }

    void ResumeGame()
    {
        panelManager.BringInPanel(1);
        lastPanel = 1;
        // isPlaying comes back only after DelayIsPlaying's half second.
        StartCoroutine(DelayIsPlaying());
        Time.timeScale = 1;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        StopCoroutine("FadeVolume");
        StartCoroutine("FadeVolume", 1f);
    }

    void ShowCharacterSelection()
    {
        panelManager.BringInPanel(6);
        panelManager.BringInBackground(4);
    }

    void ShowHowToPlay()
    {
        panelManager.BringInPanel(5);
        panelManager.BringInBackground(3);
    }

    void ShowLeaderboard()
    {
        panelManager.BringInPanel(4);
        // Sent without DontRequireReceiver, so a component on this GameObject must handle each
        // message or Unity logs an error.
        SendMessage("DoTopList");
        SendMessage("DoMeStatusCheck");
    }

    void HideLeaderboard()
    {
        // ShowLeaderboard leaves lastPanel unchanged, so this returns to the panel shown before
        // it.
        panelManager.BringInPanel(lastPanel);
    }

    void ShowTOC()
    {
        EtceteraAndroid.showCustomWebView(tocURL, true, false);
    }

    /// <summary>
    /// Lerps the standard volume from its current value to targetVolume over 0.2 real seconds; e.g.
    /// 1 to 0.2 is at 0.6 after 0.1 s. Mathf.Lerp clamps the final overshoot, and the last set pins
    /// the exact target.
    /// </summary>
    IEnumerator FadeVolume(float targetVolume)
    {
        float lerpValue = 0f;
        float initialVolume = AudioToggle.GetStandardVolume();
        float startTime = Time.realtimeSinceStartup;
        while (lerpValue <= 1f)
        {
            lerpValue = (Time.realtimeSinceStartup - startTime) / 0.2f;
            AudioToggle.SetStandardVolume(Mathf.Lerp(initialVolume, targetVolume, lerpValue));
            yield return null;
        }
        
        AudioToggle.SetStandardVolume(targetVolume);
    }

    public IEnumerator DelayIsPlaying()
    {
        // 30 frames at 60 fps, i.e. 0.5 real seconds.
        float delayTime = Time.realtimeSinceStartup + ((1f / 60f) * 30);
        while (Time.realtimeSinceStartup < delayTime)
        {
            yield return 0;
        }
        isPlaying = true;
    }

    void OnApplicationPause(bool paused)
    {
        // The isPlaying gate keeps menus, an existing pause and the half second after start or
        // resume from calling PauseGame.
        if (isPlaying && paused)
        {
            PauseGame();
        }
    }
}
