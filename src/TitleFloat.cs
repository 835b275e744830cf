/*
 * Moves the object around an ellipse centered on its starting local position, advancing by speed
 * degrees each fixed step; with offset 15 it swings ±3.75 sideways and ±15 vertically.
 */
using UnityEngine;

public class TitleFloat : MonoBehaviour 
{
	
	public float angle;
	public float speed = 2;
	public float offset = 15;
	
	private Vector3 startPos;
	private float sin;
	private float cos;

	void Awake ()
	{
		startPos = transform.localPosition;
	}

	void FixedUpdate () 
	{
		angle += speed;


		sin = Mathf.Sin (angle*Mathf.Deg2Rad)*(offset/4);
		cos = Mathf.Cos (angle*Mathf.Deg2Rad)*offset;
		
		transform.localPosition = startPos + new Vector3 (sin,cos,0f);
	}
}
