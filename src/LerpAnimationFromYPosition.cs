/*
 * Scrubs the default clip by targetTransform's height: speed is zeroed so it never advances alone,
 * and y between minYPosition and maxYPosition maps to 0..1, e.g. y 0.5 gives 0.5 with the
 * defaults.
 */
using UnityEngine;

public class LerpAnimationFromYPosition : MonoBehaviour
{
	public float minYPosition;
	public float maxYPosition = 1f;
	public Animation targetAnimation;
	public Transform targetTransform;

	void Awake()
	{
		targetAnimation[targetAnimation.clip.name].speed = 0f;
	}

	void LateUpdate()
	{
		targetAnimation[targetAnimation.clip.name].normalizedTime = Mathf.Lerp(0f, 1f, (targetTransform.position.y - minYPosition) / (maxYPosition - minYPosition));
	}
}
