/*
 * At start, clones shadowPiece under this object's parent, at its x and z with height fixed at
 * 0.3.
 */
using UnityEngine;

public class PlaceShadow : MonoBehaviour
{
		public GameObject shadowPiece;
		
		void Start () 
		{
				GameObject newShadow = (GameObject)Instantiate(shadowPiece, new Vector3(transform.position.x, 0.3f, transform.position.z), transform.rotation);
				newShadow.transform.parent = transform.parent;
		}
}
