/*
 * Serializable per-character data: meshes, death effect, Resources paths of two sprites, phone
 * audio and pitch.
 */
using UnityEngine;

[System.Serializable]
public class Character {
	public Mesh characterMesh;
	public Mesh bridgeCharacterMesh;
	public GameObject deathEffect;
	public string phoneSprite;
	public string summarySprite;
	public AudioSource phoneAudio;
	public float pitchFactor = 1f;
}
