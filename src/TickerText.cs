/*
 * Downloads the text at address, writes it into every label and enables the panels on success, or
 * disables the panels on error. FixedUpdate then scrolls the labels left 3.5 units per step and
 * wraps them back to 820 once they pass -820 minus the first label's width. HUDManager resets Xpos
 * to 820 when the menus reopen.
 */
using UnityEngine;
using System.Collections;

public class TickerText : MonoBehaviour {

	public UIPanel[] tickers;
	public UILabel[] labels;
	private string[] texts;
	public string address = "http://www.studio.example/SD_TickerText.txt";
	[HideInInspector]
	public float Xpos = 0;

	// Use this for initialization
	void Start () 
	{
		StartCoroutine ("LoadTexts");
	}
	
	IEnumerator LoadTexts () 
	{
		WWW request = new WWW (address);

		yield return request;
		
		//File can be downloaded   
		if (request.error == null) {				
			foreach (UIPanel pnl in tickers) 
				pnl.enabled = true;

			foreach (UILabel lbl in labels)
				lbl.text = request.text;

			Xpos = 820f;

		} else {
			foreach (UIPanel pnl in tickers) 
					pnl.enabled = false;
		}
	}


	void FixedUpdate () 
	{
		Xpos -= 3.5f;

		if (Xpos < -820 - labels[0].localSize.x)
			Xpos = 820;

		foreach (UILabel lbl in labels)
			lbl.gameObject.transform.localPosition = new Vector3 (Xpos,-41f,0f);

	}
}
