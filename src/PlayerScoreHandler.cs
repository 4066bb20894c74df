/*
 * Keeps a run's score, time, distance and counters in BlackBox and submits them when the player
 * dies. DoStartGame zeroes them and starts counting. Update, UpdateScore and SetNewChunk add to
 * them only while the run is on, and DoDead or DoStopGame end it. On death a logged-in user's save
 * is requested at once; otherwise SubmitOnLogin is set instead.
 */
using UnityEngine;

public class PlayerScoreHandler : MonoBehaviour
{
	private static readonly string[] countKeys = { "GOLD", "SILVER", "SCUBA", "MAGNET", "HEALTH", "CHEATER" };
	
	private bool isRunning;
	private bool hasChunk;
	private Vector3 lastChunkPosition;
	
	// The one place the run's save is built; FacebookLoginManager uses it for the submit on login.
	public static BackendHighscoreSave CreateHighscoreSave (string sessionId)
	{
		// Score, TIME and DISTANCE are held as floats and rounded to the nearest integer here, so
		// a time of 42.6 seconds is sent as 43.
		return new BackendHighscoreSave(sessionId, Mathf.RoundToInt(BlackBox.Get<float>("Score")), null, BlackBox.Get<string>("SECRET"), 1, Application.platform.ToString(),
			Mathf.RoundToInt(BlackBox.Get<float>("TIME")), Mathf.RoundToInt(BlackBox.Get<float>("DISTANCE")),
			BlackBox.Get<int>("GOLD"), BlackBox.Get<int>("SILVER"), BlackBox.Get<int>("SCUBA"),
			BlackBox.Get<int>("MAGNET"), BlackBox.Get<int>("HEALTH"), BlackBox.Get<int>("CHEATER"), 0);
	}
	
	private void DoStartGame ()
	{
		// BlackBox's onCheater callback is pointed here on every start, and any report sets
		// CHEATER to 1 for the rest of the run.
		BlackBox.onCheater = OnCheater;
		BlackBox.Set<float>("Score", 0f);
		BlackBox.Set<float>("TIME", 0f);
		BlackBox.Set<float>("DISTANCE", 0f);
		BlackBox.Set<string>("SECRET", System.Guid.NewGuid().ToString());
		// GameManager logs the run's last chunk at StopGame; none is entered yet.
		BlackBox.Set<string>("CHUNK", string.Empty);
		foreach(string key in countKeys)
			BlackBox.Set<int>(key, 0);
		
		hasChunk = false;
		isRunning = true;
	}
	
	private void OnCheater (string key)
	{
		BlackBox.Set<int>("CHEATER", 1);
	}
	
	private void Update ()
	{
		if(isRunning)
			BlackBox.Set<float>("TIME", BlackBox.Get<float>("TIME") + Time.deltaTime);
	}
	
	private void UpdateScore (float score)
	{
		if(isRunning)
			BlackBox.Set<float>("Score", BlackBox.Get<float>("Score") + score);
	}
	
	// Chunks are reused, so the last one's position is kept rather than its transform.
	private void SetNewChunk (Transform chunk)
	{
		if(!isRunning)
			return;
		
		// The first chunk only records a position and distance is added from the second on, so
		// chunks at z 0, 30 and 60 give a DISTANCE of 60.
		if(hasChunk)
			BlackBox.Set<float>("DISTANCE", BlackBox.Get<float>("DISTANCE") + Vector3.Distance(lastChunkPosition, chunk.position));
		
		lastChunkPosition = chunk.position;
		hasChunk = true;
	}
	
	private void DoDead ()
	{
		isRunning = false;
		
		if(FacebookLoginManager._user != null)
			Backend.Instance.Request<bool>(CreateHighscoreSave(FacebookLoginManager._user.sessionUID), null, null, true);
		else
			BlackBox.Set<bool>("SubmitOnLogin", true);
	}
	
	private void DoStopGame ()
	{
		isRunning = false;
	}
}
