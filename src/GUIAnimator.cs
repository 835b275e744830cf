/*
 * Animates a UI panel between three poses over position, rotation, scale and alpha, as each use
 * flag allows: a start pose, the pose it had when loaded (the target), and an end pose. Awake
 * records the target and jumps to the start pose. FadeIn, after delay, snaps to start and eases
 * toward the target, while FadeOut eases straight to the end pose. status selects which one Update
 * steps. The UICamera on UI/Camera is disabled when a fade starts and re-enabled once six times
 * time has passed.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class GUIAnimator : MonoBehaviour {
	
	public float time;
	public float delay;
	
	public bool usePosition;
	public Vector3 startPosition;
	public Vector3 endPosition;
	
	public bool useRotation;
	public Vector3 startRotation;
	public Vector3 endRotation;
	
	public bool useScale;
	public Vector3 startScale;
	public Vector3 endScale;
	
	public bool useAlpha;
	public float startAlpha;
	public float endAlpha;
	
	/// <summary>
	/// The panel's authored pose, captured in Awake before it is overwritten, which FadeIn returns
	/// to.
	/// </summary>
	private Vector3 targetPosition;
	private Vector3 targetScale;
	private Vector3 targetRotation;
	private float targetAlpha;
	
	/// <summary>
	/// SmoothDamp velocities, kept across frames and not reset between fades.
	/// </summary>
	private Vector3 VPOS;
	private Vector3 VROT;
	private Vector3 VSCA;
	
	private ObscuredFloat passedTime = 0f;
	private UIPanel panel;
	
	private UICamera mainCam;
	
	/*
	 * status MEANINGS
	 * 0 = NO ACTION (DO NOTHING)
	 * 1 = FADE IN
	 * 2 = FADE OUT
	 * 
	 */
	private ObscuredInt status = 0;
	
	private float VALP;
	private ObscuredBool doCheck = false;
	
	void Awake () {
		
		mainCam = GameObject.Find("UI/Camera").GetComponent<UICamera>();
		
		panel = GetComponent<UIPanel>();
		targetPosition = transform.localPosition;
		targetRotation = transform.localEulerAngles;
		targetScale = transform.localScale;
		targetAlpha = panel.alpha;
		
		if(usePosition)
			transform.localPosition = startPosition;
		if(useRotation)
			transform.localEulerAngles = startRotation;
		if(useScale)
			transform.localScale = startScale;
		if(useAlpha)
			panel.alpha = startAlpha;
		
	}
	
	void Update() {
		
		if((int)status == 1) {
			if(usePosition) {
				transform.localPosition = Vector3.SmoothDamp(transform.localPosition, targetPosition, ref VPOS, time);
			}
			if(useRotation)
				transform.eulerAngles = Vector3.SmoothDamp(transform.eulerAngles, targetRotation, ref VROT, time);
			if(useScale)
				transform.localScale = Vector3.SmoothDamp(transform.localScale, targetScale, ref VSCA, time);
			// Alpha settles sooner than the transform, using 0.75 of the smoothing time.
			if(useAlpha)
				panel.alpha = Mathf.SmoothDamp(panel.alpha, targetAlpha, ref VALP, time * 0.75f);
			
		} else if((int)status == 2) {
			if(usePosition) {
				transform.localPosition = Vector3.SmoothDamp(transform.localPosition, endPosition, ref VPOS, time);
			}
			if(useRotation)
				transform.eulerAngles = Vector3.SmoothDamp(transform.eulerAngles, endRotation, ref VROT, time);
			if(useScale)
				transform.localScale = Vector3.SmoothDamp(transform.localScale, endScale, ref VSCA, time);
			if(useAlpha)
				panel.alpha = Mathf.SmoothDamp(panel.alpha, endAlpha, ref VALP, time * 0.75f);
			
		}
		
		// Counts from the last fade start: with time 0.5, doCheck clears after 1.5 s, status after
		// 2 s, and the UI camera returns after 3 s.
		passedTime += Time.deltaTime;
		
		if(passedTime > time * 3f && doCheck) {
			doCheck = false;
		}
		
		if(passedTime > time * 4f) {
			
			status = 0;
			
		}
		
		if(passedTime > (time * 6f)) {
			
			mainCam.enabled = true;
			
		}
		
	}
	
	public void FadeIn() {
		
		// The fade begins only after delay seconds, so repeated calls queue several starts.
		Invoke("DoFadeIn", delay + 0.0001f);
		
	}
	
	public void FadeOut() {
		
		// Starts at once from wherever the panel is, without snapping.
		DoFadeOut();
		
	}
	
	public void SetIn() {
		if(usePosition)
			transform.localPosition = startPosition;
		if(useRotation)
			transform.localEulerAngles = startRotation;
		if(useScale)
			transform.localScale = startScale;
		if(useAlpha)
			panel.alpha = startAlpha;
	}
	
	public void SetTarget() {
		if(usePosition)
			transform.localPosition = targetPosition;
		if(useRotation)
			transform.localEulerAngles = targetRotation;
		if(useScale)
			transform.localScale = targetScale;
		if(useAlpha)
			panel.alpha = targetAlpha;
	}
	
	public void SetOut() {
		if(usePosition)
			transform.localPosition = endPosition;
		if(useRotation)
			transform.localEulerAngles = endRotation;
		if(useScale)
			transform.localScale = endScale;
		if(useAlpha)
			panel.alpha = endAlpha;
	}
	
	private void DoFadeIn() {
		
		SetIn();
		
		passedTime = 0f;
		
		mainCam.enabled = false;
		
		doCheck = true;
		
		status = 1;
		
	}
	
	private void DoFadeOut() {
		
		passedTime = 0f;
		
		mainCam.enabled = false;
		
		status = 2;
		
	}
	
}
