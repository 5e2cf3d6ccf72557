// Builders of the four chapter scenes and of the resources they load: vehicles, animations and music.
using System;
using System.IO;
using UnityEngine;
using static Build;

/// <summary>
/// Registers the four chapter scenes and their vehicle, animation and music resources. It also
/// holds the builders those registrations call: the level file, parking spots, arrow holders,
/// traffic, AI cars and the camera rig with GameManager and its menus.
/// </summary>
public static class Chapters
{
	/// <summary>
	/// Each name is both a scene key and the base name of its level file, e.g.
	/// Levels/Chapter_02_NYCD.xml.
	/// </summary>
	public static readonly string[] SceneNames = { "Chapter_01_SBD", "Chapter_02_NYCD", "Chapter_03_911", "Chapter_04_LAX" };

	// Parking spots every scene holds; the level files name them.
	static readonly Vector3[] spots = {
		new Vector3(-6, 0, -6), new Vector3(0, 0, -6), new Vector3(6, 0, -6),
		new Vector3(-6, 0, 6), new Vector3(0, 0, 6), new Vector3(6, 0, 6)
	};

	public static void Register()
	{
		foreach (var name in SceneNames)
		{
			string scene = name;
			Engine.RegisterScene(scene, () => Scene(scene));
		}
		// Each path starts with a four-character folder such as "CH3/", which Vehicle cuts off to
		// name the root object.
		foreach (var path in new[] { "CH1/PlayerVehicle_BasicSchoolBus", "CH1/PlayerVehicle_UpgradedSchoolBus", "CH2/PlayerVehicle_NewYorkCab",
			"CH3/PlayerVehicle_Ambulance", "CH3/PlayerVehicle_FireEngine", "CH3/PlayerVehicle_PoliceCar", "CH4/PlayerVehicle_LAXBus", "CH4/PlayerVehicle_LAXLimo" })
			Vehicle(path);
		Animation("CH1/SchoolKidAnimation", "CH1/SchoolKid");
		Animation("CH2/PassengerAnimation", "CH2/Passenger");
		Animation("CH2/CelebrityAnimation", "CH2/Celebrity");
		Animation("CH2/Passenger3Animation", "CH2/Passenger3");
		foreach (var clip in new[] { "SBD", "NYCD", "911RT", "LAX" })
		{
			string name = clip;
			// Each track is registered as Music/ plus its name, e.g. Music/911RT, with a clip of
			// length 120.
			Engine.RegisterResource("Music/" + name, () => new AudioClip(name, 120));
		}
	}

	public static TextAsset LevelFile(string scene)
	{
		// The file is read from a Levels folder beside the application. Naming the asset after the
		// scene lets ConfigManager's missing-level message say which file it searched. ReadAllText
		// throws if the file is absent.
		return new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Levels", scene + ".xml"))) { name = scene };
	}

	static void Scene(string scene)
	{
		Manager();
		var config = Obj("ConfigManager", null).Add<ConfigManager>();
		// The level file must be set here, before the arrow loop below calls ExtractLevelData.
		config.levelFile = LevelFile(scene);

		var parkingSpots = Obj("ParkingSpots", null);
		for (int i = 0; i < spots.Length; i++)
		{
			var spot = Obj("Spot" + (i + 1), parkingSpots, spots[i].x, spots[i].y, spots[i].z);
			// Spots alternate orientation: Spot1, Spot3 and Spot5 (i = 0, 2, 4) face 0 degrees,
			// while Spot2, Spot4 and Spot6 are turned 90.
			spot.transform.localRotation = Quaternion.Euler(0, i % 2 * 90, 0);
			spot.Add<BoxCollider>();
			spot.Add<ParkingSpot>();
			Obj("Marking", spot).Add<MeshRenderer>();
			// The target's 1.5 offset is local, so it turns with its spot.
			Obj("Target", spot, 1.5f).Add<Target>();
		}

		// One arrow a checkpoint of each level, hidden until its checkpoint is on.
		var arrows = Obj("LevelArrows", null);
		arrows.tag = "LevelArrowsHolder";
		// Levels 1 to 25 are fixed here, so each must exist in the level file: the count is read
		// straight off the returned LevelData, and each call reparses the whole file.
		for (int level = 1; level <= 25; level++)
		{
			var holder = Obj(level.ToString(), arrows);
			for (int c = 1; c <= config.ExtractLevelData(level).checkpoints.Count; c++)
			{
				// Named by level and checkpoint, both counted from 1: the second checkpoint of
				// level 3 is l3c2 under holder 3.
				var arrow = Obj("l" + level + "c" + c, holder);
				arrow.Add<MeshRenderer>().enabled = false;
				arrow.Add<BoxCollider>().enabled = false;
			}
		}

		var aiCars = Obj("AICarManager", null).Add<AICarManager>();
		// There are three cars, and AICarManager.aiCarCount activates the first N of them: a count
		// of 2 keeps AICar1 and AICar2 and turns AICar3 off.
		aiCars.aiCars = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			var car = aiCars.aiCars[i] = Obj("AICar" + (i + 1), aiCars.gameObject, i * 4 - 4, 0, 2);
			car.layer = 12;
			car.Add<BoxCollider>();
			car.Add<Rigidbody>();
		}

