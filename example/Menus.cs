// Builders of the menu scenes (splash, mainMenu, ChapterMenu) and of the pages the chapter scenes share with them:
// settings, trophies and the shop. Each object is named as the scripts look it up; art is blank.
using UnityEngine;
using static Build;

/// <summary>
/// Registers the menu scenes and shared resources, and builds the settings, trophy and shop pages
/// that the chapter scenes also use.
/// </summary>
public static class Menus
{
	public static void Register()
	{
		Engine.RegisterScene("splash", Splash);
		Engine.RegisterScene("mainMenu", MainMenu);
		Engine.RegisterScene("ChapterMenu", ChapterMenu);
		Engine.RegisterResource("UI Root (2D)StoreNew", StorePrefab);
		Engine.RegisterResource("Trophies/TrophyAtlas", TrophyAtlas);
		// Chapters registers in the same call, so one call to Menus.Register covers both classes'
		// scenes and resources.
		Chapters.Register();
	}

	static void Splash()
	{
		Manager();
		Camera(null, 1);
		var control = Obj("SplashScreen", null).Add<SplashScreenControl>();
		control.splashScreens = new Material[3];
		// There are three splash materials, each with a fresh texture, and the banner starts on
		// the first.
		for (int i = 0; i < 3; i++) control.splashScreens[i] = new Material { name = "Splash" + (i + 1), mainTexture = new Texture() };
		var banner = Obj("Banner", null).Add<MeshRenderer>();
		banner.material = control.splashScreens[0];
		control.banner = banner.gameObject;
		control.bannerChangeFrequency = 1;
		control.mainMenuLoadWaitTime = 3.5f;
	}

	// No script of the game belongs to the main menu; "load ChapterMenu" does what its play button would.
	static void MainMenu()
	{
		Manager();
		Camera(null, 1);
	}

