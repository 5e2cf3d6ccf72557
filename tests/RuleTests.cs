/*
 * Tests of the game's rules at their edges: star saving and pack unlocks, chapter progress bits,
 * Next routing, pack numbering, parking, gas and tilt scaling, crash filtering, wheel wrap,
 * sensitivity bounds, trophies, shop greying and level-file parsing. The helpers Retry, Wreck,
 * Next and Gas bundle steps that several tests repeat. Some tests build a bare scene with Scene
 * and Build and drive a single component directly, without the level's own setup.
 */
using UnityEngine;
using Xunit;

// The rules, branches and error paths the jobs rest on.
public class RuleTests : GameTest
{
	/// <summary>
	/// Restarts the level; the 0.1 s wait lets the scene reload before the next step.
	/// </summary>
	static void Retry() { Run("click RetryButton", "wait 0.1"); }

	/// <summary>
	/// Five counted crashes 0.6 s apart take all 5 health points, and the last wait lets the
	/// level-over menu come up.
	/// </summary>
	static void Wreck()
	{
		for (int i = 0; i < 5; i++) Run("wait 0.6", "hit 11 5");
		Run("wait 1.1");
	}

	[Fact]
	public void StarsAreSavedOnlyOnImprovementAndOnePackUnlocksAtATime()
	{
		// From 215 stars, a 73% score earns 2 stars for 217 in all. The popup announces Veteran,
		// but Ch3Unlocked is not yet set.
		PlayerPrefs.SetInt("TotalStarCount", 215);
		Level("Chapter_03_911", 3);
		Run("wait 30");
		Finish("Spot4");
		Assert.StartsWith("SCORE: 73.", Text("ScoreLabel"));
		Assert.Equal("LOCKED-STAR", SpriteOf("LevelCompleteStar3"));
		Assert.Equal(2, PlayerPrefs.GetInt("Ch3Lv3StarCount"));
		Assert.Equal(217, PlayerPrefs.GetInt("TotalStarCount"));
		Assert.Equal("You have unlocked the VETERAN pack!", Text("LevelCompleteUnlockPopupLabel"));
		Assert.Equal(0, PlayerPrefs.GetInt("Ch3Unlocked"));
		// The retry earns 3 stars, but only the one-star gain over the saved 2 is added, making
		// 218. This completion sets Ch3Unlocked and leaves Ch2Unlocked for the next one.
		Retry();
		Finish("Spot4");
		Assert.Equal(3, PlayerPrefs.GetInt("Ch3Lv3StarCount"));
		Assert.Equal(218, PlayerPrefs.GetInt("TotalStarCount"));
		Assert.Equal(1, PlayerPrefs.GetInt("Ch3Unlocked"));
		Assert.Equal(0, PlayerPrefs.GetInt("Ch2Unlocked"));
		// After a 50 s wait the score earns one star; the saved 3 and the total stay as they were,
		// while this completion sets Ch2Unlocked.
		Retry();
		Run("wait 50");
		Finish("Spot4");
		Assert.Equal("UNLOCKED-STAR", SpriteOf("LevelCompleteStar1"));
		Assert.Equal("LOCKED-STAR", SpriteOf("LevelCompleteStar2"));
		Assert.Equal(3, PlayerPrefs.GetInt("Ch3Lv3StarCount"));
		Assert.Equal(218, PlayerPrefs.GetInt("TotalStarCount"));
		Assert.Equal(1, PlayerPrefs.GetInt("Ch2Unlocked"));
	}

	[Fact]
	public void OnlyTheCompletionThatSetsTheLastBitShowsTheChapterTrophy()
	{
		// Progress is full except bit 2, the bit that level 3 sets, so finishing level 3 completes
		// the chapter and shows its trophy.
		PlayerPrefs.SetInt("Ch3Progress", GameManager.kProgressAfterFinishingAllLevels & ~(1 << 2));
		Level("Chapter_03_911", 3);
		Finish("Spot4");
		Assert.Equal(GameManager.kProgressAfterFinishingAllLevels, PlayerPrefs.GetInt("Ch3Progress"));
		Assert.True(Active("ChapterCompleteGroup"));
		Assert.Equal("911 RESCUE TEAM", Text("ChapterCompleteLabel"));
		Assert.Equal("911-N", SpriteOf("ChapterCompleteTrophy"));
		Assert.Equal("CHAPTER COMPLETE", Text("TopLeftText"));
		Run("click LevelOverBackButton");
		// Finishing again sets no new bit, so the trophy is not shown and the home group appears
		// instead.
		Retry();
		Finish("Spot4");
		Assert.Equal(GameManager.kProgressAfterFinishingAllLevels, PlayerPrefs.GetInt("Ch3Progress"));
		Assert.False(Active("ChapterCompleteGroup"));
		Assert.True(Active("LevelOverHomeGroup"));
	}