		var junction = Obj("TrafficJunction", null, 0, 0, 9).Add<TrafficJunction>();
		junction.trafficSignals = new TrafficSignal[3];
		for (int i = 0; i < 3; i++)
			junction.trafficSignals[i] = Tk("TrafficSignal" + (i + 1), junction.gameObject, "Green", "Red", "Yellow").gameObject.Add<TrafficSignal>();

		var wayPoints = Obj("WayPointSystem", null).Add<WayPointSystem>();
		wayPoints.wayPoints = new Transform[4];
		// The x is -4 for the first two points and 4 for the rest, and z is -3 for points 0 and 3
		// and 3 otherwise. This gives the loop (-4,-3), (-4,3), (4,3), (4,-3).
		for (int i = 0; i < 4; i++) wayPoints.wayPoints[i] = Obj("WayPoint" + (i + 1), wayPoints.gameObject, i < 2 ? -4 : 4, 0, i % 3 == 0 ? -3 : 3).transform;
		var traveller = Obj("WayPointCar", null, -4, 0, -5);
		traveller.Add<MeshRenderer>();
		traveller.Add<WayPointSubject>().parentSystem = wayPoints;
		// The link runs both ways: the subject names its system and the system lists the subject.
		wayPoints.wayPointSubjects = new[] { traveller.transform };
		wayPoints.subjectMovementSpeed = 2;
		wayPoints.subjectTurnSpeed = 2;
		wayPoints.wayPointChangeDistance = 1;
		wayPoints.pingPong = true;