	static void ChapterMenu()
	{
		Manager();
		// Here the UI root is the camera's parent, both at size 1; the chapter rig is the reverse,
		// with the camera holding the root.
		var ui = UIRoot("UI Root (2D)", null, 1);
		Camera(ui, 1);
		var menuObject = Obj("ChapterMenu", ui);
		var menu = menuObject.Add<ChapterMenuControl>();
		menu.swipingSpeed = 0.015f;
		menu.slideMoveThreshold = 0.1f;

		menu.topRightButtonsHolder = Obj("TopRightButtonsHolder", ui, 0, 340);
		// The sprite buttons in the offset holder sit at x 100 to 400, and the store and
		// store-home buttons sit at its origin.
		var offset = menu.topRightButtonsOffset = Obj("TopRightButtonsOffset", menu.topRightButtonsHolder);
		menu.soundBackGround = SpriteButton("SoundButton", offset, menuObject, "SoundButtonClicked", "SOUND-ON-N", 100);
		menu.homeButton = SpriteButton("HomeButton", offset, menuObject, "HomeButtonClicked", "HOME-N", 200);
		menu.settingsButton = SpriteButton("SettingsButton", offset, menuObject, "SettingsButtonClicked", "SETTINGS-N", 300);
		menu.trophiesButton = SpriteButton("TrophiesButton", offset, menuObject, "TrophyCabinetButtonClicked", "TROPHIES-n", 400);
		// The store button sends BuyAllChapters, the same message that ChapterUnlockPopup's buy
		// button sends to this object.
		menu.storeButton = Button("StoreButton", offset, menuObject, "BuyAllChapters");
		menu.homesButton = Button("StoreHomeButton", offset, menuObject, "HomeButtonClicked");
		menu.starCount = Obj("StarCount", ui, -200, 340);
		menu.topLeftText = Label("TopLeftText", ui, "", -400, 340);
		var backGroup = Obj("BackButtonGroup", ui);
		menu.topLeftBackButton = Button("TopLeftBackButton", backGroup, menuObject, "BackButtonClicked", -480, 340);
		menu.mainBackGround = Sprite("MainBackGround", ui, "BG");
		// backGrounds holds the main background first, then the levels one.
		menu.backGrounds = new[] { menu.mainBackGround.gameObject, Sprite("LevelsBackGround", ui, "BG").gameObject };
		menu.storeGroupPanel = Obj("StoreGroupPanel", ui);
		menu.loadingScreen = LoadingScreen(ui);
		menu.quitConfirmationScreen = QuitConfirmation(ui, menuObject);

		// The ring of chapter cards, in world space, laid out around Chapter1Position by the script.
		var row = Obj("Row", Obj("Slot", Obj("ChapterPositions", null)));
		menu.chapter1PositionObject = Obj("Chapter1Position", row);
		// DummyRight stands 1.5 units along x from Chapter1Position, in the same row.
		menu.dummyRightObject = Obj("DummyRight", row, 1.5f);
		var plane = menu.chaptersPlane = Obj("ChaptersPlane", null, 0, -0.05f, 0);
		menu.chapterButtons = new GameObject[5];
		menu.chapterPageIndicatorObject = Obj("ChapterPageIndicators", ui, 0, -340);
		menu.chapterPageIndicators = new UISprite[5];
		for (int i = 0; i < 5; i++)
		{
			// Cards are named 0 to 4, the same range as the five pack names that
			// ChapterUnlockPopup indexes by chapter number.
			var card = menu.chapterButtons[i] = Obj(i.ToString(), plane);
			card.Add<BoxCollider>();
			// Each card carries two messages, one on press and one on release, both with no
			// target.
			Message(card, null, "ChapterButtonPressed", UIButtonMessage.Trigger.OnPress);
			Message(card, null, "ChapterButtonReleased", UIButtonMessage.Trigger.OnRelease);
			Sprite("Art", card, "CHAPTER-" + i);
			// Every card but the first gets a Lock sprite.
			if (i > 0) Tk("Lock", card, "LOCK");
			// Markers sit at x -60 to 60, 30 apart, and only the first starts on the normal
			// sprite.
			menu.chapterPageIndicators[i] = Sprite("ChapterPage" + (i + 1), menu.chapterPageIndicatorObject, i == 0 ? "PAGE-MARKERS-N" : "PAGE-MARKERS-D", i * 30 - 60);
		}
		// The popup script lives on the chapters plane, and its buy and close buttons target the
		// plane, while the popup object itself hangs under the UI root.
		var unlock = plane.Add<ChapterUnlockPopup>();
		unlock.chapterMenuControl = menu;
		unlock.popUp = Obj("ChapterUnlockPopup", ui, 0, 0, 0, false);
		unlock.packNameLabel = Label("UnlockPackName", unlock.popUp);
		unlock.starsLabel = Label("UnlockStars", unlock.popUp);
		Button("UnlockPopupBuyButton", unlock.popUp, plane, "UnlockPopupBuyButtonClicked");
		Button("UnlockPopupCloseButton", unlock.popUp, plane, "CloseChapterUnlockPopup");

		// Two pages of level buttons for the starter levels and two for a pack.
		var levels = menu.levelsPlane = Obj("LevelsPlane", null, 0, 0.075f, 2, false);
		menu.freeLevelsParent = Obj("FreeLevels", levels);
		menu.lockedLevelsParent = Obj("LockedLevels", levels);
		// Slides 0 and 1 hold the starter levels and slides 2 and 3 the pack levels, as the two
		// LevelButtons calls below take them.
		menu.levelsPlaneSlides = new[] { Obj("FreeSlide1", menu.freeLevelsParent), Obj("FreeSlide2", menu.freeLevelsParent), Obj("LockedSlide1", menu.lockedLevelsParent), Obj("LockedSlide2", menu.lockedLevelsParent) };
		menu.starterLevelButtons = LevelButtons("StarterLevel", menu.levelsPlaneSlides[0], menu.levelsPlaneSlides[1], menuObject);
		menu.levelButtons = LevelButtons("PackLevel", menu.levelsPlaneSlides[2], menu.levelsPlaneSlides[3], menuObject);
		menu.levelPageIndicatorObject = Obj("LevelPageIndicators", ui, 0, -340);
		menu.levelPageIndicators = new[] { Sprite("LevelPage1", menu.levelPageIndicatorObject, "PAGE-MARKERS-N", -15), Sprite("LevelPage2", menu.levelPageIndicatorObject, "PAGE-MARKERS-D", 15) };
		// Swiping left shows the second page, so the arrow on the right calls LeftArrowClicked.
		menu.leftArrow = Button("LeftArrow", ui, menuObject, "RightArrowClicked", -480);
		menu.rightArrow = Button("RightArrow", ui, menuObject, "LeftArrowClicked", 480);

		menu.settingsObject = Obj("Settings", ui, 0, 0, 0, false);
		var settings = Settings(menu.settingsObject, offset, menuObject, backGroup);
		// demoCompletionDelegate is set to the menu object, while the close button sends
		// CompleteDemo to the settings page.
		settings.demoCompletionDelegate = menuObject;
		settings.CloseButton = Button("SettingsCloseButton", menu.settingsObject, menu.settingsObject, "CompleteDemo", 480, 300, false);
		// The close button starts inactive, with its collider off and a gray face.
		settings.CloseButton.collider.enabled = false;
		Sprite("Face", settings.CloseButton, "CLOSE").color = Color.gray;
		menu.tutorialsObject = settings.tutorialControls;
		// This is a second message on the tutorials tab, so one tap calls ShowTutorials on the
		// settings page and SettingsTutorialsButtonClicked on the menu.
		Message(settings.tutorialsButton.gameObject, menuObject, "SettingsTutorialsButtonClicked");

		menu.trophiesObject = Obj("Trophies", ui, 0, 0, 0, false);
		Trophies(menu.trophiesObject);
	}