	[Fact]
	public void AWreckFailsTheLevelAndTheNextButtonStaysOnlyPastThisLevel()
	{
		// With only bit 2 set, the wreck leaves no Next button and the other buttons sit at x 150;
		// once bit 0 is added, Next shows and the buttons centre at 0.
		PlayerPrefs.SetInt("Ch3Progress", 1 << 2);
		Level("Chapter_03_911", 3);
		Wreck();
		Assert.Equal("YOU WRECKED YOUR VEHICLE!", Text("LevelFailedReason"));
		Assert.Equal("6", SpriteOf("VehicleSprite"));
		Assert.Null(GameObject.Find("NextLevelButton"));
		Assert.Equal(150, Find("LevelOverButtons").transform.localPosition.x);
		PlayerPrefs.SetInt("Ch3Progress", (1 << 2) + 1);
		Retry();
		Wreck();
		Assert.True(Active("NextLevelButton"));
		Assert.Equal(0, Find("LevelOverButtons").transform.localPosition.x);
	}

	/// <summary>
	/// Loads a level, sends NextButtonClicked to the rig directly, then runs one frame so the load
	/// or shop it starts has taken effect.
	/// </summary>
	static void Next(string scene, int level, int pack)
	{
		Level(scene, level, pack);
		Find("CameraRig").SendMessage("NextButtonClicked");
		Engine.Frame();
	}

	[Fact]
	public void NextGoesToTheNextChapterThenTheNextLevelAndStopsAtPackEnds()
	{
		// Chapter 2 level 1 leads to Chapter 3 level 1, and Chapter 4 level 7 leads to Chapter 1
		// level 8.
		Next("Chapter_02_NYCD", 1, 0);
		Assert.Equal("Chapter_03_911", Application.loadedLevelName);
		Assert.Equal(3, PlayerPrefs.GetInt("LoadingChapter"));
		Assert.Equal(1, PlayerPrefs.GetInt("LoadingLevel"));
		Next("Chapter_04_LAX", 7, 1);
		Assert.Equal("Chapter_01_SBD", Application.loadedLevelName);
		Assert.Equal(8, PlayerPrefs.GetInt("LoadingLevel"));
		// Chapter 4 level 5 ends pack 0. While the Amateur key Ch1Unlocked is unset, Next opens
		// the shop in the same scene; once it is set, Next goes to the chapter menu, as it also
		// does after the last level, Chapter 4 level 25.
		Next("Chapter_04_LAX", 5, 0);
		Assert.Equal("Chapter_04_LAX", Application.loadedLevelName);
		Assert.True(Find("StoreChaptersGroup").activeSelf);
		Assert.Equal("SHOP", Text("TopLeftText"));
		PlayerPrefs.SetInt("Ch1Unlocked", 1);
		Next("Chapter_04_LAX", 5, 0);
		Assert.Equal("ChapterMenu", Application.loadedLevelName);
		Next("Chapter_04_LAX", 25, 4);
		Assert.Equal("ChapterMenu", Application.loadedLevelName);
	}

	[Fact]
	public void LevelNumberWithinThePackFollowsTheChapterAndWraps()
	{
		// These cases fit ((level − 1) mod 5) × 4 + chapter: Chapter 3 level 8 gives 2 × 4 + 3 =
		// 11, and Chapter 2 level 6 wraps to 0 × 4 + 2 = 2. Pack 7 has no name and gives 0.
		Assert.Contains("Start Amateur 11", Output(() => Level("Chapter_03_911", 8, 1)));
		Assert.Contains("Start Beginner 2", Output(() => Level("Chapter_02_NYCD", 6, 0)));
		Assert.Contains("Start Veteran 20", Output(() => Level("Chapter_04_LAX", 25, 4)));
		Assert.Contains("Start 0", Output(() => Level("Chapter_01_SBD", 1, 7)));
	}

