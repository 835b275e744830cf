/*
 * Runs once each time execute is set: it drops the object onto the first collider in the mask
 * within 100 units below, lifts it by 0 to 1.5, then gives it a random size, stretch and spin. It
 * clears the static flag while moving the object and sets it again afterwards.
 */
using UnityEngine;

public class TreeRandomizer : MonoBehaviour {

	public bool execute;
	public LayerMask mask;

	void Update () 
	{
		if (!execute)
			return;

		gameObject.isStatic = false;
	
		execute = false;
		transform.localScale = Vector3.one;

		RaycastHit hit;
		Ray ray = new Ray (transform.position, -Vector3.up);
		if (Physics.Raycast (ray, out hit, 100, mask))
			transform.localPosition = hit.point + Vector3.up * Random.Range (0,1.5f);
		
		var size = Random.Range (14f,20f);
		
		transform.localScale = new Vector3 (size + Random.Range (-2.5f,2.5f), size,1f);

		transform.localEulerAngles = new Vector3 (90,0f,Random.Range (0f,360f));

		gameObject.isStatic = true;
	
	}
}
