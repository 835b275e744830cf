/*
 * Turns fog off only while this camera renders, then turns it on again.
 */
using UnityEngine;

public class DisableFog : MonoBehaviour {
	void OnPreRender () {
		RenderSettings.fog = false;
	}
	
	void OnPostRender () {
		RenderSettings.fog = true;
	}
}
