using Xunit;

public class JobTests
{
	[Fact]
	public void J6_SettingsSwitchesShowStoreAndSurviveALaunch ()
	{
		Play p = new Play (Scenes.Main).Run ("wait 4", "UI ShowSettingsScreen", "wait 4", "HUD_Settings SwitchMusic", "HUD_Settings SwitchSound");
		Assert.Equal ("Music is [DD6666]OFF[-]", Play.Text ("MusicLabel"));
		Assert.Equal ("Sounds are [DD6666]OFF[-]", Play.Text ("SoundLabel"));
		Assert.Equal (1, Play.Pref ("MusicOff"));
		p.Relaunch ();
		Assert.Equal ("Music is [DD6666]OFF[-]", Play.Text ("MusicLabel"));
		p.Run ("wait 4", "HUD_Settings SwitchSound");
		Assert.Equal ("Sounds are [66DD66]ON[-]", Play.Text ("SoundLabel"));
		Assert.Equal (0, Play.Pref ("SoundOff"));
	}
}
