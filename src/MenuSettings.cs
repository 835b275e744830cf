/*
 * Holds the music and sound on/off switches: Awake loads them from ObscuredPrefs, each toggle
 * saves them, and the labels are kept in step. A value of 0 means on and 1 means off, which lets
 * BGMusic multiply volumes by 1 minus the value.
 */
using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

public class MenuSettings : MonoBehaviour {

    /// <summary>
    /// Public so other components can read it each step; Awake fills it from the saved value.
    /// </summary>
    [HideInInspector] public int musicOff;
    [HideInInspector] public int soundsOff;

    public UILabel musicLabel;
    public UILabel soundLabel;

    void Awake()
    {
        musicOff = ObscuredPrefs.GetInt("MusicOff");
        soundsOff = ObscuredPrefs.GetInt("SoundOff");

        // Only the value 1 shows as OFF here.
        if (musicOff == 1)
        {
            musicLabel.text = "Music is [DD6666]OFF[-]";
        }
        else
        {
            musicLabel.text = "Music is [66DD66]ON[-]";
        }

        if (soundsOff == 1)
        {
            soundLabel.text = "Sounds are [DD6666]OFF[-]";
        }
        else
        {
            soundLabel.text = "Sounds are [66DD66]ON[-]";
        }
    }

	public void SwitchMusic()
    {
        if (musicOff == 0)
        {
            musicOff = 1;
            musicLabel.text = "Music is [DD6666]OFF[-]";
        }
        else
        {
            musicOff = 0;
            musicLabel.text = "Music is [66DD66]ON[-]";
        }

        // Saved at once, so the choice persists without a separate save step.
        ObscuredPrefs.SetInt("MusicOff", musicOff);
    }

    public void SwitchSound()
    {
        if (soundsOff == 0)
        {
            soundsOff = 1;
            soundLabel.text = "Sounds are [DD6666]OFF[-]";
        }
        else
        {
            soundsOff = 0;
            soundLabel.text = "Sounds are [66DD66]ON[-]";
        }

        ObscuredPrefs.SetInt("SoundOff", soundsOff);
    }
}
