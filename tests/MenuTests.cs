/*
 * Tests for the menu scenes: the splash rotation, the chapter ring, pack and level selection,
 * settings, tutorials, trophies and the shop. Menu, Load and Level open scenes, mouse and click
 * commands drive the UI, and the checks read titles in TopLeftText, sprite names and PlayerPrefs.
 * Pack keys go into PlayerPrefs before a screen is opened, because the screen reads them when it
 * is drawn. Where a test changes a key partway through, it clicks a tab again so the page is
 * redrawn. Purchases and links are checked by the lines they write to the output.
 */
using UnityEngine;
using Xunit;

// The splash, the chapter menu and its pages, the shop.
public class MenuTests : GameTest
{
	[Fact]
	public void SplashScreensTakeTurnsThenTheMainMenuLoads()
	{
		Load("splash");
		var banner = Find("Banner").renderer;
		// The banners cycle Splash1, Splash2 and Splash3 one second apart and wrap to Splash1; the
		// main menu loads after about 3.65 s in all (1.05 + 1 + 1 + 0.6).
		Assert.Equal("Splash1", banner.material.name);
		Run("wait 1.05");
		Assert.Equal("Splash2", banner.material.name);
		Run("wait 1");
		Assert.Equal("Splash3", banner.material.name);
		Run("wait 1");
		Assert.Equal("Splash1", banner.material.name);
		Assert.Equal("splash", Application.loadedLevelName);
		Run("wait 0.6");
		Assert.Equal("mainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void DraggingTurnsTheRingAndSnapsTheNearestCardToTheCentre()
	{
		Menu();
		// During the 1100 px leftward drag the markers already show page 2. After release and 1 s,
		// the ring snaps card 1 to x 0 at double scale while card 0 returns to scale 1.
		Run("mouse 1000 400 down", "mouse 500 400 move", "mouse -100 400 move");
		Assert.Equal("PAGE-MARKERS-N", SpriteOf("ChapterPage2"));
		Assert.Equal("PAGE-MARKERS-D", SpriteOf("ChapterPage1"));
		Run("mouse -100 400 up", "wait 1");
		Assert.Equal(0, Find("1").transform.position.x, 2);
		Assert.Equal(2, Find("1").transform.localScale.x, 1);
		Assert.Equal(1, Find("0").transform.localScale.x, 1);
	}

	[Fact]
	public void PacksOpenByTheirUnlockOrShowTheUnlockPopupAndTheShop()
	{
		// With 100 stars and Ch2Unlocked, card 2 opens by its key, while card 3 stays locked and
		// shows 100 of its 150 stars.
		PlayerPrefs.SetInt("TotalStarCount", 100);
		PlayerPrefs.SetInt("Ch2Unlocked", 1);
		Menu();
		Assert.False(Child("2", "Lock").renderer.enabled);
		Assert.True(Child("3", "Lock").renderer.enabled);
		Run("click 0");
		Assert.Equal("BEGINNER", Text("TopLeftText"));
		Assert.True(Active("FreeLevels"));
		// From card 0 a 2048 px drag reaches card 2, and from there another 1024 px reaches card
		// 3; each drag is followed by a 1 s wait so the snap ends before the click.
		Run("click TopLeftBackButton", "mouse 1000 400 down", "mouse -1048 400 move", "mouse -1048 400 up", "wait 1", "click 2");
		Assert.Equal("PRO", Text("TopLeftText"));
		Assert.True(Active("LockedLevels"));
		Run("click TopLeftBackButton", "mouse 1000 400 down", "mouse -24 400 move", "mouse -24 400 up", "wait 1", "click 3");
		Assert.Equal("EXPERT", Text("UnlockPackName"));
		Assert.Equal("100/150", Text("UnlockStars"));
		// While the popup is open, swipes don't turn the ring.
		float x = Find("ChaptersPlane").transform.position.x;
		Run("mouse 1000 400 down", "mouse 0 400 move", "mouse 0 400 up");
		Assert.Equal(x, Find("ChaptersPlane").transform.position.x);
		// Buy on the unlock popup closes it and opens the shop on the chapter offers at page 2.
		Run("click UnlockPopupBuyButton");
		Assert.False(Active("ChapterUnlockPopup"));
		Assert.Equal("SHOP", Text("TopLeftText"));
		Assert.True(Active("StoreChaptersGroup"));
		Assert.Equal("PAGE-MARKERS-N", SpriteOf("StorePage2"));
		Assert.True(Active("StoreHomeButton"));
	}

	[Fact]
	public void LevelButtonsShowStarsPageBySwipeAndStartTheirLevel()
	{
		PlayerPrefs.SetInt("Ch1Unlocked", 1);
		// A best of two stars on Chapter 2 level 6 shows two lit stars and one dark star.
		PlayerPrefs.SetInt("Ch2Lv6StarCount", 2);
		Menu();
		// Card 1 is the Amateur pack, opened by Ch1Unlocked; its button for Chapter 2 level 6 is
		// numbered 2 within the pack.
		Run("mouse 1000 400 down", "mouse -24 400 move", "mouse -24 400 up", "wait 1", "click 1");
		Assert.Equal("2", Child("Ch2:Lv6", "Number").GetComponent<UILabel>().text);
		Assert.Equal(new[] { "LEVEL-STAR-N", "LEVEL-STAR-N", "LEVEL-STAR-D" }, new[] { SpriteOf(Child("Ch2:Lv6", "Star1")), SpriteOf(Child("Ch2:Lv6", "Star2")), SpriteOf(Child("Ch2:Lv6", "Star3")) });
		Assert.False(Active("LeftArrow"));
		// A 300 px swipe left turns to page 2, the last, which hides the right arrow; a swipe
		// right turns back.
		Run("mouse 700 300 down", "mouse 400 300 up");
		Assert.Equal("PAGE-MARKERS-N", SpriteOf("LevelPage2"));
		Assert.True(Active("LeftArrow"));
		Assert.False(Active("RightArrow"));
		Run("mouse 400 300 down", "mouse 700 300 up");
		Assert.Equal("PAGE-MARKERS-N", SpriteOf("LevelPage1"));
		// A level button stores its level in LoadingLevel and loads its chapter's scene.
		Run("click Ch3:Lv7");
		Assert.Equal(7, PlayerPrefs.GetInt("LoadingLevel"));
		Assert.Equal("Chapter_03_911", Application.loadedLevelName);
		Menu();
		// Card 0 is the Beginner pack; its Chapter 2 level 3 button stores chapter 2 and level 3
		// and loads Chapter_02_NYCD.
		Run("click 0", "click Ch2:Lv3");
		Assert.Equal(2, PlayerPrefs.GetInt("LoadingChapter"));
		Assert.Equal(3, PlayerPrefs.GetInt("LoadingLevel"));
		Assert.Equal("Chapter_02_NYCD", Application.loadedLevelName);
	}

	[Fact]
	public void MenuScreensOpenWithTheirTitlesAndBackWalksTheHistory()
	{
		Menu();
		// The top button for the open screen shows its pressed sprite, and the pressed sprite
		// moves to Settings when that screen opens.
		Assert.Equal("CHAPTER SELECT", Text("TopLeftText"));
		Assert.Equal("HOME-P", SpriteOf("HomeButton"));
		Run("click SettingsButton");
		Assert.Equal("SETTINGS", Text("TopLeftText"));
		Assert.Equal("SETTINGS-P", SpriteOf("SettingsButton"));
		Run("click TutorialsTab");
		Assert.True(Active("TutorialControls"));
		// Back walks a history: it first leaves the tutorials tab, then returns from trophies to
		// settings, then from settings to chapter select.
		Run("click TopLeftBackButton");
		Assert.Equal("SETTINGS", Text("TopLeftText"));
		Assert.False(Active("TutorialControls"));
		Run("click TrophiesButton");
		Assert.Equal("TROPHY COLLECTION", Text("TopLeftText"));
		Assert.False(Active("Settings"));
		Run("click TopLeftBackButton");
		Assert.Equal("SETTINGS", Text("TopLeftText"));
		Run("click TopLeftBackButton");
		Assert.Equal("CHAPTER SELECT", Text("TopLeftText"));
		Assert.True(Active("ChaptersPlane"));

		// Sound off is saved as 0 and mutes the listener at once.
		Run("click SoundButton");
		Assert.Equal(0, PlayerPrefs.GetInt("SoundEnabled"));
		Assert.Equal("SOUND-OFF-N", SpriteOf("SoundButton"));
		Assert.Equal(0, AudioListener.volume);
		// The quit confirmation freezes time until it is answered; No restores time, and Yes sets
		// Engine.quit.
		Run("key Escape");
		Assert.True(Active("QuitConfirmation"));
		Assert.Equal(0, Time.timeScale);
		Run("click QuitNoButton");
		Assert.False(Active("QuitConfirmation"));
		Assert.Equal(1, Time.timeScale);
		Run("key Escape", "click QuitYesButton");
		Assert.True(Engine.quit);
	}

	[Fact]
	public void DrivingSettingsAreSavedShownAndReachALiveVehicle()
	{
		// The pause settings open on the driving controls tab with the wheel selected and the
		// sensitivity slider's collider off.
		Level("Chapter_03_911", 3);
		Run("click PauseButton", "click PauseSettingsButton");
		Assert.True(Active("DrivingControls"));
		Assert.Equal("TAB-P", SpriteOf(Child("ControlsTab", "Face")));
		Assert.Equal("WHEEL-N", SpriteOf(Child("UseSteeringWheelButton", "Face")));
		Assert.False(Find("SensitivitySlider").collider.enabled);
		// Flip saves LeftHanded and shows the left steering wheel; choosing tilt then saves
		// Accelerometer and swaps which button looks selected.
		Run("click FlipSteeringButton");
		Assert.Equal("LeftHanded", PlayerPrefs.GetString("ControlMode"));
		Assert.True(Active("FlipChecked"));
		Assert.True(Active("SteeringWheelLeft"));
		Run("click UseTiltButton");
		Assert.Equal("Accelerometer", PlayerPrefs.GetString("ControlMode"));
		Assert.Equal("TILT-N", SpriteOf(Child("UseTiltButton", "Face")));
		Assert.Equal("WHEEL-D", SpriteOf(Child("UseSteeringWheelButton", "Face")));
		// A slider change is saved and reaches the live vehicle's TiltSensitivity at once; reset
		// restores 0.6.
		Run("slide SensitivitySlider 0.75");
		Assert.Equal(0.75f, PlayerPrefs.GetFloat("AccelSensitivity"));
		Assert.Equal(0.75f, Vehicle.TiltSensitivity);
		Run("click SensitivityResetButton");
		Assert.Equal(0.6f, PlayerPrefs.GetFloat("AccelSensitivity"));
		Run("click TutorialsTab");
		Assert.False(Active("DrivingControls"));
		Assert.Equal("TAB-N", SpriteOf(Child("ControlsTab", "Face")));
		Run("click AutoRepairTab");
		Assert.True(Active("AutoRepairControls"));
		Run("click PauseSettingsBackButton");
		// After settings close, the vehicle steers by tilt, from the Accelerometer mode saved
		// above.
		Assert.True(Vehicle.TiltControl);
	}

	[Fact]
	public void FirstLaunchWalksThroughSettingsThenTutorials()
	{
		// Opened directly without SettingsDemoPlayed, the chapter menu starts in settings as a
		// walk-through: there is no back button, and close and the tutorials tab are disabled
		// until a control is chosen.
		Load("ChapterMenu");
		Assert.Equal("SETTINGS", Text("TopLeftText"));
		Assert.False(Active("BackButtonGroup"));
		Assert.False(Find("SettingsCloseButton").collider.enabled);
		Assert.False(Find("TutorialsTab").collider.enabled);
		// Choosing the wheel opens the tutorials and enables close; closing saves
		// SettingsDemoPlayed and RightHanded and returns to chapter select.
		Run("click UseSteeringWheelButton");
		Assert.True(Active("TutorialControls"));
		Assert.True(Find("SettingsCloseButton").collider.enabled);
		Run("click SettingsCloseButton");
		Assert.Equal(1, PlayerPrefs.GetInt("SettingsDemoPlayed"));
		Assert.Equal("RightHanded", PlayerPrefs.GetString("ControlMode"));
		Assert.Equal("CHAPTER SELECT", Text("TopLeftText"));
		Assert.True(Active("BackButtonGroup"));
		Assert.False(Active("Settings"));
	}

	[Fact]
	public void TutorialsPageThroughThreePagesStartingFromTheControlMode()
	{
		// In Accelerometer mode the first tutorial page shows tilt rather than the wheel.
		PlayerPrefs.SetString("ControlMode", "Accelerometer");
		Menu();
		Run("click SettingsButton", "click TutorialsTab");
		Assert.True(Active("TutorialTilt"));
		Assert.False(Active("TutorialSteeringWheel"));
		Assert.False(Active("TutorialPreviousButton"));
		// There are three pages: Next hides on the third and Previous on the first, so two
		// Previous clicks return from page 3 to page 1.
		Run("click TutorialNextButton");
		Assert.Equal("PageIndicator2", SpriteOf("TutorialPageControl"));
		Assert.True(Active("TutorialDamageMeter"));
		Run("click TutorialNextButton");
		Assert.Equal("PageIndicator3", SpriteOf("TutorialPageControl"));
		Assert.True(Active("TutorialStars"));
		Assert.False(Active("TutorialNextButton"));
		Run("click TutorialPreviousButton", "click TutorialPreviousButton");
		Assert.Equal("PageIndicator1", SpriteOf("TutorialPageControl"));
	}

	[Fact]
	public void TrophiesLightForCompleteChaptersAndSlideBetweenPages()
	{
		// Chapter 2 is marked complete, so its trophy lights while Chapter 1's stays dark.
		PlayerPrefs.SetInt("Ch2Progress", GameManager.kProgressAfterFinishingAllLevels);
		Menu();
		Run("click TrophiesButton");
		Assert.Equal("NYCD-N", SpriteOf("2"));
		Assert.True(Child("2", "TrophyLight").GetComponent<UISprite>().enabled);
		Assert.Equal("SBD-d", SpriteOf("1"));
		Assert.False(Child("1", "TrophyLight").GetComponent<UISprite>().enabled);
		// Clicking a won trophy shows no message; an unwon trophy shows its title until OK is
		// clicked.
		Run("click 2");
		Assert.False(Active("TrophyMessage"));
		Run("click 1");
		Assert.Equal("SCHOOL BUS DRIVER", Text("TrophyMessageTitle"));
		Run("click TrophyOkButton");
		Assert.False(Active("TrophyMessage"));
		// The right arrow slides the holder left past -700 to the last page, which hides that
		// arrow and shows the left one.
		Run("click TrophiesRightArrow", "wait 1");
		Assert.True(Find("TrophiesHolder").transform.localPosition.x < -700);
		Assert.True(Active("TrophiesLeftArrow"));
		Assert.False(Active("TrophiesRightArrow"));
	}

	[Fact]
	public void AutoRepairSwitchShowsItsCountOrBecomesABuyButton()
	{
		Menu();
		Run("click SettingsButton", "click AutoRepairTab");
		// With no stored repairs the switch acts as a buy button that leads to the shop's
		// auto-repair group, and the green light stays off.
		Assert.Equal("BUY AUTO REPAIR", Text("AutoRepairButtonLabel"));
		Assert.False(Find("GreenOnOff").GetComponent<UISprite>().enabled);
		Run("click AutoRepairOnOffButton");
		Assert.Equal("SHOP", Text("TopLeftText"));
		Assert.True(Active("StoreAutoRepairGroup"));

		// Three stored repairs turn it back into a switch that shows the count; switching it on
		// saves AutoRepairOn as 1.
		PlayerPrefs.SetInt("AvailableAutoRepairs", 3);
		Run("click SettingsButton", "click AutoRepairTab");
		Assert.Equal("AUTO REPAIR", Text("AutoRepairButtonLabel"));
		Assert.Equal("3", Text("AutoRepairCount"));
		Run("click AutoRepairOnOffButton");
		Assert.Equal(1, PlayerPrefs.GetInt("AutoRepairOn"));
		Assert.Equal("AUTO-REPAIR-ON", SpriteOf("GreenOnOff"));
		// Unlimited repairs show as ∞ once the tab is redrawn.
		PlayerPrefs.SetInt("UnlimitedAutoRepair", 1);
		Run("click AutoRepairTab");
		Assert.Equal("∞", Text("AutoRepairCount"));
	}

	[Fact]
	public void ShopPagesTheChapterOffersAndBillingAnswersUnpaid()
	{
		Menu();
		// The shop's chapter offers span three pages; the left arrow hides on the first page and
		// the right arrow on the last.
		Run("wait 0.1", "click StoreButton");
		Assert.Equal("SHOP", Text("TopLeftText"));
		Assert.True(Active("StoreChaptersGroup"));
		Assert.False(Active("StoreLeftArrow"));
		Run("click StoreRightArrow");
		Assert.Equal(new[] { "PAGE-MARKERS-D", "PAGE-MARKERS-N", "PAGE-MARKERS-D" }, new[] { SpriteOf("StorePage1"), SpriteOf("StorePage2"), SpriteOf("StorePage3") });
		Assert.True(Active("StoreLeftArrow"));
		// Each page fills the screen: the page's offer stands at its centre.
		Assert.Equal(Screen.width / 2f, ScreenX("Chapter34Offer"), 0);
		Assert.Equal(-Screen.width / 2f, ScreenX("Chapter12Offer"), 0);
		Run("click StoreRightArrow");
		Assert.Equal(Screen.width / 2f, ScreenX("Chapter1234Offer"), 0);
		Assert.False(Active("StoreRightArrow"));
		Run("click StoreLeftArrow");
		Assert.Equal("PAGE-MARKERS-N", SpriteOf("StorePage2"));

		// An unpaid purchase leaves the pack locked, and restoring with nothing bought reports
		// that there is nothing to restore.
		Assert.Contains("purchase chapters34: not paid", Output("click Chapter34Button"));
		Assert.Equal(0, PlayerPrefs.GetInt("Ch3Unlocked"));
		Run("click StoreRestoreTab");
		Assert.Contains("restore: nothing to restore", Output("click RestorePurchasesButton"));
	}

	[Fact]
	public void TheDealIsOfferedWhileAnyPackOrUnlimitedRepairIsMissing()
	{
		// Unlimited repair is owned throughout, so the pack keys alone decide the deal.
		PlayerPrefs.SetInt("UnlimitedAutoRepair", 1);
		// Each pass unlocks all four pack keys and then relocks one; whichever key is missing, the
		// deal stays on offer.
		foreach (var locked in new[] { "Ch1Unlocked", "Ch4Unlocked", "Ch2Unlocked" })
		{
			for (int c = 1; c <= 4; c++) PlayerPrefs.SetInt("Ch" + c + "Unlocked", 1);
			PlayerPrefs.SetInt(locked, 0);
			Menu();
			Run("click StoreButton", "click StoreDealsTab");
			Assert.Equal("Buy", SpriteOf("UnlockEverythingButton"));
			Assert.Contains("purchase unlockeverything", Output("click UnlockEverythingButton"));
		}
		// Unlocking the last missing key leaves nothing to sell: the button greys out, and its
		// handler logs Already Purchased!
		PlayerPrefs.SetInt("Ch2Unlocked", 1);
		Run("click StoreDealsTab");
		Assert.Equal("Buy_Disabled", SpriteOf("UnlockEverythingButton"));
		// The handler is called through SendMessage on the shop's root rather than by a click.
		Assert.Contains("Already Purchased!", Output(() => Find("UI Root (2D)StoreNew(Clone)").SendMessage("OnUnlockEverythingButtonClicked")));
	}
}
