using UnityEngine;

[AddComponentMenu("NGUI/UI/Viewport Camera")]
[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;			// Target camera whose viewport should be used
	public Transform topLeft;				// Top-left corner anchor
	public Transform bottomRight;			// Bottom-right corner anchor
	public float fullSize = 1f;			// Size of the camera for a 1:1 ratio

	Camera mCam;

	void Start ()
	{
		mCam = camera;
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);

			// Viewport rect in screen fractions: corners at (100,600) and (500,200) on an 800x800
			// screen give x 0.125, y 0.25, width 0.5, height 0.5.
			Rect rect = new Rect(tl.x / Screen.width, br.y / Screen.height,
				(br.x - tl.x) / Screen.width, (tl.y - br.y) / Screen.height);

			// Size follows viewport height, so height 0.5 with fullSize 1 gives 0.5.
			float size = fullSize * rect.height;

			// Update the camera's viewport rectangle and size
			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != size) mCam.orthographicSize = size;
		}
	}
}
