/*
 * Applies one entry of the characters array to the scene: the player and bridge meshes, the
 * particle handler's death effect, the level builder's phone sound, the pitch of each gathered
 * character audio source and two UI textures loaded from Resources. Awake gathers the audio
 * sources once, so objects tagged CharacterAudio that appear later are not re-pitched. Start
 * selects index 0; ChooseMan and ChooseWoman select 0 and 1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterSelectionManager : MonoBehaviour {

	public SkinnedMeshRenderer characterRenderer;
	public MeshFilter personOnBridgeMeshFilter;
	public PlayerParticleHandler particleHandler;
	public LevelBuilder levelBuilder;
	public UITexture phoneSprite;
	public UITexture summarySprite;
	public Character[] characters;

	AudioSource[] characterAudio;

	void Awake () {
		var tempList = new List<AudioSource>();
		// Objects tagged CharacterAudio that have no AudioSource are logged and left out.
		var objectsWithCharacterAudio = GameObject.FindGameObjectsWithTag("CharacterAudio");
		foreach(var obj in objectsWithCharacterAudio) {
			if(obj.audio != null) {
				tempList.Add(obj.audio);
			}
			else {
				Debug.LogError("OBJECT IS TAGGED CHARACTERAUDIO BUT IS MISSING AN AUDIOSOURCE!");
			}
		}
		characterAudio = tempList.ToArray();
	}
	
	void Start () {
		ChooseCharacter(0);
	}
	
	void ChooseMan () {
		ChooseCharacter(0);
	}
	
	void ChooseWoman () {
		ChooseCharacter(1);
	}

	public void ChooseCharacter(int characterIndex) {
		StartCoroutine(CharacterRoutine(characterIndex));
	}

	IEnumerator CharacterRoutine(int characterIndex) {
		// characterIndex must lie within characters; no range check is made.
		characterRenderer.sharedMesh = characters[characterIndex].characterMesh;
		personOnBridgeMeshFilter.mesh = characters[characterIndex].bridgeCharacterMesh;
		particleHandler.deathEffect = characters[characterIndex].deathEffect;
		levelBuilder.ladyFromThreeSound = characters[characterIndex].phoneAudio;
		#region audio stuff
		foreach(var audioSource in characterAudio) {
			audioSource.pitch = characters[characterIndex].pitchFactor;
		}
		// The sprite fields are Resources paths; a missing asset or a non-texture asset gives null
		// through the as cast.
		summarySprite.mainTexture = Resources.Load(characters[characterIndex].summarySprite) as Texture2D;
		phoneSprite.mainTexture = Resources.Load(characters[characterIndex].phoneSprite) as Texture2D;
		// Waits a frame before unloading so that the textures just replaced are no longer
		// referenced and can be released.
		yield return null;
		Resources.UnloadUnusedAssets();
		#endregion
	}
}
