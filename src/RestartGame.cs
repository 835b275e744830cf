/*
 * Returns a finished run to its starting state by reaching into other scene objects. It clears the
 * generated track, moves the car to the spawn point and resets CarDrive's flags, collider
 * materials and height baseline. It then restarts the music, the track material timing, the arrow
 * buttons and the interstitial load.
 */
using UnityEngine;

public class RestartGame : MonoBehaviour
{
		public GameObject car;
		public GameObject TrackDefaults;
		public GameObject PlayerCarObject;
		public GameObject PlayerSpawnPoint;
		
		public void Restart()
		{
				GameObject generator = GameObject.Find("TrackGenerator");																				
				generator.GetComponent<TrackGen>().Reset();
		
				GameObject.Find("MainCamera").GetComponent<CameraManager>().loose=false;
				
			BGMusic music = GameObject.Find("BGM").GetComponent<BGMusic>();
				
				car.transform.position = PlayerSpawnPoint.transform.position;
				car.transform.rotation = PlayerSpawnPoint.transform.rotation;

			  car.rigidbody.isKinematic = false;
			  car.rigidbody.velocity = Vector3.zero;
				
				// Reaches the private ResetSoundParticle on the car's sound-and-particle
				// components, clearing cooldowns and stopping effects.
				car.BroadcastMessage("ResetSoundParticle");

				CarDrive drive = car.GetComponent<CarDrive>();
				foreach(Transform c in drive.colliders.transform)
				{
						c.collider.material = drive.driveMaterial;
				}
				
				drive.targetVolume = drive.maxVolume;
				
				// Resetting topHeight to the spawn height keeps FixedUpdate's fall check from
				// firing at once; CheckSpeed starts after 1 s and repeats every 0.5 s.
				drive.topHeight = car.transform.position.y;
				drive.canDrive = true;
				drive.grounded=false;
				drive.lost=false;
				drive.InvokeRepeating("CheckSpeed",1.0f,0.5f);
			
			music.Invoke("PlayIntro", 0.3f);

			TrackDefaults.GetComponent<TrackMaterialDefaults>().SetBaseMaterial();
			TrackDefaults.GetComponent<TrackMaterialDefaults>().Activate();
			
	GameObject.Find("CloudStratus_Low").renderer.material.color = new Color(1,1,1,0);
	GameObject.Find("BTN_ArrowSX").GetComponent<LowerAlpha>().alpha=2;
	GameObject.Find("BTN_ArrowDX").GetComponent<LowerAlpha>().alpha=2;

GameObject.Find("UI").GetComponent<AdvertisingManager>().LoadInterstitial();
		}
}
