/*
 * Builds an endless track from pooled chunks. Each new chunk is placed at the previous chunk's
 * nextPosition, and lastChunk is the shared tail the next placement attaches to. Chunks come from
 * difficulty pools that open up as more chunks pass, and a turn tile is inserted every
 * chunksPerTurn chunks. Chunks that are left behind request PlaceNewChunk through
 * SendMessageUpwards.
 */
using UnityEngine;
using System.Collections;

public class LevelBuilder : MonoBehaviour 
{
	public DifficultyLevel[] difficultyLevels;
	public Chunk startChunk;
	public Chunk pickupChunk;
	public Transform startChunkPosition;
	public Transform firstPosition;
	public TweenPosition ladyFromThreeTween;
	public AudioSource ladyFromThreeSound;
	public DifficultyLevel turnTiles;
	
	public int chunksToPrePlace = 1;
	public int chunksPerLevel = 10;
	public float ladyFromThreeDelay = 0.25f;
	public float ladyFromThreeActiveTime = 0.25f;
	public int chunksPerTurn = 5;
	
	private GameObject ladyFromThreeGO;
	
	private int totalChunks;
	private int chunksSinceTurn;
	private Chunk lastChunk;
	private int difficultyLevel;
	
	private void Awake ()
	{
		ladyFromThreeGO = ladyFromThreeTween.gameObject;
		ladyFromThreeGO.SetActiveRecursively(false);
	}
	
	public void InitializeLevel ()
	{
		totalChunks = 0;
		chunksSinceTurn = 0;
		difficultyLevel = 0;
		
		DeactivateLevel();
		
		startChunk.ActivateChunk(new ChunkInfo(startChunkPosition.position, startChunkPosition.rotation));
		
		PickChunk();
		lastChunk.ActivateChunk(new ChunkInfo(firstPosition.position, firstPosition.rotation));

		// The first chunk is already placed above and counts toward chunksToPrePlace, so a value
		// of 1 adds no extra chunk.
		for(int i = 0; i < chunksToPrePlace - 1; i++)
			PlaceNewChunk();
	}
	
	public void DeactivateLevel ()
	{
		totalChunks = 0;
		difficultyLevel = 0;

		StopAllCoroutines();		
		
		ladyFromThreeGO.SetActiveRecursively(false);
		
		pickupChunk.DeactivateChunk();
		startChunk.DeactivateChunk();
		
		foreach(DifficultyLevel dl in difficultyLevels)
			foreach(Chunk c in dl.chunks)
				c.DeactivateChunk();
		
		foreach(Chunk c in turnTiles.chunks)
			c.DeactivateChunk();
	}
	
	private void PlaceNewChunk ()
	{
		totalChunks++;
		chunksSinceTurn++;
		
		// The level rises once more than chunksPerLevel chunks have passed, and stops at the last
		// pool. With 10, the eleventh chunk raises the level and resets the count.
		if((difficultyLevel + 1) < difficultyLevels.Length && totalChunks > chunksPerLevel)
		{
			totalChunks = 0;
			difficultyLevel++;
		}
		
		// Read before lastChunk is replaced, so the new chunk attaches to the old tail.
		ChunkInfo chunkInfo = lastChunk.GetNextPositionInfo();
		
		if(chunksSinceTurn >= chunksPerTurn)
		{
			chunksSinceTurn = 0;
			PickTurnChunk();
			lastChunk.ActivateChunk(chunkInfo);

		}
		else
		{
			PickChunk();
			lastChunk.ActivateChunk(chunkInfo);
		}
	}
	
	public void PlacePickupChunk ()
	{
		if(pickupChunk.isActive)
			return;
		
		// The pickup chunk becomes the tail, so the next placed chunk follows it.
		ChunkInfo chunkInfo = lastChunk.GetNextPositionInfo();
		
		lastChunk = pickupChunk;
		pickupChunk.ActivateChunk(chunkInfo);
		StartCoroutine(LadyFromThreeRoutine());
	}
	
	private IEnumerator LadyFromThreeRoutine ()
	{
		ladyFromThreeSound.Play();
		yield return new WaitForSeconds(ladyFromThreeDelay);
		ladyFromThreeGO.SetActiveRecursively(true);
		ladyFromThreeTween.Play(true);
		yield return new WaitForSeconds(ladyFromThreeTween.duration + ladyFromThreeActiveTime);
		ladyFromThreeTween.Play(false);
		yield return new WaitForSeconds(ladyFromThreeTween.duration);
		ladyFromThreeGO.SetActiveRecursively(false);
	}
	
	private void PickChunk ()
	{
		// Any pool up to the current level can be chosen, so easier chunks keep appearing. The
		// draw repeats until an inactive chunk is found, which requires at least one chunk in
		// reach to be inactive.
		int i = Random.Range(0, difficultyLevel + 1);
		lastChunk = difficultyLevels[i].chunks[Random.Range(0, difficultyLevels[i].chunks.Length)];
		
		while(lastChunk.isActive)
		{
			i = Random.Range(0, difficultyLevel + 1);
			lastChunk = difficultyLevels[i].chunks[Random.Range(0, difficultyLevels[i].chunks.Length)];
		}
	}
	
	private void PickTurnChunk ()
	{
		lastChunk = turnTiles.chunks[Random.Range(0, turnTiles.chunks.Length)];
		
		while(lastChunk.isActive)
			lastChunk = turnTiles.chunks[Random.Range(0, turnTiles.chunks.Length)];
	}
}
