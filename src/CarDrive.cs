/*
 * Moves the player car each physics step. While a short downward ray hits track, it pins the car
 * to the surface, turns it by the smoothed steering and pushes it along its right axis. When the
 * ray misses, it releases the car to gravity with a random tumble. The peak height reached is the
 * score, and falling below it, a layer 10 hit or a stall caught by CheckSpeed ends the run through
 * Lose.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class CarDrive : MonoBehaviour 
{
		[HideInInspector] public ObscuredInt score;
		
		[HideInInspector] private ObscuredFloat steer;
		[HideInInspector] private ObscuredFloat speed;
public ObscuredFloat maxVolume = 0.3f;
		
		/// <summary>
		/// Shadow opacity, moved 0.1 toward targetAlpha per SecondaryUpdate tick, so a full fade
		/// takes ten ticks.
		/// </summary>
		[HideInInspector] private ObscuredFloat alpha = 1.0f;
		[HideInInspector] private ObscuredFloat touchSteer;

		[HideInInspector] public ObscuredBool fallDown = false;
		/// <summary>
		/// Armed only after speed exceeds 1, so the stall test in CheckSpeed cannot end a run
		/// before the car gets moving.
		/// </summary>
		[HideInInspector] private ObscuredBool canCheckSpeed = false;
		[HideInInspector] public ObscuredBool lost = false;
		[HideInInspector] public ObscuredBool grounded = false;
		[HideInInspector] public ObscuredBool canDrive = true;
		
		[HideInInspector] private ObscuredBool _freeze;
		[HideInInspector] public ObscuredFloat topHeight;
		[HideInInspector] public ObscuredFloat collisionHeight;
		
		[HideInInspector] public ObscuredFloat targetAlpha = 1.0f;
		[HideInInspector] public ObscuredFloat targetVolume;

		/// <summary>
		/// Velocities from the last physics step, reapplied when freeze is cleared so the car
		/// resumes its motion.
		/// </summary>
		[HideInInspector] private ObscuredVector3 savedVelocity;
		[HideInInspector] private ObscuredVector3 savedAngVelocity;

		private RaycastHit hit;

		public LayerMask mask;
		public HUDManager HUD;
		
		public GameObject RaySX;
		public GameObject RayDX;

		public GameObject colliders;
		public GameObject wheelSX_FR;
		public GameObject wheelDX_FR;
		public GameObject wheelSX_RR;
		public GameObject wheelDX_RR;

		public GameObject shadow;
	
		public GameObject particleContainer;
		public ParticleSystem[] particles;
		
		public CameraManager cam;

		public BGMusic music;
		private MenuSettings settings;

		public PhysicMaterial driveMaterial;
		public PhysicMaterial lostMaterial;

	public UILabel MetersLabel;
	public UILabel ScoreLabel;
	public UILabel ScoreNumber;

		
		/// <summary>
		/// Outside a lost run, true mutes the engine, makes the body kinematic and freezes the
		/// camera; false restores maxVolume, the saved velocities, driving and the camera. After a
		/// loss only the flag changes.
		/// </summary>
		public ObscuredBool freeze
{
				get
        {
                return _freeze;
        }

				 set
                 
{
                _freeze = value;
           
				if(!lost)
				{
						if(_freeze)
						{
 						targetVolume = 0;
								rigidbody.isKinematic = true;
								canDrive = false;
								cam.freeze = true;
						}
						else
					
						{
						targetVolume = maxVolume;
								rigidbody.isKinematic = false;
								rigidbody.velocity = savedVelocity;
								rigidbody.angularVelocity = savedAngVelocity;
								canDrive = true;
								cam.freeze = false;
						}	
					}
					}  
}
		
		void Start () 
		{
			settings = GameObject.Find("HUD_Settings").GetComponent<MenuSettings>();
		
				colliders.SetActive(false);
		
				InvokeRepeating("SecondaryUpdate",0,Time.fixedDeltaTime*2);
		}

		private void SecondaryUpdate()
		{
			MetersLabel.text = score + " mt";
		
				audio.volume = Mathf.MoveTowards(audio.volume, targetVolume, 0.1f);
			audio.volume*=(1-settings.soundsOff);

				alpha = Mathf.MoveTowards(alpha, targetAlpha, 0.1f);
				shadow.renderer.sharedMaterial.color = new Color(1, 1, 1, alpha);
				
				if(alpha == 0) shadow.SetActive(false);
				else shadow.SetActive(true);
				
				if(freeze) return; 
				
				// Front wheels yaw steer*20 degrees (full steer gives 20) and roll back by speed
				// degrees per tick; rear wheels only roll.
				wheelDX_FR.transform.localEulerAngles = new Vector3(0, steer*20, wheelDX_FR.transform.localEulerAngles.z - speed);
				wheelSX_FR.transform.localEulerAngles = new Vector3(0, steer*20, wheelSX_FR.transform.localEulerAngles.z - speed);
				
				wheelSX_RR.transform.localEulerAngles -= new Vector3(0, 0, speed);
				wheelDX_RR.transform.localEulerAngles -= new Vector3(0, 0, speed);
		}

		/// <summary>
		/// Polled every 0.5 s once RestartGame schedules it; a car that once passed speed 1 and now
		/// drops below 0.2 while not frozen loses.
		/// </summary>
		private void CheckSpeed()
		{
				if(speed > 1 && lost == false)
				{
						canCheckSpeed = true;
				}

				if(speed < 0.2f && freeze == false && canCheckSpeed == true)
				{
						Lose();
				}
		}

		
		void FixedUpdate () 
		{
				// Unparenting and reparenting leaves the container's world rotation at identity
				// while it follows the car's position.
				particleContainer.transform.parent = null;
				particleContainer.transform.rotation = Quaternion.identity;
				particleContainer.transform.parent = transform;
				particleContainer.transform.localPosition = Vector3.zero;
				
				
				speed = rigidbody.velocity.magnitude;
				
				
				// With driving disabled the body is held kinematic and the rest of the step,
				// including score and loss checks, is skipped.
				if(canDrive == false)
		{	
			rigidbody.isKinematic = true;
			return;
		}
		else
		{
			rigidbody.isKinematic = false;
		}
		
				score = Mathf.FloorToInt(topHeight);
				collisionHeight = topHeight;
				
				Vector3 carUp = transform.up;
				Vector3 carRight = transform.right;
				
				steer = Mathf.SmoothStep(steer, touchSteer, 0.3f); 
				audio.pitch = 0.1f + speed/100;

				// Falling 0.65 below the peak loses: with topHeight 40, any y below 39.35 ends the
				// run.
				if(transform.position.y < topHeight-0.65f && lost == false)
				{
						Lose();
				}
				
				if(lost == true) return;
				
				if(Physics.Raycast(transform.position + carUp*0.1f, -Vector3.up, out hit, 0.3f, mask))
				{
						targetAlpha = 1;
						
						fallDown = false;
						// On track, gravity, free rotation and crash colliders are off, so the
						// code below alone moves the car.
						rigidbody.freezeRotation = true;
						rigidbody.useGravity = false;
						
						colliders.SetActive(false);

						Quaternion r1 = Quaternion.FromToRotation(carUp, hit.normal) * transform.rotation;
						transform.rotation = Quaternion.Lerp(transform.rotation, r1, 0.1f);

						Quaternion r2 = Quaternion.FromToRotation(Vector3.up, carUp);
						rigidbody.position = hit.point + r2*new Vector3(0, 0.15f, 0);

						// Turn per step grows with speed: full steer at speed 19 gives 0.5+19/47.5
						// = 0.9 degrees, applied to velocity and rotation alike so heading and
						// motion stay aligned.
						Quaternion r3 = Quaternion.AngleAxis((steer * (0.5f + speed/47.5f)), transform.up);
						rigidbody.velocity = r3 * rigidbody.velocity;
						rigidbody.rotation = r3 * rigidbody.rotation;
						
				// The push is 60 plus y/20 capped at 30, so it grows from 60 at ground level to 90
				// from y 600 up.
				rigidbody.AddForce(carRight * (60 + Mathf.Clamp(transform.position.y / 20, 0, 30)));
				
						if(transform.position.y > topHeight)
						{
								topHeight = transform.position.y;
						}
				}
				else if(fallDown == false)
				{
						targetAlpha = 0;
						
						fallDown = true;
						rigidbody.freezeRotation = false;
						rigidbody.useGravity = true;
						rigidbody.AddTorque((-transform.forward * 100) + transform.right * (Mathf.Sign(Random.Range(-1f,1f)) * Random.Range(4f, 5f)));
						
						colliders.SetActive(true);
				}
				
				savedVelocity = rigidbody.velocity;		
				savedAngVelocity = rigidbody.angularVelocity;		
		}
		
		/// <summary>
		/// Layer 10 hits end the run after a landing sound chosen by the drop from collisionHeight;
		/// layer 9 hits only play effects; either way the contact height becomes the next drop's
		/// reference.
		/// </summary>
		void OnCollisionEnter(Collision coll)
		{
				if(coll.gameObject.layer == 10)
				{
						particles[0].gameObject.SetActive(true);
						particles[0].GetComponent<ParticleSoundHeight>().Execute(collisionHeight - coll.contacts[0].point.y);
						
						if(lost == false)
						{
								Lose();
						}
				}
				else if(coll.gameObject.layer == 9)
				{
						particles[1].gameObject.SetActive(true);
						particles[1].GetComponent<ParticleSound>().Execute();
				}
				
				collisionHeight = coll.contacts[0].point.y;
		}
		
		void OnTriggerEnter(Collider coll)
		{
				if(coll.gameObject.layer == 4)
				{
						particles[2].gameObject.SetActive(true);
						particles[2].GetComponent<ParticleSound>().Execute();
				}
				
				if(coll.gameObject.layer == 11)
				{
						particles[3].gameObject.SetActive(true);
						particles[3].GetComponent<ParticleSound>().Execute();	
				}
		}
		
		/// <summary>
		/// Stops the stall check, plays nature ambience below 200 meters and wind otherwise, gives
		/// crash colliders lostMaterial, fades the engine and shows the score, singular only for
		/// exactly 1.
		/// </summary>
		private void Lose()
		{
				CancelInvoke("CheckSpeed");

				lost = true;
			  cam.loose = true;
				
				canCheckSpeed = false;
	  		
	  		
	  		if(score < 200) music.ambient.clip = music.natureClip; 
	  		else music.ambient.clip = music.windClip;
	  		
	  		music.ambient.Play();
	  		music.phase = 2;
	  		
	  		foreach(Transform child in colliders.transform)
				{
						child.collider.material = lostMaterial;
				}
								
				CancelInvoke("VolumeUp");
				targetVolume = 0;
				
				EndSteer();
				
				HUD.EndGame();
				
				ScoreNumber.text = "" + score;

				if(score == 1)
				{
					ScoreLabel.text = "METER";
				}
				else
				{
					ScoreLabel.text = "METERS";					
				}

		}
		
 public void StartSteer_SX ()
 {
 touchSteer = -1;
 
 }

 public void StartSteer_DX ()
 {
 touchSteer = 1;
 }
		
		public void EndSteer()
		{
				touchSteer = 0;
		}
}
