// Settings (J11, J13): sound switched off, language chosen, quality changed, progress reset.
using UnityEngine;
using Xunit;

public class SettingsTests : GameTest
{
	[Fact]
	public void SoundOffStopsWhatPlaysSilencesTheRestAndSurvivesARestart()
	{
		BootToMenu();
		var sender = new object();
		// A looping Rails sound is started first, so that switching sounds off has something to
		// stop.
		SoundManager.PlaySound(sender, "Rails", true);
		Assert.True(Playing("Rails"));
		Assert.True(Play.TapButton("OnSettings"));
		Play.StepSeconds(1f);
		Assert.True(Play.TapButton("OnSound"));
		// Switching sounds off stops Rails at once. The Back tap then makes no Button sound, while
		// the Epic music keeps playing.
		Assert.False(Playing("Rails"));
		Assert.True(Play.TapButton("OnBack"));
		Assert.False(Playing("Button"));
		Assert.True(Playing("Epic"));
		RestartToMenu();
		Assert.False(SoundManager.CanPlaySounds);
		Assert.True(SoundManager.CanPlayMusic);
	}

	[Fact]
	public void LanguageChosenInItsPopupIsTickedRememberedAndShown()
	{
		BootToMenu();
		Assert.True(Play.TapButton("OnSettings"));
		Play.StepSeconds(1f);
		Assert.True(Play.TapButton("OnLanguage"));
		LanguagePopup popup = Popup<LanguagePopup>();
		// Before any choice, the first language button is ticked.
		Assert.True(popup.LanguageButtons[0].GetComponent<CheckButton>().checkBox.activeSelf);
		Play.StepSeconds(1f);
		// OnLanguage7 is the seventh button, index 6, and it selects "ko". The tick moves to it
		// from the first button.
		Assert.True(Play.TapButton("OnLanguage7"));
		Assert.Equal("ko", LocaleManager.CurLang);
		Assert.True(popup.LanguageButtons[6].GetComponent<CheckButton>().checkBox.activeSelf);
		Assert.False(popup.LanguageButtons[0].GetComponent<CheckButton>().checkBox.activeSelf);
		// A key with no text comes back unchanged.
		Assert.Equal("NoSuchKey", LocaleManager.GetText("NoSuchKey"));
		RestartToMenu();
		Assert.Equal("ko", LocaleManager.CurLang);
		Assert.True(Play.TapButton("OnSettings"));
		Play.StepSeconds(1f);
		Assert.True(Play.TapButton("OnQuality"));
		// After the restart the quality popup shows the Korean text, so the chosen language is
		// applied at boot.
		Assert.Equal("그래픽 품질", Popup<QualityPopup>().text.text);
	}

	[Fact]
	public void ChangedQualityReloadsTheMenuWithTheLowModels()
	{
		BootToMenu();
		MainMenuManager before = MainMenuManager.instance;
		Play.TapButton("OnSettings");
		Play.StepSeconds(1f);
		Assert.True(Play.TapButton("OnQuality"));
		Play.StepSeconds(1f);
		// On1 selects the LOW hardware level.
		Assert.True(Play.TapButton("On1"));
		Assert.Equal(HardwareLevel.LOW, Platform.hardwareLevel);
		Assert.True(Play.TapButton("OnBack"));
		// The reload is detected by a new, non-null MainMenuManager instance replacing the one
		// captured before.
		Until(() => MainMenuManager.instance != before && MainMenuManager.instance != null, "menu reloaded");
		Assert.Equal("Prefabs/MenuLow/", MainMenuManager.GetPath());
	}

	[Fact]
	public void ResetProgressStartsOverWithTheOpeningButKeepsPurchases()
	{
		// Progress, achievement progress and a bought pack are all saved before the boot, so the
		// reset below has something to clear.
		PlayerProfile.CompleteLevel(0, 1, 3, 12f);
		SaveManager.SaveAchProgress(5, "AchMIRROR");
		SaveManager.SaveBoughtFlies("FFEnergyPack2", 1);
		BootToMenu();
		Play.TapButton("OnSettings");
		Play.StepSeconds(1f);
		Assert.True(Play.TapButton("OnReset"));
		Play.StepSeconds(1f);
		Assert.True(Play.TapButton("OnOK"));
		Until(() => Application.loadedLevelName == "CSOpening", "the opening again");
		// The reset clears levels and achievement progress and sets first launch again, but the
		// bought pack count stays 1.
		Assert.True(PlayerProfile.isFirstLaunch);
		Assert.Equal(LevelState.CLOSED, PlayerProfile.instance[0][1].levelState);
		Assert.Equal(0, AchManager.instance.achievmentsDB["AchMIRROR"].progress);
		Assert.Equal(1, SaveManager.GetBoughtFlies("FFEnergyPack2"));
	}
}