		Obj("GooglePNS", null);
		Rig();
	}

	// The camera rig: GameManager with its HUD, popups, pause and level-over menus and the shop.
	static void Rig()
	{
		// The rig hovers 10 units up; turning it 90 degrees about x points its forward axis, and
		// so its child camera, straight down.
		var rig = Obj("CameraRig", null, 0, 10, 0);
		rig.transform.localRotation = Quaternion.Euler(90, 0, 0);
		rig.Add<UIPanel>();
		// The buttons created directly in this method target rig, so their messages reach the
		// components on it, GameManager among them.
		var game = rig.Add<GameManager>();
		var follow = rig.Add<CameraMovement>();
		follow.minX = follow.minZ = -5;
		follow.maxX = follow.maxZ = 5;
		game.bgMusic = rig.Add<AudioSource>();
		// The camera and the UI root share orthographic size 10, so the UI positions below are in
		// screen pixels; the root sits one unit in front of the camera.
		var camera = Camera(rig, 10);
		var ui = UIRoot("UI Root (2D)", camera.gameObject, 10);
		ui.transform.localPosition = new Vector3(0, 0, 1);

		// UI coordinates from here on are pixels from the screen centre, e.g. the pause button at
		// 480 right and 340 up.
		game.pauseButton = Button("PauseButton", ui, rig, "PauseButtonClicked", 480, 340);
		game.timerHolder = Obj("TimerHolder", ui, 0, 340);
		game.minutesTimer = Label("MinutesTimer", game.timerHolder, "0", -20);
		game.secondsTimer = Label("SecondsTimer", game.timerHolder, "00", 20);
		game.topPopUpHolder = Obj("TopPopUpHolder", ui, 0, 300);
		game.topPopUp = Label("TopPopUp", game.topPopUpHolder);
		game.damageMeterHUDAnchor = Obj("DamageMeterAnchor", ui).Add<UIAnchor>();
		game.damageMeter = Obj("DamageMeter", game.damageMeterHUDAnchor.gameObject);
		// The two damage meter halves each carry 13 frames named "1" to "13".
		game.damageMeterLeftSprite = Tk("DamageMeterLeft", game.damageMeter, Numbers(1, 13));
		game.damageMeterRightSprite = Tk("DamageMeterRight", game.damageMeter, Numbers(1, 13));
		game.steeringHUDAnchor = Obj("SteeringAnchor", ui).Add<UIAnchor>();
		game.steeringWheel = Obj("SteeringWheel", game.steeringHUDAnchor.gameObject);
		game.drivingWheelControl = game.steeringWheel.Add<DrivingWheelControl>();
		game.drivingWheelControl.backGround = Sprite("WheelBackGround", game.steeringWheel, "STEERING-WHEEL").gameObject;
		game.sliderHUDAnchor = Obj("SliderAnchor", ui).Add<UIAnchor>();
		game.sliderBar = Obj("SliderBar", game.sliderHUDAnchor.gameObject);
		game.gasSliderControl = game.sliderBar.Add<GasSliderControl>();
		game.gasSliderControl.sliderButtonTransform = Sprite("SliderButton", game.sliderBar, "SLIDER-BUTTON", 0, -100).transform;

		game.popUp = Obj("PopUp", ui, 0, 0, 0, false);
		game.popUpLabel = Label("PopUpLabel", game.popUp);
		game.popUpChapterNameLabel = Label("PopUpChapterName", game.popUp);
		game.popUpLevelNumberLabel = Label("PopUpLevelNumber", game.popUp);
		game.popUpImage = Tk("PopUpImage", game.popUp, Numbers(1, 4));
		Button("PopUpOkButton", game.popUp, rig, "PopUpOkButtonClicked");

		game.pauseMenu = Obj("PauseMenu", ui, 0, 0, 0, false);
		Button("ResumeButton", game.pauseMenu, rig, "PauseMenuResumeButtonClicked");
		Button("PauseSettingsButton", game.pauseMenu, rig, "PauseMenuSettingsButtonClicked");
		game.pauseScreenSoundButton = Button("PauseSoundButton", game.pauseMenu, rig, "SoundOnOffButtonClicked");
		Sprite("Face", game.pauseScreenSoundButton, "SOUND-OFF-P");
		Button("PauseHomeButton", game.pauseMenu, rig, "HomeButtonClicked");
		Button("PauseLevelsButton", game.pauseMenu, rig, "LevelsButtonClicked");
		Button("PauseRetryButton", game.pauseMenu, rig, "RetryButtonClicked");
		Button("PauseTutorialsButton", game.pauseMenu, rig, "BeginInGameTutorials");
		game.inGameTutorialsGroup = Obj("InGameTutorials", ui, 0, 0, 0, false);
		Button("InGameTutorialsCloseButton", game.inGameTutorialsGroup, rig, "EndInGameTutorials");

		var over = game.levelOverMenu = Obj("LevelOverMenu", ui, 0, 0, 0, false);
		// This top-right holder is shared: the level-over home, settings, trophies and sound
		// buttons sit in it, and Settings receives it as its top-right offset.
		var topRight = Obj("LevelOverTopRight", over, 300, 340);

		// The settings page serves the pause menu and the level-over screen.
		game.pauseSettingsGroup = Obj("PauseSettingsGroup", ui, 0, 0, 0, false);
		var back = Obj("SettingsBackButtonGroup", game.pauseSettingsGroup);
		game.pauseSettingsBackButton = Button("PauseSettingsBackButton", back, rig, "PauseMenuSettingsCloseButton", -480, 340);
		// Settings gets rig as its auto repair target, so the auto repair button on the settings
		// page messages GameManager's object.
		Menus.Settings(game.pauseSettingsGroup, topRight, rig, back);

		game.quitConfirmationScreen = Menus.QuitConfirmation(ui, rig);
		game.loadingScreen = Menus.LoadingScreen(ui);
		// The loading panel is the UIPanel that LoadingScreen adds to its own root.
		game.loadingScreenPanel = game.loadingScreen.GetComponent<UIPanel>();

		game.levelOverPanel = over.Add<UIPanel>();
		game.levelOverBG = Sprite("LevelOverBG", over, "LEVEL-OVER-BG");
		game.starCount = Obj("StarCount", over, -200, 340);
		Label("Label", game.starCount);
		game.topLeftText = Label("TopLeftText", over, "", -400, 340);
		// The back button starts inactive, unlike the level-over home, settings and trophies
		// buttons.
		game.topLeftBackButton = Button("LevelOverBackButton", over, rig, "BackButtonClicked", -480, 340, false);
		game.homeButton = SpriteButton("LevelOverHomeButton", topRight, rig, "HomeButtonClicked", "HOME-N");
		game.settingsButton = SpriteButton("LevelOverSettingsButton", topRight, rig, "SettingsButtonClicked", "SETTINGS-N", 100);
		game.trophiesButton = SpriteButton("LevelOverTrophiesButton", topRight, rig, "TrophyCabinetButtonClicked", "TROPHIES-n", 200);

		var home = game.homeGroup = Obj("LevelOverHomeGroup", over, 0, 0, 0, false);
		var complete = game.levelCompleteGroup = Obj("LevelCompleteGroup", home);
		game.scoreLabel = Label("ScoreLabel", complete);
		game.levelCompleteStars = new[] { Sprite("LevelCompleteStar1", complete, "LOCKED-STAR"), Sprite("LevelCompleteStar2", complete, "LOCKED-STAR"), Sprite("LevelCompleteStar3", complete, "LOCKED-STAR") };
		game.levelCompleteUnlockPopup = Obj("LevelCompleteUnlockPopup", complete, 0, 0, 0, false);
		game.levelCompleteUnlockPopupLabel = Label("LevelCompleteUnlockPopupLabel", game.levelCompleteUnlockPopup);
		Button("UnlockPopupOkButton", game.levelCompleteUnlockPopup, rig, "DismissUnlockPopup");
		game.levelFailedGroup = Obj("LevelFailedGroup", home);
		game.levelFailedReasonText = Label("LevelFailedReason", game.levelFailedGroup);
		game.levelOverButtonGroup = Obj("LevelOverButtons", home);
		game.nextLevelButton = Button("NextLevelButton", game.levelOverButtonGroup, rig, "NextButtonClicked", 150);
		Button("RetryButton", game.levelOverButtonGroup, rig, "RetryButtonClicked");
		Button("LevelsButton", game.levelOverButtonGroup, rig, "LevelsButtonClicked", -150);
		Button("OptionsButton", home, rig, "OptionsButtonClicked", -300, -300);
		Button("StoreButton", home, rig, "StoreButtonClicked", 300, -300);

		game.optionsGroup = Obj("LevelOverOptionsGroup", over, 0, 0, 0, false);
		// The sound button sits at -100 in the top-right holder, left of home at 0, settings at
		// 100 and trophies at 200.
		game.levelOverScreensoundButton = Button("LevelOverSoundButton", topRight, rig, "SoundButtonClicked", -100);
		Sprite("Face", game.levelOverScreensoundButton, "SOUND-ON-N");
		string[] links = { "MoreGames", "Facebook", "Twitter", "Mail", "RateUs" };
		// Object and handler names come from one list: i = 0 gives MoreGamesButton sending
		// MoreGamesButtonClicked at x -200, and so on up to RateUsButton at 200.
		for (int i = 0; i < links.Length; i++) Button(links[i] + "Button", game.optionsGroup, rig, links[i] + "ButtonClicked", i * 100 - 200, -100);

		game.chapterCompleteGroup = Obj("ChapterCompleteGroup", over, 0, 0, 0, false);
		game.chapterCompleteBG = Sprite("ChapterCompleteBG", game.chapterCompleteGroup, "");
		game.chapterCompleteLightBG = Sprite("ChapterCompleteLight", game.chapterCompleteGroup, "");
		game.chapterCompleteSprite = Sprite("ChapterCompleteTrophy", game.chapterCompleteGroup, "");
		game.chapterCompleteLabel = Label("ChapterCompleteLabel", game.chapterCompleteGroup);

		game.trophiesGroup = Obj("LevelOverTrophiesGroup", over, 0, 0, 0, false);
		Menus.Trophies(game.trophiesGroup);
		// Find looks only at direct children by name, so this depends on Trophies creating
		// TrophiesHolder directly under the page; otherwise it returns null.
		game.trophiesHolderTransform = game.trophiesGroup.transform.Find("TrophiesHolder");
		// The shop is built inside the level-over menu, in an inactive StoreGroup, with its
		// buttons sending to rig.
		Menus.Store(game, Obj("StoreGroup", over, 0, 0, 0, false));
	}

	static void Vehicle(string path)
	{
		Engine.RegisterResource(path, () =>
		{
			// Cutting off the four-character folder gives the root name, e.g.
			// PlayerVehicle_LAXLimo.
			var body = Obj(path.Substring(4), null);
			body.tag = "PlayerVehicle";
			body.Add<Rigidbody>();
			body.Add<BoxCollider>();
			var vehicle = body.Add<PlayerVehicle>();
			vehicle.startingY = 0.1f;
			vehicle.maxTurnAngle = 30;
			vehicle.startingHealth = 5;
			vehicle.autoRepairSwingLength = 1;
			vehicle.minimumDamageSpeed = 2;
			// Each front wheel has an object with its own Rigidbody and a separate sprite object
			// at the same local point.
			vehicle.frontLeftWheel = Obj("FrontLeftWheel", body, -0.5f, 0, 1);
			vehicle.frontRightWheel = Obj("FrontRightWheel", body, 0.5f, 0, 1);
			vehicle.frontLeftWheel.Add<Rigidbody>();
			vehicle.frontRightWheel.Add<Rigidbody>();
			vehicle.frontLeftWheelSprite = Obj("FrontLeftWheelSprite", body, -0.5f, 0, 1);
			vehicle.frontRightWheelSprite = Obj("FrontRightWheelSprite", body, 0.5f, 0, 1);
			// The body sprite has seven frames named "1" to "7", and the cargo sprite has one
			// frame per cargo kind.
			vehicle.VehicleSprite = Tk("VehicleSprite", body, Numbers(1, 7)).gameObject;
			vehicle.cargoSprite = Tk("CargoSprite", body, "Kids", "Passenger", "Patient", "Luggage");
			vehicle.autoRepairBar = Obj("AutoRepairBar", body, 0, 0.2f);
			vehicle.autoRepairBar.Add<MeshRenderer>().enabled = false;
			vehicle.ignitionClip = Sound("IgnitionSound", body, 0.75f);
			vehicle.engineClip = Sound("EngineSound", body, 3600);
			vehicle.crashClip = Sound("CrashSound", body, 0.5f);
			vehicle.levelCompleteSound = Sound("CheckPointSound", body, 1);
			// The four points a parking spot counts, on the player layer.
			for (int i = 0; i < 4; i++)
			{
				// i = 0 and 1 are the front corners at z 1 and i = 2 and 3 the rear corners at z
				// -1, with even i at x -0.5: together they mark the corners of a 1 by 2 footprint.
				var point = Obj("PP" + (i + 1), body, i % 2 == 0 ? -0.5f : 0.5f, 0, i < 2 ? 1 : -1);
				point.layer = 9;
				point.Add<BoxCollider>();
			}
			return body;
		});
	}

	static AudioSource Sound(string name, GameObject parent, float length)
	{
		var source = Obj(name, parent).Add<AudioSource>();
		source.clip = new AudioClip(name, length);
		return source;
	}

	// A spawner of walkers (kids, passengers) and the walker it spawns.
	static void Animation(string path, string walkerPath)
	{
		// The walker is registered before its spawner, under the short path the spawner loads.
		Engine.RegisterResource(walkerPath, () =>
		{
			var walker = Obj(walkerPath.Substring(4), null);
			walker.Add<TweenObject>();
			var sprite = Obj("Sprite", walker);
			sprite.Add<MeshRenderer>();
			sprite.Add<tk2dAnimatedSprite>().collection = new[] { "Walk" };
			return walker;
		});
		Engine.RegisterResource(path, () =>
		{
			var spawner = Obj(path.Substring(4), null);
			var kids = spawner.Add<SchoolKidAnimation>();
			// Resources.Load runs when the spawner is built, not at registration. It expects the
			// walker registered above under the same walkerPath, and its result is cast to
			// GameObject.
			kids.schoolKidPrefab = (GameObject)Resources.Load(walkerPath);
			kids.kidSpawnInterval = 0.5f;
			kids.noOfKidsToSpawn = 3;
			spawner.Add<AnimationManager>();
			return spawner;
		});
	}
}