	[Fact]
	public void ParkingNeedsThreePointsAndAStopAndClearsWhenOneLeaves()
	{
		ParkingSpot spot = null;
		Scene(() =>
		{
			// A bare scene holds one spot with a collider under ParkingSpots and an ambulance as
			// the player vehicle.
			spot = Build.Obj("Spot1", Build.Obj("ParkingSpots", null)).Add<ParkingSpot>();
			spot.gameObject.Add<BoxCollider>();
			Object.Instantiate(Resources.Load("CH3/PlayerVehicle_Ambulance"), Vector3.zero, Quaternion.identity);
		});
		var body = Vehicle.rigidbody;
		// Park reports the vehicle in Spot1 with a count; while the spot is switched off, a count
		// of 4 does not park it.
		Host.Park("Spot1", true, 4);
		Engine.Frame();
		Assert.False(spot.parked);
		spot.ToggleParkingSpot(true);
		// With the spot switched on, 2 is too few; 3 at a speed of 0.02 is still moving, and at
		// 0.005 the vehicle counts as stopped and parks.
		Host.Park("Spot1", true, 2);
		Engine.Frame();
		Assert.False(spot.parked);
		Host.Park("Spot1", true, 3);
		body.velocity = new Vector3(0.02f, 0, 0);
		Engine.Frame();
		Assert.False(spot.parked);
		body.velocity = new Vector3(0.005f, 0, 0);
		Engine.Frame();
		Assert.True(spot.parked);
		// Once parked, speeding up keeps it parked, but a leave report clears it.
		body.velocity = new Vector3(1, 0, 0);
		Engine.Frame();
		Assert.True(spot.parked);
		Host.Park("Spot1", false, 1);
		Engine.Frame();
		Assert.False(spot.parked);
		// After the spot is toggled off and on, a single point inside does not park the vehicle,
		// even at rest.
		spot.ToggleParkingSpot(false);
		spot.ToggleParkingSpot(true);
		body.velocity = Vector3.zero;
		Host.Park("Spot1", true, 1);
		Engine.Frame();
		Assert.False(spot.parked);
	}

	/// <summary>
	/// Puts finger 1 y pixels above the slider's screen position and runs a frame.
	/// </summary>
	static void Gas(float y, TouchPhase phase)
	{
		Vector3 slider = Camera.mainCamera.WorldToScreenPoint(Find("SliderBar").transform.position);
		Input.SetTouch(1, new Vector2(slider.x, slider.y + y), phase);
		Engine.Frame();
	}

	[Fact]
	public void GasHasTwoScalesAndCapsTheSpeedWhileTiltTurnsTheWheelsWithinTheirLimit()
	{
		PlayerPrefs.SetString("ControlMode", "Accelerometer");
		PlayerPrefs.SetFloat("AccelSensitivity", 0.6f);
		Level("Chapter_03_911", 3);
		var slider = Find("SliderBar").GetComponent<GasSliderControl>();
		// Moving to 400 px above gives full gas, and after 4 s the speed has reached 700.
		Gas(200, TouchPhase.Began);
		Gas(400, TouchPhase.Moved);
		Assert.Equal(1, slider.GetGas());
		Run("wait 4");
		Assert.Equal(700, PlayerVehicle.vehicleSpeed);
		// 50 px up gives 0.4, and within one frame the speed follows as 0.4 × 700 = 280.
		Gas(50, TouchPhase.Moved);
		Assert.Equal(0.4f, slider.GetGas(), 3);
		Engine.Frame();
		Assert.Equal(280, PlayerVehicle.vehicleSpeed, 1);
		// Reverse reads on its own scale: 187.5 px below gives -0.5. Full reverse settles at -450,
		// and lifting the finger returns the gas to 0.
		Gas(-187.5f, TouchPhase.Moved);
		Assert.Equal(-0.5f, slider.GetGas(), 3);
		Gas(-400, TouchPhase.Moved);
		Assert.Equal(-1, slider.GetGas());
		Run("wait 3");
		Assert.Equal(-450, PlayerVehicle.vehicleSpeed);
		Gas(-400, TouchPhase.Ended);
		Engine.Frame();
		Assert.Equal(0, slider.GetGas());

		var wheel = Vehicle.frontLeftWheel.transform;
		// At sensitivity 0.6, a tilt of 0.1 turns the wheels 12.6°. A full tilt stops at the 30°
		// limit, and -1 stops at -30°, which localEulerAngles reads as 330.
		Run("tilt 0.1 0 0", "wait 0.1");
		Assert.Equal(12.6f, wheel.localEulerAngles.y, 1);
		Run("tilt 1 0 0", "wait 0.1");
		Assert.Equal(30, wheel.localEulerAngles.y, 1);
		Run("tilt -1 0 0", "wait 0.1");
		Assert.Equal(330, wheel.localEulerAngles.y, 1);
	}

