/*
 * Each frame sets field of view to size times height over width, divided by 6; 80 at 1920×1080
 * gives 7.5.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class HorizontalFOV : MonoBehaviour {
	
	public ObscuredFloat size = (ObscuredFloat)80f;
	
	void LateUpdate() {
		
		float screenWidth = Screen.width;
		float screenHeight = Screen.height;
		
		camera.fieldOfView = ((float)size / screenWidth) * screenHeight / 6;
		
	}
	
}
