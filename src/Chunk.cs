/*
 * Manages pooled track pieces. A chunk is switched on at a given position and rotation, and passes
 * its transform to whatever enters its trigger. On trigger exit it switches itself off and, unless
 * it is the pickup chunk, asks its parents to place another chunk.
 */
using UnityEngine;

public struct ChunkInfo
{
	public Vector3 position;
	public Quaternion rotation;
	
	public ChunkInfo(Vector3 positionToSet, Quaternion rotationToSet)
	{
		position = positionToSet;
		rotation = rotationToSet;
	}
}

public class Chunk : MonoBehaviour
{
	public Transform nextPosition;
	public bool isPickupChunk = false;
	public bool isActive {get; private set;}
	
	private GameObject ownGameObject;
	private Transform ownTransform;
	
	private void Awake ()
	{
		ownTransform = transform;
		ownGameObject = gameObject;
	}
	
	public void ActivateChunk (ChunkInfo chunkInfo)
	{
		ownGameObject.SetActiveRecursively(true);
		isActive = true;
		
		ownTransform.position = chunkInfo.position;
		ownTransform.rotation = chunkInfo.rotation;
	}
	
	public void DeactivateChunk ()
	{
		ownGameObject.SetActiveRecursively(false);
		isActive = false;
	}
	
	void OnTriggerEnter (Collider other)
	{
		BlackBox.Set("CHUNK", gameObject.name);
		other.SendMessage("SetNewChunk", ownTransform);
	}
	
	void OnTriggerExit ()
	{
		DeactivateChunk();
		if(!isPickupChunk)
			SendMessageUpwards("PlaceNewChunk", SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Returns the world pose of nextPosition, so the next chunk can be attached at this one's end.
	/// </summary>
	public ChunkInfo GetNextPositionInfo ()
	{
		return new ChunkInfo(nextPosition.position, nextPosition.rotation);
	}
}