	static GameObject[] LevelButtons(string name, GameObject firstPage, GameObject secondPage, GameObject target)
	{
		// Twenty buttons, ten per page, in rows of five. x is (i % 5) * 0.3 - 0.6, and y is 0.2
		// for the first five of a page and -0.2 for the next five. For i = 7 that gives page one,
		// x 0 and y -0.2, with the name ending in 8.
		var buttons = new GameObject[20];
		for (int i = 0; i < 20; i++)
		{
			var button = buttons[i] = Obj(name + (i + 1), i < 10 ? firstPage : secondPage, (i % 5) * 0.3f - 0.6f, i % 10 < 5 ? 0.2f : -0.2f);
			button.Add<BoxCollider>();
			Message(button, target, "LevelButtonPressed", UIButtonMessage.Trigger.OnPress);
			Message(button, target, "LevelButtonReleased", UIButtonMessage.Trigger.OnRelease);
			// levelButtonSetup gets its background, three stars on LEVEL-STAR-D, a lock renderer
			// and a number label.
			var setup = button.Add<levelButtonSetup>();
			setup.buttonBackGround = Sprite("BackGround", button, "LEVEL-PANEL-N");
			setup.stars = new[] { Sprite("Star1", button, "LEVEL-STAR-D"), Sprite("Star2", button, "LEVEL-STAR-D"), Sprite("Star3", button, "LEVEL-STAR-D") };
			setup.lockSprite = Obj("Lock", button).Add<MeshRenderer>();
			setup.levelNumberLabel = Label("Number", button);
		}
		return buttons;
	}

	public static GameObject LoadingScreen(GameObject parent)
	{
		// The screen starts inactive with its own UIPanel, which the chapter rig reads back as
		// loadingScreenPanel.
		var screen = Obj("LoadingScreen", parent, 0, 0, 0, false);
		screen.Add<UIPanel>();
		Label("LoadingLabel", screen, "LOADING...");
		Obj("LoadingSpinner", screen).Add<LoadingScreenRotation>();
		return screen;
	}

	public static GameObject QuitConfirmation(GameObject parent, GameObject target)
	{
		// The screen starts inactive; both answers go to target, which is the rig in a chapter and
		// the menu object in the chapter menu.
		var screen = Obj("QuitConfirmation", parent, 0, 0, 0, false);
		Label("QuitLabel", screen, "DO YOU WANT TO QUIT?");
		Button("QuitYesButton", screen, target, "QuitConfirmationYes", -100);
		Button("QuitNoButton", screen, target, "QuitConfirmationNo", 100);
		return screen;
	}

