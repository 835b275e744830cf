// Stand-in for the NGUI user-interface kit: the widgets the game's scripts touch, keeping their
// state for the host to print. UILabel measures its text as a fixed width per character and one
// line's height; TweenPosition moves its transform from `from` to `to` over `duration`.
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text = "";

	public Vector2 localSize { get { return new Vector2 (text.Length * 10, 20); } }
}

public class UISprite : MonoBehaviour
{
	public float alpha = 1;
}

public class UIPanel : MonoBehaviour
{
	public float alpha = 1;
}

public class UIAnchor : MonoBehaviour
{
	public Vector2 relativeOffset;
}

public class UIRoot : MonoBehaviour
{
	public int manualHeight;
}

/// <summary>While disabled the UI takes no input.</summary>
public class UICamera : MonoBehaviour
{
}

public class TweenPosition : MonoBehaviour
{
	public Vector3 from, to;
	public float duration = 1;
	float elapsed;

	void Update ()
	{
		elapsed += Time.deltaTime;
		float t = Mathf.Clamp01 (elapsed / duration);
		transform.localPosition = from + (to - from) * t;
	}

	public void ResetToBeginning ()
	{
		elapsed = 0;
		transform.localPosition = from;
	}
}
