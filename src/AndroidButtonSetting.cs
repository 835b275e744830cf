/*
 * Runs once on start: centers the object horizontally or destroys its whole GameObject, then
 * removes this component.
 */
using UnityEngine;

public class AndroidButtonSetting : MonoBehaviour {
	
	public bool destroy, center;
	
	void Start() {
		
		if(center) {
			
			transform.localPosition = new Vector3(0, transform.localPosition.y, transform.localPosition.z);
			Destroy( this );
			
		} else if(destroy)
			Destroy(gameObject);
		
		Destroy( this );
		
	}
	
}
