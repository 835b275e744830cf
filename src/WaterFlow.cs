using UnityEngine;

public class WaterFlow : MonoBehaviour 
{

	private float increment_A;
	private float increment_B;

	public float speed = 0.01f;

	void FixedUpdate ()
	{
		// decrease the offsets over speed at 50 fps
		increment_A -= speed/4;
		// The second layer scrolls twice as fast as the first, so the two textures drift against
		// each other.
		increment_B -= speed/2;

		// get it to stay between 0 and 1
		increment_A = Mathf.Repeat (increment_A, 1f);
		// Wrapped to 0..1 so the offsets stay small however long the scene runs.
		increment_B = Mathf.Repeat (increment_B, 1f);
		
		// do the actual offseting of the texture, x for X offset, y for clouds height
		renderer.sharedMaterial.SetTextureOffset ("_MainTex", new Vector2 (0f, increment_A));
		// Written to the shared material, so every object using it scrolls together.
		renderer.sharedMaterial.SetTextureOffset ("_SecondTex", new Vector2 (0f, increment_B));
	}
}
