/*
 * Plays layered background music: an intro followed by a looping track and a drum layer, plus an
 * ambient loop. Start builds the four AudioSources, and PlayIntro begins phase 1. FixedUpdate then
 * sets pitch and volume from the player car's height on each physics step, fades everything out in
 * phase 2, and finally scales the volumes by the MenuSettings music and sound switches.
 */
using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

public class BGMusic : MonoBehaviour {

    [HideInInspector] public AudioSource intro;
    [HideInInspector] public AudioSource loop;
    [HideInInspector] public AudioSource drum;
    [HideInInspector] public AudioSource ambient;

    public AudioClip introClip;
    public AudioClip loopClip;
    public AudioClip drumClip;
    public AudioClip natureClip;
    public AudioClip windClip;

    public GameObject playerCar;

    private MenuSettings settings;

    /// <summary>
    /// 1 means music is playing and 2 fades it out; PlayIntro is the only place in this class that
    /// sets a value.
    /// </summary>
    public ObscuredInt phase = 0;

    public ObscuredBool paused = false;

    private ObscuredFloat pitchValue = 1f;

	// Use this for initialization
	void Start () {
        settings = GameObject.Find("HUD_Settings").GetComponent<MenuSettings>();

        intro = this.gameObject.AddComponent<AudioSource>();
        intro.clip = introClip;
        intro.playOnAwake = false;
        intro.loop = false;

        loop = this.gameObject.AddComponent<AudioSource>();
        loop.clip = loopClip;
        loop.playOnAwake = false;
        loop.loop = true;

        drum = this.gameObject.AddComponent<AudioSource>();
        drum.clip = drumClip;
        drum.playOnAwake = false;
        drum.loop = true;

        ambient = this.gameObject.AddComponent<AudioSource>();
        ambient.clip = natureClip;
        ambient.playOnAwake = false;
        ambient.loop = true;
	}

    void PlayIntro()
    {
        // DestroyIntro removes the intro source after each playback, so it is rebuilt here when
        // missing.
        if (!intro)
        {
            intro = this.gameObject.AddComponent<AudioSource>();
            intro.clip = introClip;
            intro.playOnAwake = false;
            intro.loop = false;
        }

        intro.pitch = 1;
        loop.pitch = 1;
        drum.pitch = 1;

        phase = 1;

        intro.Play();

        // Loop and drum are scheduled to start exactly when the intro clip ends.
        loop.PlayDelayed(introClip.length);
        drum.PlayDelayed(introClip.length);

        CancelInvoke("DestroyIntro");
        // Cancelling first stops an earlier pending DestroyIntro from removing this new intro
        // early.
        Invoke("DestroyIntro", introClip.length);
    }
    
    public void StopAll()
    {
        if (intro != null)
            intro.Stop();

        loop.Stop();
        drum.Stop();
    }

    void DestroyIntro()
    {
        Destroy(intro);
    }

	void FixedUpdate()
    {
        if (phase == 1)
        {
            // Pitch rises with height: y = 100 gives 1.0, y = 400 gives 1.1, and from y = 550 up
            // it stays clamped at 1.15.
            pitchValue = Mathf.Clamp(1f + (playerCar.transform.position.y-100f)/3000f, 1f, 1.15f);
            loop.pitch = pitchValue;
            drum.pitch = pitchValue;

            // The drums fade in between heights 300 and 600, so y = 450 gives a volume of 0.5.
            drum.volume = Mathf.Clamp01((playerCar.transform.position.y - 300f) / 300f);
            loop.volume = 1f;

            // Pausing ducks the loop and the intro to 0.2 and cuts the drum to a fifth of its
            // height-based volume.
            if (paused)
            {
                loop.volume = 0.2f;
                drum.volume /= 5f;
            }

            if (intro)
            {
                intro.volume = 1f;
                
                if (paused)
                    intro.volume = 0.2f;
            }

            // Ambient fades out by 0.015 per step while music plays, and climbs back toward 0.3 by
            // 0.005 per step otherwise.
            if (ambient.volume > 0f)
                ambient.volume -= 0.015f;
        }
        else
        {
            if (ambient.volume < 0.3f)
                ambient.volume += 0.005f;
        }
        
        if(phase == 2)
        {
            loop.pitch -= 0.005f;
            loop.volume -= 0.01f;

            drum.pitch -= 0.005f;
            drum.volume -= 0.01f;

            if (intro)
            {
                intro.pitch -= 0.005f;
                intro.volume -= 0.01f;
            }
        }

        // Volumes are set or adjusted on every step, so multiplying by 1 - musicOff (0 or 1) keeps
        // them silent while the switch is off.
        if (intro)
            intro.volume *= 1 - settings.musicOff;

        loop.volume *= 1 - settings.musicOff;
        drum.volume *= 1 - settings.musicOff;
        ambient.volume *= 1 - settings.soundsOff;
    }
}
