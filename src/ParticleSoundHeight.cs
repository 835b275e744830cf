/*
 * Works like ParticleSound, but the clip is chosen from the fall height CarDrive passes in. The
 * sound and the particles play under separate cooldowns, and the object deactivates 3 seconds
 * after the last call. ResetSoundParticle, reached through RestartGame's BroadcastMessage, clears
 * both cooldowns and stops playback.
 */
using UnityEngine;

public class ParticleSoundHeight : MonoBehaviour 
{
		public AudioClip[] sounds;
		
		public float pitchRange = 0.2f;
		public float soundWait = 0.2f;
		public float particleWait = 0.5f;
		
		bool canPlaySound = true;
		bool canPlayParticle = true;
		
		private ParticleSystem particle;
		private MenuSettings settings;

		void Start () 
		{
				particle = GetComponent<ParticleSystem>();
		settings = GameObject.Find("HUD_Settings").GetComponent<MenuSettings>();
		}
		
		public void Execute (float height) 
		{
				AudioClip clip = sounds[0];
				
				// Heights up to 8 use the first clip, up to 20 the second, anything higher the
				// third; a height of 12 picks sounds[1], so the array needs at least three clips.
				if(height <= 8) 			clip = sounds[0]; 
				else if(height <= 20) clip = sounds[1]; 
				else 									clip = sounds[2]; 
				
				if(canPlaySound)
				{
						audio.pitch = Random.Range(1-pitchRange/2, 1+pitchRange/2);
						audio.PlayOneShot(clip);
						
						canPlaySound = false;
						Invoke("SoundReload", soundWait);
				}
				
				if(canPlayParticle)
				{
						particle.Play();
						
						canPlayParticle = false;
						Invoke("ParticleReload", particleWait);
				}
			
			audio.volume=1-settings.soundsOff;

				CancelInvoke("DeactivateParticle");
				Invoke("DeactivateParticle", 3);
		}
		
		private void SoundReload()
		{
				canPlaySound = true;
		}
		
		private void ParticleReload()
		{
				canPlayParticle = true;
		}
		
		private void DeactivateParticle()
		{
				gameObject.SetActive(false);
		}
		
		private void ResetSoundParticle()
		{
				CancelInvoke("SoundReload");
				CancelInvoke("ParticleReload");
				
				particle.Stop();
				particle.Clear();
				
				audio.Stop();
				
				canPlaySound = true;
				canPlayParticle = true;
		}
}