	/// <summary>The settings page: three tabs (driving controls, tutorials, auto repair).</summary>
	public static SettingsControl Settings(GameObject page, GameObject topRightButtonsOffset, GameObject autoRepairTarget, GameObject backButtonGroup)
	{
		// SettingsControl sits on the page, so the tabs, choices, flip button and slider below all
		// message the page; only the auto repair button goes to autoRepairTarget.
		var settings = page.Add<SettingsControl>();
		settings.topRightButtonsOffset = topRightButtonsOffset;
		settings.autoRepairTarget = autoRepairTarget;
		settings.BackButtonGroup = backButtonGroup;
		// Tabs sit at x -200, 0 and 200, each with a push-button face.
		settings.controlsButton = Tab("ControlsTab", page, "ShowDrivingControls", -200);
		settings.tutorialsButton = Tab("TutorialsTab", page, "ShowTutorials", 0);
		settings.autoRepairButton = Tab("AutoRepairTab", page, "ShowAutoRepairControls", 200);

		var driving = settings.drivingControls = Obj("DrivingControls", page);
		var wheel = settings.steeringWheelControls = Obj("SteeringWheelControls", driving, -200);
		Choice("UseSteeringWheelButton", wheel, page, "UseSteeringWheel", "WHEEL");
		settings.steeringWheelLeft = Sprite("SteeringWheelLeft", wheel, "WHEEL-LEFT").gameObject;
		settings.steeringWheelRight = Sprite("SteeringWheelRight", wheel, "WHEEL-RIGHT").gameObject;
		// The flip button holds both a checked and an unchecked box sprite.
		var flip = Button("FlipSteeringButton", wheel, page, "FlipSteering", 0, -100);
		settings.flipSteeringChecked = Sprite("FlipChecked", flip, "CHECKBOX-CHECKED").gameObject;
		settings.flipSteeringUnchecked = Sprite("FlipUnchecked", flip, "CHECKBOX").gameObject;
		var tilt = settings.tiltControls = Obj("TiltControls", driving, 200);
		Choice("UseTiltButton", tilt, page, "UseAccelerometer", "TILT");
		var slider = Obj("SensitivitySlider", tilt, 0, -100);
		// The slider keeps both its own collider and its thumb's collider, and it reports changes
		// to UpdateAccelerometerSensitivity on the page.
		settings.slider = slider.Add<BoxCollider>();
		settings.sensitivitySlider = slider.Add<UISlider>();
		settings.sensitivitySlider.eventReceiver = page;
		settings.sensitivitySlider.functionName = "UpdateAccelerometerSensitivity";
		settings.sliderThumb = Obj("SensitivityThumb", slider).Add<BoxCollider>();
		// The reset field takes the collider that Button added to the reset button.
		settings.sliderResetButton = Button("SensitivityResetButton", tilt, page, "ResetAccelerometerSensitivity", 0, -160).GetComponent<BoxCollider>();

		var tutorialsPage = settings.tutorialControls = Obj("TutorialControls", page);
		// Tutorials gets four page objects, plus arrows that message the tutorials page itself.
		var tutorials = tutorialsPage.Add<Tutorials>();
		tutorials.steeringWheel = Obj("TutorialSteeringWheel", tutorialsPage);
		tutorials.accelerometer = Obj("TutorialTilt", tutorialsPage);
		tutorials.damageMeter = Obj("TutorialDamageMeter", tutorialsPage);
		tutorials.stars = Obj("TutorialStars", tutorialsPage);
		tutorials.leftArrow = Button("TutorialPreviousButton", tutorialsPage, tutorialsPage, "PreviousTutorial", -480);
		tutorials.rightArrow = Button("TutorialNextButton", tutorialsPage, tutorialsPage, "NextTutorial", 480);
		tutorials.pageControl = Sprite("TutorialPageControl", tutorialsPage, "PageIndicator1", 0, -300);

		// Found by name by both auto repair handlers.
		var autoRepair = settings.autoRepairControls = Obj("AutoRepairControls", page);
		// The on-off button's children are AutoRepairButtonLabel, GreenOnOff, CountBG and
		// AutoRepairCount.
		var onOff = Button("AutoRepairOnOffButton", autoRepair, autoRepairTarget, "AutoRepairOnOffButtonClicked");
		Label("AutoRepairButtonLabel", onOff, "AUTO REPAIR");
		Sprite("GreenOnOff", onOff, "AUTO-REPAIR-OFF");
		Sprite("CountBG", onOff, "COUNT-BG");
		Label("AutoRepairCount", onOff);
		return settings;
	}

	static UIPushButton Tab(string name, GameObject page, string function, float x)
	{
		// Every tab sits at y 250 and messages the page; its UIPushButton shows TAB-N at rest and
		// TAB-P when pressed, on the tab's Face sprite.
		var tab = Button(name, page, page, function, x, 250);
		var push = tab.Add<UIPushButton>();
		push.target = Sprite("Face", tab, "TAB-N");
		push.normalSprite = "TAB-N";
		push.pressedSprite = "TAB-P";
		return push;
	}

