/*
 * Collects every Chunk beneath this object, including inactive ones, into one pool.
 */
using UnityEngine;

public class DifficultyLevel : MonoBehaviour 
{
	public Chunk[] chunks {get; private set;}
	
	void Awake ()
	{
		chunks = GetComponentsInChildren<Chunk>(true);
	}
}
