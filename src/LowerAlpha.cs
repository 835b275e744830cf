/*
 * Each frame lowers the sprite's alpha by 0.007 until it reaches 0.3, then holds it there; a
 * higher value written to alpha fades down again.
 */
using UnityEngine;

public class LowerAlpha : MonoBehaviour {

	public float alpha;
	private UISprite sprite;
	private float limit = 0.3f;

	// Use this for initialization
	void Start () 
	{
		sprite = gameObject.GetComponent <UISprite>();
	}
	
	void LateUpdate () 
	{
		if (alpha > limit)
			alpha -= 0.007f;
		else
			alpha = limit;

		sprite.alpha = alpha;
	}
}