	[Fact]
	public void CrashesNeedSpeedTheirLayersAndAPauseAndRepairsFollowTheSetting()
	{
		Level("Chapter_03_911", 3);
		// A second crash right after the first is ignored, and hits at speed 1.5 or on layer 10
		// don't count; after the pause, a layer 12 hit at speed 5 does.
		Run("wait 1", "hit 11 5", "hit 12 5");
		Assert.Equal(4, Vehicle.GetHealth());
		Run("wait 0.6", "hit 11 1.5", "hit 10 5");
		Assert.Equal(4, Vehicle.GetHealth());
		Run("hit 12 5", "wait 2");
		Assert.Equal(3, Vehicle.GetHealth());

		// With unlimited repairs on, the crash is repaired without touching the stored count,
		// which stays 0.
		PlayerPrefs.SetInt("AutoRepairOn", 1);
		PlayerPrefs.SetInt("UnlimitedAutoRepair", 1);
		Run("hit 11 5", "wait 2");
		Assert.Equal(3, Vehicle.GetHealth());
		Assert.Equal(0, PlayerPrefs.GetInt("AvailableAutoRepairs"));
	}

	[Fact]
	public void SteeringWrapsPastThreeHundredDegreesStopsAtItsLimitAndBouncesBack()
	{
		DrivingWheelControl wheel = null;
		Scene(() =>
		{
			// A bare scene holds a camera at half the screen height and a wheel limited to 90°.
			Build.Camera(null, Screen.height / 2f).transform.localPosition = new Vector3(0, 0, -10);
			wheel = Build.Obj("SteeringWheel", null).Add<DrivingWheelControl>();
			wheel.backGround = Build.Obj("WheelBackGround", wheel.gameObject);
			wheel.angleLimit = 90;
		});
		// touch puts finger 0 on a 100 px circle around the screen centre; 0° is straight up and
		// angles grow clockwise, since x uses sin and y uses cos.
		System.Action<float, TouchPhase> touch = (degrees, phase) =>
		{
			float r = degrees * Mathf.Deg2Rad;
			Input.SetTouch(0, new Vector2(Screen.width / 2f + 100 * (float)System.Math.Sin(r), Screen.height / 2f + 100 * (float)System.Math.Cos(r)), phase);
			Engine.Frame();
		};
		// Going from 170° to -170° crosses the bottom of the circle; the wheel takes the 20° step,
		// so the background reads 340° and the turn is -10/90.
		touch(170, TouchPhase.Began);
		touch(-170, TouchPhase.Moved);
		Assert.Equal(-10 / 90f, wheel.GetTurn(), 3);
		Assert.Equal(340, wheel.backGround.transform.localEulerAngles.z, 1);
		// At -90° the turn is -50/90, and dragging on to 0° does not move it any further.
		touch(-90, TouchPhase.Moved);
		Assert.Equal(-50 / 90f, wheel.GetTurn(), 3);
		touch(0, TouchPhase.Moved);
		Assert.Equal(-50 / 90f, wheel.GetTurn(), 3);
		// On release the wheel eases back: it is partway at 0.3 s and at 0 by 0.8 s.
		touch(0, TouchPhase.Ended);
		Run("wait 0.3");
		Assert.True(wheel.GetTurn() > -50 / 90f && wheel.GetTurn() < 0);
		Run("wait 0.5");
		Assert.Equal(0, wheel.GetTurn());
	}

	[Fact]
	public void SensitivityDefaultsToPointSixAndIsClampedToItsRange()
	{
		PlayerPrefs.SetString("ControlMode", "Accelerometer");
		Menu();
		// Opening settings stores the default 0.6 and shows it on the slider. Slides to 0.1 and 1
		// are saved as 0.3 and 0.9, and the reopened page shows the saved value.
		Run("click SettingsButton");
		Assert.Equal(0.6f, PlayerPrefs.GetFloat("AccelSensitivity"));
		Assert.Equal(0.6f, Find("SensitivitySlider").GetComponent<UISlider>().sliderValue);
		Run("slide SensitivitySlider 0.1");
		Assert.Equal(0.3f, PlayerPrefs.GetFloat("AccelSensitivity"));
		Run("slide SensitivitySlider 1");
		Assert.Equal(0.9f, PlayerPrefs.GetFloat("AccelSensitivity"));
		Run("click TrophiesButton", "click SettingsButton");
		Assert.Equal(0.9f, Find("SensitivitySlider").GetComponent<UISlider>().sliderValue);
	}

