/*
 * While fly is set, moves the object upward each physics step, easing its per-step speed toward
 * speed.
 */
using UnityEngine;

public class CameraFlyover : MonoBehaviour {
	
	public bool fly;
	public float speed = 1.5f;
	private float tempSpeed;
	
	void FixedUpdate() {
		
		if(fly) {
			
			tempSpeed = Mathf.SmoothStep(tempSpeed, speed, 0.03f);
			transform.position += new Vector3(0, tempSpeed, 0);
			
		} else {
			
			// Resets the ramp so the next flight starts from rest.
			tempSpeed = 0f;
			
		}
		
	}
	
}
