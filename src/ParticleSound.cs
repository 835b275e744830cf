/*
 * Plays a random one-shot clip and the particle system on demand, each gated by its own cooldown
 * so repeat calls within soundWait or particleWait are dropped, and switches the object off 3
 * seconds after the latest call. CarDrive calls Execute on hits; RestartGame reaches
 * ResetSoundParticle through BroadcastMessage.
 */
using UnityEngine;

public class ParticleSound : MonoBehaviour 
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
		
		public void Execute () 
		{
				if(canPlaySound)
				{
						// Pitch spreads evenly around 1: a pitchRange of 0.2 gives 0.9 to 1.1.
						audio.pitch = Random.Range(1-pitchRange/2, 1+pitchRange/2);
						audio.PlayOneShot(sounds[Random.Range(0, sounds.Length)]);
						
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

				// Cancelling first keeps only the newest countdown, so steady hits keep the object
				// active.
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
