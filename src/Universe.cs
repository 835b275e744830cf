/*
 * About 30 times a second, shows this object and the space object only while the camera is at or
 * above startHeight, shrinks the scale with the square of the height, and pushes the fog further
 * away by the height above startHeight.
 */
using UnityEngine;

public class Universe : MonoBehaviour {

	public GameObject cam;
	public GameObject space;
	private float posY;
	public float startScale = 10000;
	public float startHeight = 1750;
	public float startFog = 150;
	public float endFog = 1000;
	public float fogMultiplier = 1;
	
	void Start () 
	{
		InvokeRepeating ("CheckScore",1f, 0.033333335f);

	}

	void CheckScore () 
	{
		posY = cam.transform.position.y;
			
		if (posY < startHeight){
			renderer.enabled = false;
			space.renderer.enabled = false;
		} else {
			renderer.enabled = true;
			space.renderer.enabled = true;

		}

		// For example, at height 2000 the scale is 10000 / (4000000 / 100) = 0.25. At height 0 the
		// division gives infinity, which the clamp holds at startScale.
		var newScale = Mathf.Clamp ((startScale / ((posY * posY) / 100f)), 0, startScale);

		transform.localScale = new Vector3 (newScale, 1, newScale);

		var fogFactor = posY - startHeight;

		if (fogFactor < 0)
			fogFactor = 0f;

		RenderSettings.fogStartDistance = startFog + fogFactor * fogMultiplier;
		RenderSettings.fogEndDistance = endFog + fogFactor * fogMultiplier;
	}
}
