/*
 * Drives one reusable torpedo. OnMissileTarget starts a routine in which the crosshair follows the
 * player until OnMissileEndTargetting. It then holds its lane until OnMissileFire, and the torpedo
 * is launched from behind it. The crosshair and torpedo are unparented so they move in world
 * space; DoStopGame and OnMissileReset switch them off.
 */
using UnityEngine;
using System.Collections;

public class MissileController : MonoBehaviour 
{
	public Transform crosshair;
	public Transform referenceTransform;
	public Transform managerTransform;
	public PlayerZSpeedController playerZSpeedController;
	public GameObject torpedoPrefab;
	public AudioSource targettingAudio;
	public AudioSource activatingTorpedoAudio;
	public Animation crosshairAnimation;
	public AnimationClip crosshairIdleAnimation;
	public AnimationClip crosshairTargetSetAnimation;
	
	public float yPosition = 0.2f;
	public float targettingMoveTime = 0.5f;
	public float targettingMaxSpeed = 3f;
	public float torpedoZStartOffset = 5f;
	public float torpedoSpeedAdd = 30f;
	
	private Transform torpedoObject;
	private Vector3 refVelocity = Vector3.zero;
	private bool targetting;
	private bool fireDelaying;
	
	void Start ()
	{
		crosshair.parent = null;
		crosshair.gameObject.SetActiveRecursively(false);
		
		// One torpedo is created up front and reused for every shot.
		torpedoObject = (GameObject.Instantiate(torpedoPrefab) as GameObject).transform;
		torpedoObject.gameObject.SetActiveRecursively(false);
	}

	void OnMissileTarget ()
	{
		StartCoroutine(TargettingRoutine());
	}
	
	IEnumerator TargettingRoutine ()
	{
		crosshair.gameObject.SetActiveRecursively(true);
		crosshair.position = managerTransform.position;
		
		targetting = true;
		targettingAudio.Play();
		crosshairAnimation.CrossFade(crosshairIdleAnimation.name);
		while(targetting)
		{
			// Parenting for one frame lets local coordinates be used. Zeroing local y and z keeps
			// the crosshair on the manager's x axis, which is aligned with referenceTransform. The
			// crosshair is then eased toward the manager, pinned to yPosition and detached before
			// yielding.
			crosshair.parent = managerTransform;

			managerTransform.rotation = referenceTransform.rotation;
			crosshair.localPosition = new Vector3(crosshair.localPosition.x, 0f, 0f);
			crosshair.position = Vector3.SmoothDamp(crosshair.position, managerTransform.position, ref refVelocity, targettingMoveTime, targettingMaxSpeed);
			crosshair.position = new Vector3(crosshair.position.x, yPosition, crosshair.position.z);
			crosshair.localRotation = Quaternion.identity;

			crosshair.parent = null;
			yield return null;
		}
		
		targettingAudio.Stop();
		fireDelaying = true;
		activatingTorpedoAudio.Play();
		crosshairAnimation.CrossFade(crosshairTargetSetAnimation.name);
		// Applies the same alignment without easing, so the crosshair keeps its sideways spot
		// while the fire delay lasts.
		while(fireDelaying)
		{
			crosshair.parent = managerTransform;
			
			managerTransform.rotation = referenceTransform.rotation;
			crosshair.localPosition = new Vector3(crosshair.localPosition.x, 0f, 0f);
			crosshair.position = new Vector3(crosshair.position.x, yPosition, crosshair.position.z);
			crosshair.localRotation = Quaternion.identity;
			
			crosshair.parent = null;
			yield return null;
		}
		
		crosshair.gameObject.SetActiveRecursively(false);
		torpedoObject.rotation = referenceTransform.rotation;
		// Starts torpedoZStartOffset behind the crosshair along the reference direction. It moves
		// at the player's used speed plus torpedoSpeedAdd; for example, 20 + 30 gives 50 units per
		// second.
		torpedoObject.position = crosshair.position + referenceTransform.forward * -torpedoZStartOffset;
		torpedoObject.gameObject.SetActiveRecursively(true);
		
		torpedoObject.rigidbody.velocity = torpedoObject.forward * (playerZSpeedController.usedVelocity + torpedoSpeedAdd);
		torpedoObject.audio.Play();
	}
	
	void OnMissileEndTargetting ()
	{
		targetting = false;
	}
	
	void OnMissileFire ()
	{
		fireDelaying = false;
	}
	
	void OnMissileReset ()
	{
		torpedoObject.gameObject.SetActiveRecursively(false);
	}
	
	void DoStopGame ()
	{
		activatingTorpedoAudio.Stop();
		targettingAudio.Stop();
		
		torpedoObject.audio.Stop();
		torpedoObject.gameObject.SetActiveRecursively(false);
		
		StopAllCoroutines();
		
		targetting = false;
		fireDelaying = false; 
	}
}