	[Fact]
	public void ATrophyIsWonOnlyByExactlyEveryLevelOfItsChapter()
	{
		PlayerPrefs.SetInt("Ch1Progress", GameManager.kProgressAfterFinishingAllLevels);
		// One extra bit (25) or one bit short both fail; of the three chapters, Chapter 1's exact
		// mask alone lights its trophy.
		PlayerPrefs.SetInt("Ch2Progress", GameManager.kProgressAfterFinishingAllLevels | 1 << 25);
		PlayerPrefs.SetInt("Ch3Progress", GameManager.kProgressAfterFinishingAllLevels - 1);
		Menu();
		Run("click TrophiesButton");
		Assert.Equal(new[] { "SBD-n", "NYCD-D", "911-D", "LAX-D" }, new[] { SpriteOf("1"), SpriteOf("2"), SpriteOf("3"), SpriteOf("4") });
		// Clicking an unwon trophy shows its title.
		Run("click 2");
		Assert.Equal("NYC CAB DRIVER", Text("TrophyMessageTitle"));
	}

	[Fact]
	public void BuyButtonsGreyOutOnceEverythingTheySellIsOwned()
	{
		// With packs 1 and 2 owned, the bundle of those two greys out and loses its collider,
		// while the larger bundles stay on sale.
		PlayerPrefs.SetInt("Ch1Unlocked", 1);
		PlayerPrefs.SetInt("Ch2Unlocked", 1);
		Menu();
		Run("click StoreButton");
		Assert.Equal("Buy_Disabled", SpriteOf("Chapter12Button"));
		Assert.False(Find("Chapter12Button").collider.enabled);
		Assert.Equal("Buy", SpriteOf("Chapter34Button"));
		Assert.Equal("Buy", SpriteOf("Chapter1234Button"));
		PlayerPrefs.SetInt("Ch3Unlocked", 1);
		PlayerPrefs.SetInt("Ch4Unlocked", 1);
		Run("click StoreDealsTab");
		Assert.Equal("Buy_Disabled", SpriteOf("Chapter1234Button"));
		// A greyed button also dims its label, to a red value of 0.38.
		Assert.Equal(0.38f, Find("Chapter1234ButtonLabel").GetComponent<UILabel>().color.r);
		Assert.Equal("Buy", SpriteOf("UnlockEverythingButton"));
		Assert.Equal("Buy", SpriteOf("UnlimitedAutoRepairsButton"));
		// Unlimited repair plus all four packs also greys out the everything deal and the repair
		// bundle.
		PlayerPrefs.SetInt("UnlimitedAutoRepair", 1);
		Run("click StoreAutoRepairTab");
		Assert.Equal("Buy_Disabled", SpriteOf("UnlockEverythingButton"));
		Assert.Equal("Buy_Disabled", SpriteOf("60AutoRepairsButton"));
	}

	[Theory]
	[InlineData("Chapter_01_SBD", 1)]
	[InlineData("Chapter_02_NYCD", 2)]
	[InlineData("Chapter_03_911", 3)]
	[InlineData("Chapter_04_LAX", 4)]
	public void ConfigManagerReadsEachChaptersLevelsAndNoneItLacks(string scene, int chapter)
	{
		// Reads a chapter's level file outside a scene: level 1's data, level 10's two
		// checkpoints, level 3's single animation in chapters 1 and 2 only, and null for level 26.
		var config = new GameObject("ConfigManager").AddComponent<ConfigManager>();
		config.levelFile = Chapters.LevelFile(scene);
		var first = config.ExtractLevelData(1);
		Assert.Equal(chapter, first.chapterNumber);
		Assert.Equal("62", first.time);
		Assert.Equal("Spot2", first.checkpoints[0].startingPoint);
		Assert.Equal(2, first.checkpoints[0].popUps.Count);
		Assert.Equal(2, config.ExtractLevelData(10).checkpoints.Count);
		Assert.Equal(chapter <= 2, config.ExtractLevelData(3).checkpoints[0].anims.Count == 1);
		Assert.Null(config.ExtractLevelData(26));
	}
}
