/*
 * End-to-end tests that play one level at a time through the GameTest helpers. Level loads a
 * chapter scene, and Run feeds scripted commands such as wait, click, hit, enter and background.
 * Input.SetTouch with Engine.Frame drives touches frame by frame. Each test writes the PlayerPrefs
 * it depends on before loading, because the level reads them then, and asserts between steps on UI
 * text, sprite names, time scale, audio and the live Vehicle. The waits are chosen to fall on
 * either side of a timed event, so the order and length of the Run calls carry the meaning.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// A level from its start to its level-over screen.
public class LevelTests : GameTest
{
	/// <summary>
	/// The rig carries the GameManager whose bgMusic the briefing test reads; it is looked up on
	/// each use, so it follows a reloaded scene.
	/// </summary>
	static GameObject Rig { get { return Find("CameraRig"); } }

	[Fact]
	public void LevelStartsFromItsDataWithTimeFrozenUntilTheBriefingIsRead()
	{
		// ControlMode is written before loading because the level reads it then; LeftHanded is
		// what puts the slider anchor on the right, as checked below.
		PlayerPrefs.SetString("ControlMode", "LeftHanded");
		// Chapter 4 level 2 opens with no briefing, so the popup is still inactive after 0.1 s;
		// Chapter 1 level 1 is loaded next because it has one.
		Level("Chapter_04_LAX", 2, 0, false);
		Run("wait 0.1");
		Assert.False(Active("PopUp"));
		Level("Chapter_01_SBD", 1, 0, false);
		Assert.True(Active("PopUp"));
		// The briefing has two pages, matching the two popUps that ConfigManager reads for level
		// 1; this is the first.
		Assert.Equal("WELCOME, DRIVER! FOLLOW THE ARROWS.", Text("PopUpLabel"));
		Assert.Equal("BEGINNER", Text("PopUpChapterName"));
		Assert.Equal("LEVEL : 1", Text("PopUpLevelNumber"));
		Assert.Equal("1", SpriteOf("PopUpImage"));
		// While the briefing is up, time stays frozen and the gas slider hidden, though the
		// chapter's music already plays.
		Assert.Equal(0, Time.timeScale);
		Assert.False(Active("SliderBar"));
		Assert.Equal("SBD", Rig.GetComponent<GameManager>().bgMusic.clip.name);
		Assert.True(Rig.GetComponent<GameManager>().bgMusic.isPlaying);
		// The vehicle spawns on the x of Spot2, the starting point named in level 1's data.
		Assert.Equal(Find("Spot2").transform.position.x, Vehicle.transform.position.x);
		Assert.Equal("PlayerVehicle_BasicSchoolBus(Clone)", Vehicle.name);
		Assert.False(Child(Vehicle.name, "CargoSprite").renderer.enabled);
		Assert.True(Active("AICar1"));
		Assert.False(Active("AICar2"));
		Assert.True(Find("l1c1").renderer.enabled);
		Assert.True(Find("Spot5").collider.enabled);
		Assert.Equal(UIAnchor.Side.Right, Find("SliderAnchor").GetComponent<UIAnchor>().side);
		Assert.True(Find("DamageMeterLeft").renderer.enabled);
		// Each OK advances one page; time resumes and the HUD appears only after the last one.
		Run("click PopUpOkButton");
		Assert.Equal("PARK INSIDE THE GLOWING SPOT BEFORE TIME RUNS OUT.", Text("PopUpLabel"));
		Run("click PopUpOkButton");
		Assert.Equal(1, Time.timeScale);
		Assert.True(Active("SliderBar"));
		Assert.Equal("PICK UP THE KIDS AND PARK AT THE STOP", Text("TopPopUp"));
	}

	[Fact]
	public void SliderAndWheelDriveTheFrontWheelsAndTheCameraFollows()
	{
		Level("Chapter_03_911", 3);
		var rig = Rig.transform.position;
		Assert.Equal(-5, rig.x);
		Assert.Equal(-5, rig.z);
		// Touches are in screen pixels, so the slider's world position is projected first; finger
		// 1 presses 200 px above it.
		Vector3 slider = Camera.mainCamera.WorldToScreenPoint(Find("SliderBar").transform.position);
		Input.SetTouch(1, new Vector2(slider.x, slider.y + 200), TouchPhase.Began);
		Run("wait 2");
		var vehicle = Vehicle;
		// After 2 s the ignition sound has ended and the engine loop plays at pitch 0.9.
		Assert.False(vehicle.ignitionClip.isPlaying);
		Assert.True(vehicle.engineClip.isPlaying);
		Assert.Equal(0.9f, vehicle.engineClip.pitch, 2);
		Assert.NotEqual(Vector3.zero, vehicle.frontLeftWheel.rigidbody.velocity);
		// Finger 2 starts 200 px above the wheel's centre and moves to 200 px right of it, a
		// quarter turn clockwise on screen; two frames later the wheels sit at 7.5° and their
		// sprite at twice that, 15°.
		Vector3 wheel = Camera.mainCamera.WorldToScreenPoint(Find("WheelBackGround").transform.position);
		Input.SetTouch(2, new Vector2(wheel.x, wheel.y + 200), TouchPhase.Began);
		Engine.Frame();
		Input.SetTouch(2, new Vector2(wheel.x + 200, wheel.y), TouchPhase.Moved);
		Engine.Frame();
		Engine.Frame();
		float steer = vehicle.frontLeftWheel.transform.localEulerAngles.y;
		Assert.Equal(7.5f, steer, 1);
		Assert.Equal(2 * steer, vehicle.frontLeftWheelSprite.transform.localEulerAngles.y, 1);
	}

	[Fact]
	public void CrashesCostHealthAndAutoRepairRestoresItFromStoredRepairs()
	{
		// Auto-repair is on with two stored repairs, and the crash below spends one of them.
		PlayerPrefs.SetInt("AutoRepairOn", 1);
		PlayerPrefs.SetInt("AvailableAutoRepairs", 2);
		Level("Chapter_03_911", 3);
		// The hit costs one of the 5 health points and switches the damage sprites.
		Run("wait 1", "hit 11 5");
		Assert.Equal(4, Vehicle.GetHealth());
		Assert.Equal("2", SpriteOf("VehicleSprite"));
		Assert.Equal("3", SpriteOf("DamageMeterRight"));
		Assert.True(Vehicle.crashClip.isPlaying);
		// The repair bar shows within 0.6 s. By 2.1 s after the crash, health is back to 5, the
		// bar is hidden and the stored count has dropped from 2 to 1.
		Run("wait 0.6");
		Assert.True(Vehicle.autoRepairBar.renderer.enabled);
		Run("wait 1.5");
		Assert.Equal(5, Vehicle.GetHealth());
		Assert.Equal("1", SpriteOf("VehicleSprite"));
		Assert.False(Vehicle.autoRepairBar.renderer.enabled);
		Assert.Equal(1, PlayerPrefs.GetInt("AvailableAutoRepairs"));
	}

	[Fact]
	public void ParkingEndsCheckpointsAfterTheirAnimationsAndTheLastEndsTheLevel()
	{
		// 1023 has bits 0 to 9 set. Level 10 has two checkpoints, and the first starts in the
		// upgraded bus.
		PlayerPrefs.SetInt("Ch1Progress", 1023);
		Level("Chapter_01_SBD", 10, 1);
		Assert.Equal("PlayerVehicle_UpgradedSchoolBus(Clone)", Vehicle.name);
		// Parking starts an animation rather than ending the checkpoint at once: a kid appears
		// after 1 s and the checkpoint popup after 3 s.
		Run("enter Spot5");
		Assert.NotNull(Vehicle.animationObject);
		Run("wait 1");
		Assert.Contains(Engine.Objects, g => g.name == "SchoolKid(Clone)");
		Run("wait 2");
		Assert.True(Active("PopUp"));
		Assert.Equal("ONE MORE STOP. THE NEXT VEHICLE IS READY.", Text("PopUpLabel"));
		// The first checkpoint's marker goes dark and the second's lights.
		Assert.False(Find("l10c1").renderer.enabled);
		Assert.True(Find("l10c2").renderer.enabled);
		// Confirming swaps in the second checkpoint's vehicle at Spot6 and moves the live spot
		// from Spot5 to Spot1.
		Run("click PopUpOkButton");
		Assert.Equal("PlayerVehicle_BasicSchoolBus(Clone)", Vehicle.name);
		Assert.Equal(Find("Spot6").transform.position.z, Vehicle.transform.position.z);
		Assert.False(Find("Spot5").collider.enabled);
		Assert.True(Find("Spot1").collider.enabled);
		// The last checkpoint also waits for its animation: the level-over menu is not up 0.5 s
		// after entering Spot1, but it is by 1.5 s.
		Run("enter Spot1", "wait 0.5");
		Assert.False(Active("LevelOverMenu"));
		Run("wait 1");
		Assert.True(Active("LevelOverMenu"));
		Assert.True(Active("LevelCompleteGroup"));
	}

	[Fact]
	public void StartingAnimationHoldsTheVehicleUntilItEnds()
	{
		// Chapter 1 level 3 has one starting animation in its data; animationObject is set while
		// it runs.
		Level("Chapter_01_SBD", 3);
		Assert.NotNull(Vehicle.animationObject);
		Run("wait 8");
		// Unity's overloaded == makes a destroyed object equal null, which Assert.Null, checking
		// the plain reference, would not see.
		Assert.True(Vehicle.animationObject == null);
	}

	[Fact]
	public void RunningOutOfTimeFailsTheLevel()
	{
		Level("Chapter_03_911", 3);
		// After 10 s the clock reads 0:56; another 58 s runs it past zero, and the level fails.
		Run("wait 10");
		Assert.Equal("0", Text("MinutesTimer"));
		Assert.Equal("56", Text("SecondsTimer"));
		Run("wait 58");
		Assert.True(Active("LevelOverMenu"));
		Assert.Equal("YOU RAN OUT OF TIME!", Text("LevelFailedReason"));
		Assert.DoesNotContain(Engine.Objects, g => g.name == "LevelCompleteGroup");
		// GameObject.Find skips inactive objects, so null here means the Next button is not
		// active.
		Assert.Null(GameObject.Find("NextLevelButton"));
		// The label shows the saved star total over 300; nothing was earned.
		Assert.Equal("0/300", Text("Label"));
		// Chapter 3 level 3 counts as level 11 of the Beginner pack.
		Assert.Equal("BEGINNER : LEVEL 11", Text("TopLeftText"));
	}

	[Fact]
	public void CompletingScoresStarsAndUnlocksThePackTheStarsReach()
	{
		// 39 stars plus the 3 earned makes 42, which unlocks the Amateur pack; that pack's key is
		// Ch1Unlocked.
		PlayerPrefs.SetInt("TotalStarCount", 39);
		Level("Chapter_03_911", 1);
		Finish("Spot5");
		Assert.True(Active("LevelCompleteGroup"));
		Assert.Equal("SCORE: 100.00%", Text("ScoreLabel"));
		Assert.Equal("UNLOCKED-STAR", SpriteOf("LevelCompleteStar3"));
		Assert.Equal(3, PlayerPrefs.GetInt("Ch3Lv1StarCount"));
		Assert.Equal(42, PlayerPrefs.GetInt("TotalStarCount"));
		Assert.Equal("42/300", Text("Label"));
		// Finishing level 1 sets bit 0 of the chapter's progress, so the value is 1.
		Assert.Equal(1, PlayerPrefs.GetInt("Ch3Progress"));
		Assert.Equal(1, PlayerPrefs.GetInt("Ch1Unlocked"));
		Assert.Equal("You have unlocked the AMATEUR pack!", Text("LevelCompleteUnlockPopupLabel"));
		// The score label is hidden behind the unlock popup and returns when the popup is
		// dismissed.
		Assert.False(Find("ScoreLabel").GetComponent<UILabel>().enabled);
		Run("click UnlockPopupOkButton");
		Assert.False(Active("LevelCompleteUnlockPopup"));
		Assert.True(Find("ScoreLabel").GetComponent<UILabel>().enabled);
	}

	[Fact]
	public void PauseFreezesPlayAndItsSettingsRelayTheHud()
	{
		// Sound starts on so that pausing can be seen muting it.
		PlayerPrefs.SetInt("SoundEnabled", 1);
		Level("Chapter_03_911", 3);
		// Going to the background pauses the level: time stops and the listener is muted. Coming
		// back restores the volume but leaves the pause menu open.
		Run("background on");
		Assert.True(Active("PauseMenu"));
		Assert.Equal(0, Time.timeScale);
		Assert.Equal(0, AudioListener.volume);
		Run("background off");
		Assert.Equal(1, AudioListener.volume);
		Assert.Equal("SOUND-OFF-P", SpriteOf(Child("PauseSoundButton", "Face")));
		Run("click PauseSoundButton");
		Assert.Equal(0, PlayerPrefs.GetInt("SoundEnabled"));
		Assert.Equal("SOUND-ON-P", SpriteOf(Child("PauseSoundButton", "Face")));
		// Flipping the steering in the pause settings moves the gas slider to the right anchor and
		// the steering anchor to positive x.
		Run("click PauseSettingsButton", "click FlipSteeringButton", "click PauseSettingsBackButton");
		Assert.Equal(UIAnchor.Side.Right, Find("SliderAnchor").GetComponent<UIAnchor>().side);
		Assert.True(Find("SteeringAnchor").transform.localPosition.x > 0);
		Run("click ResumeButton");
		Assert.Equal(1, Time.timeScale);
		Assert.False(Active("PauseMenu"));
		// Closing the in-game tutorials opened from the pause menu leaves time running.
		Run("click PauseButton", "click PauseTutorialsButton");
		Assert.True(Active("InGameTutorials"));
		Run("click InGameTutorialsCloseButton");
		Assert.Equal(1, Time.timeScale);
		Run("key Escape");
		Assert.True(Active("QuitConfirmation"));
		Run("click QuitNoButton");
		Assert.False(Active("QuitConfirmation"));
	}

	[Fact]
	public void LevelOverScreensSwitchAndLeadOn()
	{
		// SettingsDemoPlayed is set so that settings open normally rather than as the first-launch
		// walk-through checked in MenuTests.
		PlayerPrefs.SetInt("SoundEnabled", 1);
		PlayerPrefs.SetInt("SettingsDemoPlayed", 1);
		Level("Chapter_03_911", 3);
		Finish("Spot4");
		Assert.Equal("SOUND-ON-N", SpriteOf(Child("LevelOverSoundButton", "Face")));
		Run("click OptionsButton");
		Assert.Equal("OPTIONS", Text("TopLeftText"));
		Assert.True(Active("LevelOverBackButton"));
		// The link buttons only write a [link] line to the output, and that line is what is
		// checked.
		Assert.Contains("[link] facebook", Output("click FacebookButton"));
		Assert.Contains("[link] more games", Output("click MoreGamesButton"));
		Run("click LevelOverBackButton", "click StoreButton", "click StoreChaptersTab", "click StoreRightArrow");
		Assert.Equal("SHOP", Text("TopLeftText"));
		// A shop opened from the level-over screen pages like the menu's: the current offer is
		// centred and the previous page lies one screen width to the left.
		Assert.Equal(Screen.width / 2f, ScreenX("Chapter34Offer"), 0);
		Assert.Equal(-Screen.width / 2f, ScreenX("Chapter12Offer"), 0);
		Run("click LevelOverBackButton", "click LevelOverSettingsButton");
		// Opened from the level-over screen, the settings back button sends BackButtonClicked, so
		// back returns to the level-over title.
		Assert.Equal("BackButtonClicked", Find("PauseSettingsBackButton").GetComponent<UIButtonMessage>().functionName);
		Run("click PauseSettingsBackButton");
		Assert.Equal("BEGINNER : LEVEL 11", Text("TopLeftText"));
		// Retry reloads the same scene after a short wait, and the level-over menu is gone.
		Run("click RetryButton", "wait 0.1");
		Assert.Equal("Chapter_03_911", Application.loadedLevelName);
		Assert.False(Active("LevelOverMenu"));
		Finish("Spot4");
		// Levels loads the chapter menu about a second later, on the Beginner pack's free level
		// page.
		Run("click LevelsButton", "wait 1.1");
		Assert.Equal("ChapterMenu", Application.loadedLevelName);
		Assert.True(Active("FreeLevels"));
		Assert.Equal("BEGINNER", Text("TopLeftText"));
	}
}
