/*
 * Sets the application-wide frame-rate cap once in Awake, 30 by default.
 */
using UnityEngine;

public class SetTargetFPS : MonoBehaviour
{
    public int targetFrameRate = 30;

	void Awake ()
	{
		Application.targetFrameRate = targetFrameRate;
	}
}
