/*
 * Drives a follow camera that sits at targetTransform's position plus
 * referenceTransform.TransformPoint(offset), with its height pinned to the y it had in Awake.
 * DoStartGame plays an intro that keeps the camera aimed at lookTargetTransform, then blends into
 * the follow position and sets isActive, after which LateUpdate tracks every frame. DoTurn,
 * honoured only while isRunning, starts a coroutine that blends yaw and position while isTurning
 * keeps LateUpdate out of the way. DoStopGame stops coroutines and clears every flag, so following
 * resumes only after another intro; DoDead only blocks further turns.
 */
using UnityEngine;
using System.Collections;

public class CameraConstraint : MonoBehaviour
{
    public Transform targetTransform;
    public Transform referenceTransform;
    private Transform ownTransform;
    public Vector3 offset;
    public Transform lookTargetTransform;
    public Animation lookTargetAnimation;
    public AnimationClip lookTargetAnimationClip;
    public AudioSource othersAudio;
    public AnimationClip introAnimationClip;
    /// <summary>
    /// Captured in Awake; each follow and turn write overrides y with it, so the camera never moves
    /// vertically while following or turning.
    /// </summary>
    private float yPosition;
    /// <summary>
    /// Used as SmoothDamp's smooth time during turns, so a larger value makes the camera lag more,
    /// not move faster.
    /// </summary>
    public float moveSpeed = 3f;
    public float turnTime = 0.5f;
    public float moveFactor = 0.5f;
    public float introLerpTime = 1f;
    public Vector3 shakeAmount = Vector3.one;
    public float shakeDuration = 0.2f;
    private bool isTurning;
    private bool isActive;
    private Vector3 refMoveVelocity = Vector3.zero;
    /// <summary>
    /// Animated by the tween library through the name "turnLerpValue", so renaming it breaks the
    /// turn tween.
    /// </summary>
    public float turnLerpValue { get; set; }
    /// <summary>
    /// Driven by moveTweenChain from 0 up to 1 and back to 0 across a turn; it scales the
    /// SmoothDamp time.
    /// </summary>
    public float moveLerpValue { get; set; }
    public TweenConfig turnTweenConfig;
    public TweenChain moveTweenChain;
    private Animation ownAnimation;
    public Transform shakeTransform;
    private Tween shakeTween;
    private bool isRunning;
    
    void Awake()
    {
        ownAnimation = animation;
        
        // First chain step eases moveLerpValue to 1 over a quarter of turnTime; with the default
        // 0.5 that is 0.125 s.
        TweenConfig config1 = new TweenConfig().floatProp("moveLerpValue", 1f, false);
        Tween tween1 = new Tween(this, turnTime / 4f, config1);
        tween1.easeType = EaseType.SineInOut;
        
        // Second step drops it back to 0 linearly over the other 0.375 s, so the chain spans
        // turnTime as it was when Awake ran.
        TweenConfig config2 = new TweenConfig().floatProp("moveLerpValue", 0f, false);
        Tween tween2 = new Tween(this, turnTime / 4f * 3f, config2);
        tween2.easeType = EaseType.Linear;
        
        moveTweenChain = new TweenChain();
        moveTweenChain.append(tween1).append(tween2);
        
        turnTweenConfig = new TweenConfig();
        turnTweenConfig.floatProp("turnLerpValue", 1f, false);
        
        ownTransform = transform;
        yPosition = ownTransform.position.y;
        
        ShakeTweenProperty shakeTweenProperty = new ShakeTweenProperty(shakeAmount, ShakeType.Position, 0, true);
        TweenConfig config = new TweenConfig();
        config.addTweenProperty(shakeTweenProperty);
        shakeTween = new Tween(shakeTransform, shakeDuration, config);
        // Kept registered after completing so DoCameraShake can rewind and replay the same tween.
        shakeTween.autoRemoveOnComplete = false;
        
        Go.addTween(shakeTween);
    }
    
    void LateUpdate()
    {
        // During a turn the coroutine owns the transform, and before the intro finishes isActive
        // is false, so following is skipped in both cases.
        if (isTurning || !isActive)
        {
            return;
        }
        
        ownTransform.position = targetTransform.position + referenceTransform.TransformPoint(offset);
        ownTransform.position = new Vector3(ownTransform.position.x, yPosition, ownTransform.position.z);
    }

    void DoTurn(float eulerY)
    {
        if (isRunning)
        {
            StartCoroutine(TurningRoutineTween(eulerY));
        }
    }

