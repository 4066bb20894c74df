/*
 * Holds only a public offset vector and has no behaviour of its own.
 */
using UnityEngine;

public class OffsetTransformOnWebplayer : MonoBehaviour 
{
	public Vector3 offset = Vector3.zero;
}