	static void Choice(string name, GameObject parent, GameObject page, string function, string sprite)
	{
		// The face starts on the -D sprite: for WHEEL it shows WHEEL-D, with WHEEL-N as the
		// enabled look.
		var choice = Button(name, parent, page, function).Add<UISpriteEnable>();
		choice.target = Sprite("Face", choice.gameObject, sprite + "-D");
		choice.enabledSprite = sprite + "-N";
		choice.disabledSprite = sprite + "-D";
	}

	/// <summary>The trophy cabinet: trophies 1-2 on the first page, 3-4 on the second.</summary>
	public static void Trophies(GameObject page)
	{
		var trophies = page.Add<TrophyMenuControl>();
		trophies.thisPanel = page.Add<UIPanel>();
		var holder = Obj("TrophiesHolder", page);
		trophies.trophiesHolderTransform = holder.transform;
		trophies.trophiesBackGround = Sprite("TrophiesBackGround", holder, "");
		trophies.secondSlide = Obj("TrophiesSecondSlide", holder);
		trophies.trophieSprites = new UISprite[4];
		trophies.trophieSpriteBGs = new UISprite[4];
		for (int i = 0; i < 4; i++)
		{
			// Trophies are named 1 to 4, two per slide at x -150 and 150, all sending
			// TrophyClicked to the page; each trophy's sprite is on the button itself.
			var trophy = Button((i + 1).ToString(), i < 2 ? holder : trophies.secondSlide, page, "TrophyClicked", i % 2 * 300 - 150);
			trophies.trophieSprites[i] = trophy.Add<UISprite>();
			trophies.trophieSpriteBGs[i] = Sprite("TrophyLight", trophy, "");
		}
		trophies.leftArrowButton = Button("TrophiesLeftArrow", page, page, "LeftArrowClicked", -480);
		trophies.rightArrowButton = Button("TrophiesRightArrow", page, page, "RightArrowClicked", 480);
		trophies.trophyMessage = Obj("TrophyMessage", page, 0, 0, 0, false);
		trophies.trophyMessageText = Label("TrophyMessageTitle", trophies.trophyMessage);
		trophies.trophyDescriptionText = Label("TrophyMessageText", trophies.trophyMessage);
		Button("TrophyOkButton", trophies.trophyMessage, page, "TrophyOkButtonClicked");
		trophies.ScreenRatioMultiplier = 100;
		trophies.movementSpeed = 2000;
	}

	static Object TrophyAtlas()
	{
		// Both the material and its texture are named TrophyAtlas, and the resource returned is
		// the atlas's object, not the component.
		var atlas = Obj("TrophyAtlas", null).Add<UIAtlas>();
		atlas.spriteMaterial = new Material { name = "TrophyAtlas", mainTexture = new Texture { name = "TrophyAtlas" } };
		return atlas.gameObject;
	}

