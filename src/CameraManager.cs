/*
 * Drives a top-down chase camera that sits to the car's right and rises with speed. It also runs a
 * two-level quality toggle, saved in ObscuredPrefs, that swaps camera rigs and LOD bias. Start
 * restores the saved level and SwitchQuality cycles it; both finish with ApplyQuality. Setting
 * freeze stops all camera movement, while loose lets the camera drift toward the car at its
 * current height.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class CameraManager : MonoBehaviour {

	public float height = 40f;
	public GameObject playerCar;
	[HideInInspector] public bool freeze;
	public GameObject CAM_Direct, CAM_FakeBlur, CAM_Blur, RenderTextures;
	
	public UILabel qualityLabel;
	[HideInInspector] public bool loose;
	private Vector3 centerPoint;
	private Vector3 VY;
	private float followSpeed;
	private float decenter = 1f;
	
	private int quality;
	
	void Awake() {
		Application.targetFrameRate = 60;
		Screen.sleepTimeout = 60;
	}
	
	void Start() {
		
		// A stored 0 counts as no choice yet, so LOW is used and saved.
		quality = ObscuredPrefs.GetInt("Quality");
		if(quality == 0) {
			
			quality = 1;
			
			quality = 1;
			ObscuredPrefs.SetInt("Quality", quality);
			
		}
		switch(quality) {
			
			case 1:
				
				qualityLabel.text = "Quality is [0066DD]LOW[-]";
				
				break;
				
			case 2:
				
				qualityLabel.text = "Quality is [00AADD]HIGH[-]";
				
				break;
			
		}
		ApplyQuality();
		
	}
	
	void Update() {

		if(freeze)
			return;
		
		// Full rigidbody speed, vertical part included.
		float horizontalVelocity = playerCar.rigidbody.velocity.magnitude;
		
		if(loose) {
			
			// Each loose frame lengthens the smoothing time and shrinks the side offset, which
			// reaches zero after 200 frames.
			followSpeed += 0.007f;
			decenter -= 0.005f;
			
			centerPoint = playerCar.transform.position + playerCar.transform.right * (10 + (horizontalVelocity / 15)) * Mathf.Clamp01(decenter);
			
			Vector3 targetPosition = new Vector3(centerPoint.x, transform.position.y, centerPoint.z);
			transform.position = Vector3.SmoothDamp(transform.position, targetPosition, ref VY, followSpeed);
			
		} else {
			
			followSpeed = 0;
			decenter = 1;
			
			// At speed 30 the camera sits 12 units to the car's right and 42.5 units above it.
			centerPoint = playerCar.transform.position + playerCar.transform.right * (10 + (horizontalVelocity / 15));
			transform.position = new Vector3(centerPoint.x, playerCar.transform.position.y + height + (horizontalVelocity / 12), centerPoint.z);
			
		}
		
	}
	
	public void SwitchQuality() {
		
		quality++;
		// Steps 1 to 2, or 2 to 3, which wraps back to 1.
		if(quality > 2)
			quality -= 2;
		if(quality < 1)
			quality += 2;
		
		switch(quality) {
			
			case 1:
				
				qualityLabel.text = "Quality is [0066DD]LOW[-]";
				
				break;
				
			case 2:
				
				qualityLabel.text = "Quality is [00AADD]HIGH[-]";
				
				break;
			
		}
		
		ObscuredPrefs.SetInt("Quality", quality);
		
		ApplyQuality();
		
	}
	
	public void ApplyQuality() {
		
		// Both rigs are switched off first so only the chosen level's objects end up active.
		CAM_Direct.SetActive(false);
		CAM_FakeBlur.SetActive(false);
		RenderTextures.SetActive(false);
		
		switch(quality) {
			
			case 1:
				
				CAM_Direct.SetActive(true);
				
				QualitySettings.lodBias = 0.5f;
				
				break;
				
			case 2:
				
				CAM_FakeBlur.SetActive(true);
				RenderTextures.SetActive(true);
				
				QualitySettings.lodBias = 1f;
				
				break;
			
		}
		
	}
	
}
