/*
 * Every frame after updates, recalculates the UI root's manual height from the screen width and
 * the screen height minus 50 pixels, so the layout follows the aspect ratio.
 */
using UnityEngine;

public class HorizontalGUI : MonoBehaviour {

	private UIRoot Gui;
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat size = 80;

	void Start () 
	{
		Gui = gameObject.GetComponent<UIRoot>();
	}

	void LateUpdate () 
	{
		float screenWidth = Screen.width;
		float screenHeight = Screen.height-50;
        
		Gui.manualHeight = (int)((size/screenWidth*screenHeight/2)+(0.66666f-screenWidth/screenHeight)*4.2f);
    }
}