	/// <summary>The shop's four tabs, its buy buttons and the paged chapter offers, sending to gameManager.</summary>
	public static void Store(GameManager gameManager, GameObject store)
	{
		var target = gameManager.gameObject;
		gameManager.storeGroup = store;
		var tabs = Obj("StoreTabs", store);
		// Three parallel arrays are indexed alike: i = 1 builds StoreChaptersTab, which sends
		// OnStoreChaptersButtonClicked and carries the label CHAPTERS.
		string[] names = { "StoreAutoRepairTab", "StoreChaptersTab", "StoreDealsTab", "StoreRestoreTab" };
		string[] functions = { "OnStoreAutoRepairButtonClicked", "OnStoreChaptersButtonClicked", "OnStoreDealsButtonClicked", "OnRestorePurchasesButtonClicked" };
		string[] texts = { "AUTO REPAIR", "CHAPTERS", "DEALS", "RESTORE" };
		gameManager.storeButtons = new GameObject[4];
		gameManager.storeButtonLabels = new UILabel[4];
		for (int i = 0; i < 4; i++)
		{
			gameManager.storeButtons[i] = Button(names[i], tabs, target, functions[i]);
			gameManager.storeButtonLabels[i] = Label("Label", gameManager.storeButtons[i], texts[i]);
		}
		// Both fonts are empty UIFont components on their own objects.
		gameManager.whiteFont = Obj("WhiteFont", store).Add<UIFont>();
		gameManager.yellowFont = Obj("YellowFont", store).Add<UIFont>();
		gameManager.storeGroupBottomBG = Sprite("StoreBottomBG", store, "STORE-BG");

		var repairs = gameManager.storeAutoRepairGroup = Obj("StoreAutoRepairGroup", store, 0, 0, 0, false);
		// Three auto repair offers sit at x -300, 0 and 300.
		gameManager.autoRepair25Button = Offer("25AutoRepairs", repairs, target, "On25AutoRepairsButtonClicked", -300);
		gameManager.autoRepair60Button = Offer("60AutoRepairs", repairs, target, "On60AutoRepairsButtonClicked", 0);
		gameManager.unlimitedAutoRepairButton = Offer("UnlimitedAutoRepairs", repairs, target, "OnUnlimitedAutoRepairsButtonClicked", 300);

		var chapters = gameManager.storeChaptersGroup = Obj("StoreChaptersGroup", store, 0, 0, 0, false);
		var holder = gameManager.buyChaptersHolder = Obj("BuyChaptersHolder", chapters);
		// The offers stand a page apart once SetupStoreForChapterSelectionScene has measured the screen.
		gameManager.chapters12Button = Offer("Chapter12", holder, target, "Chapter12BuyButtonClicked", 0);
		gameManager.chapters34Button = Offer("Chapter34", holder, target, "Chapter34BuyButtonClicked", 0);
		// chapter34Button and chapter1234Button are the Offer wrappers, the buttons' parents, so
		// moving one moves its label with it.
		gameManager.chapter34Button = gameManager.chapters34Button.transform.parent.gameObject;
		gameManager.chapters1234Button = Offer("Chapter1234", holder, target, "OnUnlockAllChaptersButtonClicked", 0);
		gameManager.chapter1234Button = gameManager.chapters1234Button.transform.parent.gameObject;
		// The left arrow starts inactive and the right one active, as on the first of three pages.
		gameManager.storeLeftArrow = Button("StoreLeftArrow", chapters, target, "OnStoreGroupLeftArrowClick", -480, 0, false);
		gameManager.storeRightArrow = Button("StoreRightArrow", chapters, target, "OnStoreGroupRightArrowClick", 480);
		var markers = Obj("StorePageMarkers", chapters, 0, -200);
		// Page markers sit at x -30, 0 and 30, and only the first starts normal.
		gameManager.storePageIndicators = new[] { Sprite("StorePage1", markers, "PAGE-MARKERS-N", -30), Sprite("StorePage2", markers, "PAGE-MARKERS-D"), Sprite("StorePage3", markers, "PAGE-MARKERS-D", 30) };

		var deals = gameManager.storeDealsGroup = Obj("StoreDealsGroup", store, 0, 0, 0, false);
		gameManager.unlockEverythingButton = Offer("UnlockEverything", deals, target, "OnUnlockEverythingButtonClicked", 0);
		gameManager.storeRestorePurchases = Obj("StoreRestorePurchasesGroup", store, 0, 0, 0, false);
		// Restore purchases has its own inactive group with a single button.
		Button("RestorePurchasesButton", gameManager.storeRestorePurchases, target, "OnRestorePurchasesClicked");
	}

	// A buy button with its label beside it, where UpdateAllStoreBuyButtons looks for it.
	static UISprite Offer(string name, GameObject parent, GameObject target, string function, float x)
	{
		// For 25AutoRepairs this makes 25AutoRepairsOffer at x, holding 25AutoRepairsButtonLabel
		// and the button 25AutoRepairsButton with the Buy sprite.
		var offer = Obj(name + "Offer", parent, x);
		Label(name + "ButtonLabel", offer, "BUY");
		return SpriteButton(name + "Button", offer, target, function, "Buy");
	}

	// The shop the chapter menu loads: a GameManager with its own camera, which the menu discards.
	static Object StorePrefab()
	{
		// The root is named as its resource key. Its camera is not tagged MainCamera, and its
		// StoreGroup starts active, unlike the one built into a chapter's level-over menu.
		var root = Obj("UI Root (2D)StoreNew", null);
		root.Add<UIPanel>();
		var gameManager = root.Add<GameManager>();
		root.Add<CameraMovement>();
		Camera(root, 1, false);
		Store(gameManager, Obj("StoreGroup", root));
		return root;
	}
}
