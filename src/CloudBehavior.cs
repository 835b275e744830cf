using UnityEngine;

public class CloudBehavior : MonoBehaviour 
{
	private float increment;
	private GameObject cam;
    
	public float speed = 0.01f;
    
	void Start ()
	{
        cam = GameObject.Find("MainCamera");

		//to be shure it won't move, it resets the material on the graphics card
		renderer.sharedMaterial.SetTextureOffset ("_MainTex", Vector2.zero);
		
		// randomize it a bit, so all of them won't move at the same velocity
		increment = Random.Range (0f, 1f);

        // Roughly 30 updates per second.
        InvokeRepeating ("UpdateRoutine", 0.0001f, 0.033333335f);
    }

	private void UpdateRoutine ()
	{
        // Transparent until the camera is 35 units above the cloud and fully opaque at 75 above.
        var alpha = Mathf.Clamp01 ((cam.transform.position.y - 35 - transform.position.y)/40);

        // The material is shared, so every cloud on it takes the alpha and offset last written by
        // any instance.
        renderer.sharedMaterial.color = new Color(1f,1f,1f,alpha);

        if(!renderer.isVisible) //only if visible!
		    return;

        // decrease the offset over speed at 33 fps
        increment -= speed;

        // get it to stay between 0 and 1 - for some reason, alpha doesn't like when the texture is out of bounds
        increment = Mathf.Repeat (increment, 1f);
		
		
        // do the actual offseting of the texture, x for X offset, y for clouds height
        renderer.sharedMaterial.SetTextureOffset ("_MainTex", new Vector2 (increment, increment / 1.5f));
	}
}
