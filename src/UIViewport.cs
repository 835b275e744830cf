using UnityEngine;

/// <summary>
/// Attaching this script to a camera will make it use the top-left and bottom-right anchors as the viewport rectangle.
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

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
			Vector3 temp = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 bot = sourceCamera.WorldToScreenPoint(bottomRight.position);

			// Normalized rect, screen y up: anchors at (100,500) and (300,200) on a 1000×1000
			// screen give x 0.1, y 0.2, width 0.2, height 0.3.
			Rect rect = new Rect(temp.x / Screen.width, bot.y / Screen.height,
				(bot.x - temp.x) / Screen.width, (temp.y - bot.y) / Screen.height);

			// Size shrinks with the rect height, here to 0.3 × fullSize.
			float size = fullSize * rect.height;

			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != size) mCam.orthographicSize = size;
		}
	}
}