    /// <summary>
    /// Rotates yaw from its current value to eulerY along the eased turnLerpValue while SmoothDamp
    /// pulls toward the follow point. The smooth time starts at moveSpeed on the first frame, then
    /// tracks moveSpeed * moveLerpValue: near 0 (tight) at start and end, loosest at a quarter of
    /// turnTime.
    /// </summary>
    IEnumerator TurningRoutineTween(float eulerY)
    {
        isTurning = true;
        float lerpValue = 0f;
        float initialEulerY = ownTransform.eulerAngles.y;
        float tempMoveSpeed = moveSpeed;
    
        moveLerpValue = 0f;
        turnLerpValue = 0f;
        moveTweenChain.goToAndPlay(0f);
        Go.to(this, turnTime, turnTweenConfig).easeType = EaseType.SineInOut;

        // The loop counts its own deltaTime rather than waiting on the tweens; with turnTime 0.5
        // at 30 fps it runs about 15 frames, and yaw is snapped to eulerY afterward.
        while (lerpValue < 1f)
        {
            lerpValue += Time.deltaTime / turnTime;
    
            ownTransform.position = Vector3.SmoothDamp(ownTransform.position, targetTransform.position + referenceTransform.TransformPoint(offset), ref refMoveVelocity, tempMoveSpeed);
            tempMoveSpeed = Mathf.Lerp(0f, moveSpeed, moveLerpValue);
            
            ownTransform.eulerAngles = new Vector3(ownTransform.eulerAngles.x, Mathf.LerpAngle(initialEulerY, eulerY, turnLerpValue), ownTransform.eulerAngles.z);
            ownTransform.position = new Vector3(ownTransform.position.x, yPosition, ownTransform.position.z);
            yield return null;
        }
        
        ownTransform.eulerAngles = new Vector3(ownTransform.eulerAngles.x, eulerY, ownTransform.eulerAngles.z);
        isTurning = false;
    }

    /// <summary>
    /// Tween-free variant: one linear lerpValue over turnTime drives both the position lerp from
    /// the start point and the yaw.
    /// </summary>
    IEnumerator TurningRoutine(float eulerY)
    {
        isTurning = true;
        float lerpValue = 0f;
        float initialEulerY = ownTransform.eulerAngles.y;
        Vector3 initialPosition = ownTransform.position;
        float tempMoveSpeed = moveSpeed;

        while (lerpValue < 1f)
        {
            lerpValue += Time.deltaTime / turnTime;

            ownTransform.position = Vector3.Lerp(initialPosition, targetTransform.position + referenceTransform.TransformPoint(offset), lerpValue);
            ownTransform.eulerAngles = new Vector3(ownTransform.eulerAngles.x, Mathf.LerpAngle(initialEulerY, eulerY, lerpValue), ownTransform.eulerAngles.z);
            ownTransform.position = new Vector3(ownTransform.position.x, yPosition, ownTransform.position.z);
            yield return null;
        }

        ownTransform.eulerAngles = new Vector3(ownTransform.eulerAngles.x, eulerY, ownTransform.eulerAngles.z);
        isTurning = false;
    }

    void DoStartGame()
    {
        // Set before the intro starts, so turns are accepted while it plays.
        isRunning = true;
        StartCoroutine(IntroRoutine());
    }

    /// <summary>
    /// Plays both clips and aims at lookTargetTransform until both stop, then over introLerpTime
    /// blends from where the animation left the camera to the live follow point, recomputed each
    /// frame so a moving target is tracked, and back to the rotation held before the intro.
    /// </summary>
    IEnumerator IntroRoutine()
    {
        shakeTransform.localPosition = Vector3.zero;
        Quaternion startRotation = ownTransform.rotation;
        ownAnimation.Play(introAnimationClip.name);
        lookTargetAnimation.Play(lookTargetAnimationClip.name);
        
        while (ownAnimation.isPlaying || lookTargetAnimation.isPlaying)
        {
            ownTransform.rotation = Quaternion.LookRotation(lookTargetTransform.position - ownTransform.position);
            yield return null;
        }
        
        float lerpValue = 0f;
        Vector3 initialPosition = ownTransform.position;
        Quaternion initialRotation = ownTransform.rotation;
        Vector3 tempPosition = targetTransform.position + referenceTransform.TransformPoint(offset);
        tempPosition = new Vector3(ownTransform.position.x, yPosition, ownTransform.position.z);

        while (lerpValue < 1f)
        {
            lerpValue += Time.deltaTime / introLerpTime;

            tempPosition = targetTransform.position + referenceTransform.TransformPoint(offset);
            tempPosition = new Vector3(tempPosition.x, yPosition, tempPosition.z);
            ownTransform.position = Vector3.Lerp(initialPosition, tempPosition, lerpValue);

            ownTransform.rotation = Quaternion.Lerp(initialRotation, startRotation, lerpValue);
            yield return null;
        }

        isActive = true;
    }

    void DoStopGame()
    {
        // Stopping a turn or the intro midway would leave flags set, so all are reset here.
        StopAllCoroutines();
        isRunning = false;
        isTurning = false;
        isActive = false;
    }

    void DoCameraShake()
    {
        Handheld.Vibrate();
        // Rewinding the retained tween restarts the shake even if one is still playing.
        shakeTween.goToAndPlay(0f);
    }

    void DoOthersSound()
    {
        othersAudio.Play();
    }
    
    void DoDead()
    {
        // Only blocks new turns; following continues until DoStopGame.
        isRunning = false;
    }
}
