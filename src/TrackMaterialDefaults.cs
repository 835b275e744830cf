/*
 * Switches renderers between baseMat and mat: RestartGame calls SetBaseMaterial, then Activate
 * schedules mat after 3.2 s. Polling every 0.2 s pushes the swap back to 4 s while the car falls
 * or is frozen, and a lost run cancels both the swap and the polling.
 */
using UnityEngine;

public class TrackMaterialDefaults : MonoBehaviour 
{
		public Material mat;
		public Material baseMat;
		public GameObject car;
		public Renderer[] renderers;
		private CarDrive drive;

void Start () 
{
		drive = car.GetComponent<CarDrive>();
}
		
public void Activate ()
		{
Invoke("SetMaterial", 3.2f);
InvokeRepeating("CheckCar", 0.0f, 0.2f);
		}

				private void CheckCar()
				{
				if(drive.lost == true)
				{
							CancelInvoke("SetMaterial");
					CancelInvoke("CheckCar");			
					}
				else if(drive.fallDown == true)
				{
 				CancelInvoke("SetMaterial");
						Invoke("SetMaterial", 4);
				}
				else if(drive.freeze == true)
				{
						CancelInvoke("SetMaterial");
						Invoke("SetMaterial", 4);
				}

				}
		
		public void SetMaterial()
		{
				foreach(Renderer r in renderers) r.material = mat;

			}

		public void SetBaseMaterial()
		{
		foreach(Renderer r in renderers) r.material = baseMat;
		}

}
