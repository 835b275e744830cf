/*
 * Swaps a track piece's renderers to mat two seconds after the car first comes within 15 units,
 * then removes itself. After the car is near, each 0.2 s poll restarts that wait while the car is
 * falling or frozen. A lost run removes the component without swapping.
 */
using UnityEngine;

public class TrackMaterial : MonoBehaviour 
{
		public Material mat;
		public Renderer[] renderers;
		
		[HideInInspector] public GameObject car;
		private CarDrive drive;

		void Start () 
		{
				drive = car.GetComponent<CarDrive>();
				InvokeRepeating("CheckDistance", 0, 0.2f);
		}

		private void CheckDistance()
		{
				if(drive.lost == true)
				{
						Destroy(this);
						return;
				}		

				if(Vector3.Distance(transform.position, car.transform.position) < 15)
				{
						CancelInvoke("CheckDistance");
						Invoke("SetMaterial", 2);
		
	InvokeRepeating("CheckCar", 0, 0.2f);				
				}
		}

			private void CheckCar()
			{
				if(drive.lost == true)
				{
						Destroy(this);

				}		
		else if(drive.fallDown == true)
				{
 				CancelInvoke("SetMaterial");
						Invoke("SetMaterial", 2);
				}
				else if(drive.freeze == true)
				{
						CancelInvoke("SetMaterial");
						Invoke("SetMaterial", 2);
				}

			}

		
		private void SetMaterial()
		{
				foreach(Renderer r in renderers) r.material = mat;
				Destroy (this);
		}
}
