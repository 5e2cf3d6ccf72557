/*
 * Runs a driving level and its menus. In the "ChapterMenu" scene Start only resets the shared
 * store screen. In a level scene it builds the level from ConfigManager's LevelData for the
 * "LoadingLevel" preference, and Update drives checkpoints, the countdown, the damage meter and
 * the win or lose check. Winning or losing schedules LevelComplete or LevelFailed, which score the
 * run, store stars and progress in PlayerPrefs and open the level-over menu. Menu handlers set a
 * current enum and call LevelOverScreenUpdate or StoreScreenUpdate, which swap groups against the
 * previous value. Pausing sets Time.timeScale to 0, and purchases, ads and analytics go through
 * AdAndIAPManager.manager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Several handlers below are reached by name. UIButtonMessage.functionName is set to strings such
/// as "AutoRepairOnOffButtonClicked", "BuyAutoRepairButtonClicked", "PauseMenuSettingsCloseButton"
/// and "BackButtonClicked", and Invoke calls "LevelFailed", "LevelComplete" and "UpdateInputs".
/// Renaming any of these methods breaks the link without a compile error.
/// </summary>
public class GameManager : MonoBehaviour {
	 
	/// <summary>
	/// Its child named "Label" shows the saved TotalStarCount out of 300 on the level-over screen.
	/// </summary>
	public GameObject starCount;
	
	/// <summary>
	/// Which level-over sub-screen is shown. LevelOverScreenUpdate maps each value to one group,
	/// with onSettings reusing pauseSettingsGroup and none showing nothing.
	/// </summary>
	public enum LevelOverScreen {
		onHome,
		onSettings,
		onTrophies,
		onOptions,
		onStore,
		onChapterComplete,
		none
	}

	/// <summary>
	/// Store tab shown; StoreScreenUpdate ties these values, in order, to storeButtonLabels indices
	/// 0 to 3.
	/// </summary>
	public enum StoreScreen {
		onAutoRepair,
		onChapters,
		onDeals,
		onRestorePurchases,
		none
	}
	
	public enum TutorialDisplayState {
		eNotDisplayed,
		eSettingsChanged, // was already displayed and settings was opened/saved
		eDisplayed
	}

	/// <summary>
	/// One bit per level, with levels 1 to 25 at bits 0 to 24. So (1 &lt;&lt; 25) - 1 = 33554431
	/// means every level of the chapter is recorded in its "Ch{n}Progress" preference.
	/// </summary>
	public const int kProgressAfterFinishingAllLevels = ((1 << 25) - 1);
	
	public GameObject popUp;
	public UILabel popUpLabel;
	public UILabel popUpChapterNameLabel;
	public UILabel popUpLevelNumberLabel;
	public tk2dSprite popUpImage;
	public UILabel topPopUp;
	public GameObject topPopUpHolder;
	public GameObject pauseMenu;
	public GameObject pauseSettingsGroup;
	public GameObject pauseSettingsBackButton;
	public GameObject pauseButton;
	public GameObject pauseScreenSoundButton;
	public GameObject levelOverMenu;
	public GameObject levelOverScreensoundButton;
	public GameObject steeringWheel;
	public GameObject sliderBar;
	public UILabel minutesTimer;
	public UILabel secondsTimer;
	public GameObject timerHolder;
	public UILabel levelFailedReasonText;
	public GameObject damageMeter;
	public tk2dSprite damageMeterLeftSprite;
	public tk2dSprite damageMeterRightSprite;
	
	public UIPanel loadingScreenPanel;
	public AudioSource bgMusic;
	public GameObject loadingScreen;
	public GameObject quitConfirmationScreen;
	public DrivingWheelControl drivingWheelControl;
	public GasSliderControl gasSliderControl;
	public UIAnchor steeringHUDAnchor;
	public UIAnchor sliderHUDAnchor;
	public UIAnchor damageMeterHUDAnchor;
	
	public GameObject topLeftBackButton;
	public GameObject levelCompleteGroup;
	public GameObject levelFailedGroup;
	public GameObject levelOverButtonGroup;
	public GameObject nextLevelButton;
	public GameObject homeGroup;
	public GameObject chapterCompleteGroup;
	public GameObject optionsGroup;
	public GameObject storeGroup;
	public GameObject trophiesGroup;
	public Transform trophiesHolderTransform;
	public UISprite trophiesButton;
	public UISprite settingsButton;
	public UISprite homeButton;
	public UILabel topLeftText;
	public UISprite chapterCompleteSprite;
	public UISprite chapterCompleteLightBG;
	public UISprite chapterCompleteBG;
	public UILabel chapterCompleteLabel;
		
	public GameObject[] storeButtons;
	public UILabel[] storeButtonLabels;
	public GameObject[] backGrounds;
	public GameObject storeAutoRepairGroup;
	public GameObject storeChaptersGroup;
	public GameObject storeDealsGroup;
	public GameObject storeRestorePurchases;
	public UISprite storeGroupBottomBG;
	public UISprite levelOverBG;
	public UIPanel levelOverPanel;
	public GameObject storeLeftArrow;
	public GameObject storeRightArrow;
	public UISprite[] storePageIndicators;
	public GameObject buyChaptersHolder;
	public GameObject chapter34Button;
	public GameObject chapter1234Button;
	public UILabel scoreLabel;
	
	public UIFont whiteFont;
	public UIFont yellowFont;
	public UISprite autoRepair25Button;
	public UISprite autoRepair60Button;
	public UISprite unlimitedAutoRepairButton;
	public UISprite chapters12Button;
	public UISprite chapters34Button;
	public UISprite chapters1234Button;
	public UISprite unlockEverythingButton;
	
	/// <summary>
	/// Three star sprites; LevelComplete resets them to locked and then unlocks them up to
	/// levelWinStars.
	/// </summary>
	public UISprite[] levelCompleteStars;
	public GameObject levelCompleteUnlockPopup;
	public UILabel levelCompleteUnlockPopupLabel;
	
	public GameObject inGameTutorialsGroup;
	
	/// <summary>
	/// gamePaused, levelComplete and levelFailed together gate Update's gameplay branch; any of
	/// them being true freezes the timer and the checkpoint logic.
	/// </summary>
	bool gamePaused;
	bool levelComplete;
	bool levelFailed;
	GameObject[] playerVehicles;
	GameObject[] chapterAnimations;
	GameObject playerVehicle;
	GameObject currentStartingPoint;
	GameObject currentEndingPoint;
	/// <summary>
	/// Counts checkpoints already set up. While a checkpoint is active this is one more than its
	/// index in levelData.checkpoints, so code reading the active checkpoint uses
	/// currentCheckPointNumber - 1.
	/// </summary>
	int currentCheckPointNumber;
	/// <summary>
	/// Index of the next popup text to show within the current checkpoint.
	/// </summary>
	int currentPopUpNumber;
	int chapterNumber;
	int levelNumber;
	int numberOfCheckPointsInLevel;
	int numberOfPopUpsInCheckPoint;
	LevelData levelData;
	LevelOverScreen currentLevelOverScreen;
	LevelOverScreen previousLevelOverScreen;
	StoreScreen currentStoreScreen;
	StoreScreen previousStoreScreen;
	GameObject tempObject;
	/// <summary>
	/// Index into playerVehicles of the vehicle being driven, or -1 before the first spawns. Update
	/// swaps the vehicle only when a checkpoint's vehicleSpriteNo differs from it.
	/// </summary>
	int currentVehicleType;
	int nextVehicleType;
	/// <summary>
	/// True while an ending animation for a reached checkpoint is playing; it also suspends the
	/// time-out check in Update.
	/// </summary>
	bool waitForAnimationToComplete;
	float timeToCompleteLevel;
	/// <summary>
	/// Last health drawn on the damage meter. Setting it to -10 makes the next Update treat health
	/// as changed and redraw the meter.
	/// </summary>
	float lastHealth;
	float levelStartTime;
	UIAtlas trophyAtlas;
	int minutes;
	int seconds;
	PlayerVehicle playerVehicleScript;
	bool isTutorialLevel;
	
	tk2dSprite damageMeterSprite;
	int storePageNumber;
	int levelWinStars;
	string levelLoseReason;
	GameObject parkingSpotsParent;
	GameObject arrowsParent;
	
	/// <summary>
	/// Set only when the Escape key paused a running game, so QuitConfirmationNo resumes just that
	/// case.
	/// </summary>
	bool smartPause;
	/// <summary>
	/// Game time spent driving, summed from Time.deltaTime in Update; it drives both the countdown
	/// display and the score.
	/// </summary>
	float playTime;
	float levelHighScore;
	
	int i;
	float health;
	UnityEngine.Object atlasObject;
	Renderer[] renderers;
	Collider[] colliders;
	int previousMinutes;
	int previousSeconds;
	/// <summary>
	/// Horizontal page spacing of the chapter-purchase strip, computed in
	/// SetupStoreForChapterSelectionScene.
	/// </summary>
	float screenHalfDistance;
	float playerScore;
	float perfectScore;
	
	/// <summary>
	/// Both scenes hide the loading screen and start the store on page 1. The level-scene branch
	/// must run UpdateControlsHUD before the first Update, because Update draws through
	/// damageMeterSprite and only that method assigns it.
	/// </summary>
	void Start() {
		
		ToggleLoadingScreen(loadingScreen, false);
		
		storePageNumber = 1;
		
		if(AdAndIAPManager.manager) {
		}
		
		if(Application.loadedLevelName.Equals("ChapterMenu")) { // store scene
			isGamesScene = false;
			currentStoreScreen = StoreScreen.none;
			previousStoreScreen = StoreScreen.none;
		} else { // Games Scene
			playTime = 0;
			isGamesScene = true;
			smartPause = false;
			currentLevelOverScreen = LevelOverScreen.none;
			previousLevelOverScreen = LevelOverScreen.none;
			currentStoreScreen = StoreScreen.none;
			previousStoreScreen = StoreScreen.none;
			levelStartTime = Time.time;
			lastHealth = -10;
			waitForAnimationToComplete = false;
			currentCheckPointNumber = 0;
			currentPopUpNumber = 0;
			gamePaused = false;
			levelComplete = false;
			levelFailed = false;
			// Level index chosen by the menu through the "LoadingLevel" preference. chapterNumber
			// then comes from that level's LevelData, not from the scene.
			levelNumber = PlayerPrefs.GetInt("LoadingLevel");
			ConfigManager config = GameObject.Find("ConfigManager").GetComponent<ConfigManager>();
			levelData = config.ExtractLevelData(levelNumber);
			chapterNumber = levelData.chapterNumber;
			popUpImage.SetSprite(chapterNumber.ToString());
			numberOfCheckPointsInLevel = levelData.checkpoints.Count;
			nextVehicleType = 0;
			currentVehicleType = -1;
			previousMinutes = 0;
			previousSeconds = 0;
			StartWinLoseFlurryLogging("Start");
			AudioClip clipToPlay = null;
			// Each chapter loads its vehicle prefabs, passenger animations and music by Resources
			// path. A checkpoint's vehicleSpriteNo indexes playerVehicles, and an anim's animNo
			// indexes chapterAnimations, which only chapters 1 and 2 fill.
			switch(chapterNumber) {
				case 1:
					playerVehicles = new GameObject[2];
					playerVehicles[0] = (GameObject)Resources.Load("CH1/PlayerVehicle_BasicSchoolBus");
					playerVehicles[1] = (GameObject)Resources.Load("CH1/PlayerVehicle_UpgradedSchoolBus");
					chapterAnimations = new GameObject[1];
					chapterAnimations[0] = (GameObject)Resources.Load("CH1/SchoolKidAnimation");
					clipToPlay = (AudioClip)Resources.Load("Music/SBD");
					break;
				case 2:
					playerVehicles = new GameObject[1];
					playerVehicles[0] = (GameObject)Resources.Load("CH2/PlayerVehicle_NewYorkCab");
					chapterAnimations = new GameObject[3];
					chapterAnimations[0] = (GameObject)Resources.Load("CH2/PassengerAnimation");
					chapterAnimations[1] = (GameObject)Resources.Load("CH2/CelebrityAnimation");
					chapterAnimations[2] = (GameObject)Resources.Load("CH2/Passenger3Animation");
					clipToPlay = (AudioClip)Resources.Load("Music/NYCD");
					break;
				case 3:
					playerVehicles = new GameObject[3];
					playerVehicles[0] = (GameObject)Resources.Load("CH3/PlayerVehicle_Ambulance");
					playerVehicles[1] = (GameObject)Resources.Load("CH3/PlayerVehicle_FireEngine");
					playerVehicles[2] = (GameObject)Resources.Load("CH3/PlayerVehicle_PoliceCar");
					clipToPlay = (AudioClip)Resources.Load("Music/911RT");
					break;
				case 4:
					playerVehicles = new GameObject[2];
					playerVehicles[0] = (GameObject)Resources.Load("CH4/PlayerVehicle_LAXBus");
					playerVehicles[1] = (GameObject)Resources.Load("CH4/PlayerVehicle_LAXLimo");	
					clipToPlay = (AudioClip)Resources.Load("Music/LAX");
					break;
				default:
					print("something wrong with the chapter number");
					break;
			}
			
			// "LoadedPack" 1 to 4 names the difficulty pack; 0 or any other value shows BEGINNER.
			// GetChapterName uses the same mapping.
			switch(PlayerPrefs.GetInt("LoadedPack")) {
				case 1:
					popUpChapterNameLabel.text = "AMATEUR";
					break;
				case 2:
					popUpChapterNameLabel.text = "PRO";
					break;
				case 3:
					popUpChapterNameLabel.text = "EXPERT";
					break;
				case 4:
					popUpChapterNameLabel.text = "VETERAN";
					break;
				default:
					popUpChapterNameLabel.text = "BEGINNER";
					break;
			}
			
			bgMusic.clip = clipToPlay;
			bgMusic.Play();
			isTutorialLevel = false;
			UpdateControlsHUD();
			
			// Sets up the first checkpoint, index 0; both spots are still null on a freshly loaded
			// scene. Update later repeats most of these steps for each following checkpoint.
			if(currentStartingPoint == null && currentEndingPoint == null && levelData != null) {
				
				GameObject.Find("AICarManager").GetComponent<AICarManager>().aiCarCount = int.Parse(levelData.numberOfAICars);	
				currentVehicleType = int.Parse(levelData.checkpoints[currentCheckPointNumber].vehicleSpriteNo);
				// Spawns the checkpoint's vehicle at the origin; it is moved onto the starting
				// spot further down.
				playerVehicle = (GameObject) Instantiate(playerVehicles[int.Parse(levelData.checkpoints[currentCheckPointNumber].vehicleSpriteNo)], Vector3.zero, Quaternion.identity);
				if(playerVehicle != null) {
					playerVehicle.GetComponent<PlayerVehicle>().SetCargoSprite(levelData.checkpoints[currentCheckPointNumber].cargoSprite);
				}
				parkingSpotsParent = GameObject.Find("ParkingSpots");
				// Parking spots are children of the "ParkingSpots" object, looked up by the names
				// stored in the checkpoint.
				currentStartingPoint = parkingSpotsParent.transform.Find(levelData.checkpoints[currentCheckPointNumber].startingPoint).gameObject;
				currentEndingPoint = parkingSpotsParent.transform.Find(levelData.checkpoints[currentCheckPointNumber].endingPoint).gameObject;
				
				if(currentStartingPoint == null) {
					print("couldn't find this starting point:" + levelData.checkpoints[currentCheckPointNumber].startingPoint);
				}
				
				if(currentEndingPoint == null) {
					print("couldn't find this ending point:" + levelData.checkpoints[currentCheckPointNumber].endingPoint);
				}
				
				if(levelData.checkpoints[currentCheckPointNumber] == null) {
					print("no checkpoint data ata all");
				}
				
				// When the checkpoint has popups, the first one is shown at once, with the HUD
				// hidden and time stopped. PopUpOkButtonClicked steps through the rest and resumes
				// play after the last. Only this first popup fills the level number label.
				numberOfPopUpsInCheckPoint = levelData.checkpoints[currentCheckPointNumber].popUps.Count;
				if(numberOfPopUpsInCheckPoint > 0) {
					ToggleGameHUD(false);
					NGUITools.SetActive(popUp, true);
					popUpLabel.text = levelData.checkpoints[currentCheckPointNumber].popUps[currentPopUpNumber];
					popUpLevelNumberLabel.text = string.Format("LEVEL : {0}",GetLevelNumberWithinCurrentPack());
					currentPopUpNumber++;
					gamePaused = true;
					Time.timeScale = 0;
				}
				topPopUp.text = levelData.checkpoints[currentCheckPointNumber].topPopUp;
				// The starting spot is switched off and the ending spot on, so the ending spot's
				// parked flag is what Update polls.
				currentStartingPoint.GetComponent<ParkingSpot>().ToggleParkingSpot(false);
				currentEndingPoint.GetComponent<ParkingSpot>().ToggleParkingSpot(true);
				arrowsParent = GameObject.FindGameObjectWithTag("LevelArrowsHolder");
				// Arrow sets live under the object tagged "LevelArrowsHolder", in a child named by
				// level number. Inside it is one child per checkpoint named
				// "l{level}c{checkpoint}", counted from 1; for example "l7c1" is level 7's first
				// checkpoint.
				arrowsParent = arrowsParent.transform.Find(levelNumber.ToString()).gameObject;
				tempObject = arrowsParent.transform.Find("l"+levelNumber.ToString()+"c"+(currentCheckPointNumber+1).ToString()).gameObject;
				if(tempObject != null) {
					ToggleObjects(tempObject, true);
					tempObject = null;
				} else {
					print("couldn't find the arrows for the level");
				}
				
				// Keeps the vehicle's own height, pitch and roll while taking the spot's x and z.
				// The level's vehicleStartYRotation is added to the spot's yaw, so a spot at 90
				// degrees with "180" gives 270.
				playerVehicle.transform.position = new Vector3(currentStartingPoint.transform.position.x, playerVehicle.transform.position.y, currentStartingPoint.transform.position.z);
				playerVehicle.transform.rotation = Quaternion.Euler(new Vector3(playerVehicle.transform.rotation.eulerAngles.x, currentStartingPoint.transform.rotation.eulerAngles.y + float.Parse(levelData.vehicleStartYRotation), playerVehicle.transform.rotation.eulerAngles.z));
				
				// "startinganim" entries spawn a chapter animation. With target "tovehicle" it
				// runs from the spot's Target child to the vehicle, otherwise the other way. When
				// several match, only the last spawned object is handed to the vehicle as
				// animationObject.
				foreach(Anim anim in levelData.checkpoints[currentCheckPointNumber].anims) {
					if(anim.type.Equals("startinganim")) {
						tempObject = (GameObject) Instantiate(chapterAnimations[int.Parse(anim.animNo)], Vector3.zero, Quaternion.identity);
						if(anim.target.Equals("tovehicle")) {
							tempObject.GetComponentInChildren<AnimationManager>().StartSpawn(currentStartingPoint.GetComponentInChildren<Target>().gameObject.transform.position, playerVehicle.transform.position, true);
						} else {
							tempObject.GetComponentInChildren<AnimationManager>().StartSpawn(playerVehicle.transform.position, currentStartingPoint.GetComponentInChildren<Target>().gameObject.transform.position, false);
						}
					}
				}
				playerVehicle.GetComponent<PlayerVehicle>().animationObject = tempObject;
				tempObject = null;
				
				// Moves past checkpoint 0, so the active checkpoint's data is now at
				// currentCheckPointNumber - 1.
				currentCheckPointNumber++;
			} else {
				print("No data for the respective level found");
			}
			
			// Allowed time in whole seconds, parsed as an int from the level data.
			timeToCompleteLevel = int.Parse(levelData.time);
								
			PlayerPrefs.DeleteKey("loadingScreenLoadLevel");
			// Lays out the chapter purchase pages in the holder's local units by dividing out the
			// holder's world scale.
			SetupStoreForChapterSelectionScene(Camera.mainCamera, true, 1 / buyChaptersHolder.transform.lossyScale.x);
			System.GC.Collect();
		}
	}
	
	bool isGamesScene;
	/// <summary>
	/// Works only in a level scene. Each frame it redraws the damage meter when health changes.
	/// Then, unless play is paused or finished, it either ends the level or advances the checkpoint
	/// state machine. The Escape check runs in every case.
	/// </summary>
	void Update() {
		if(isGamesScene) {
			if(playerVehicleScript == null) {
				// Cached lazily, and fetched again whenever the cached reference compares equal to
				// null.
				playerVehicleScript = playerVehicle.GetComponent<PlayerVehicle>();
			}
			health = playerVehicleScript.GetHealth();
			if(health != lastHealth) {
				lastHealth = health;
				// Sprite names are numbers derived from health as round(11 - 2 * health); health 1
				// shows "9" and health 3 shows "5".
				damageMeterSprite.SetSprite(Mathf.RoundToInt(11-(2*health)).ToString());
			}
			
			if(!gamePaused && !levelComplete && !levelFailed) {
				// Fails on health below 0.25, or on a time-out measured with Time.time from
				// levelStartTime. The time-out is skipped while an ending animation plays and on
				// tutorial levels.
				if(health < 0.25f || (Time.time - levelStartTime > timeToCompleteLevel && !waitForAnimationToComplete && !isTutorialLevel)) {
					levelFailed = true;
					if(health < 0.25f) {
						// vehicle crashed
						levelLoseReason = "YOU WRECKED YOUR VEHICLE!";
					} else {
						// time failed
						levelLoseReason = "YOU RAN OUT OF TIME!";
					}
					levelFailedReasonText.text = levelLoseReason;
					// The failure screen opens a second later; the flag set above keeps this
					// branch from running again in the meantime.
					Invoke("LevelFailed",1);
					PlayerPrefs.DeleteKey("loadingScreenLoadLevel");
					PlayerPrefs.Save();
					NGUITools.SetActive(pauseButton, false);
					playerVehicle.GetComponent<PlayerVehicle>().ToggleVehicleMovementOnState(false);
				} else {
					playTime += Time.deltaTime;
					// Counts down from the remaining whole seconds. For example, 90 allowed and
					// 15.4 played rounds 74.6 to 75, giving 1 minute and 15 seconds. Clamping at
					// zero holds the display at 0:00 after time runs out.
					minutes = Mathf.RoundToInt(timeToCompleteLevel - playTime)/60;
					seconds = Mathf.RoundToInt(timeToCompleteLevel - playTime) - (minutes * 60);
					
					minutes = Mathf.Clamp(minutes, 0, 1000);
					seconds = Mathf.Clamp(seconds, 0, 1000);
					// Labels are rewritten only when a value changes.
					if(previousMinutes != minutes) {
						previousMinutes = minutes;
						minutesTimer.text = minutes.ToString();
					}
					if(previousSeconds != seconds) {
						previousSeconds = seconds;
						if(seconds < 10) {
							// The "0#" format pads to two digits, so 5 shows as "05".
							secondsTimer.text = seconds.ToString("0#");
						} else {
							secondsTimer.text = seconds.ToString();
						}
					}
					// Both spots being null means the last checkpoint has finished its ending
					// animation. This frame either completes the level or sets up the next
					// checkpoint, and currentCheckPointNumber is here the new checkpoint's index.
					if(currentStartingPoint == null && currentEndingPoint == null) {
						if(currentCheckPointNumber >= numberOfCheckPointsInLevel) {
							levelComplete = true;
							Invoke("LevelComplete",1);
							print("Level Complete");
							PlayerPrefs.DeleteKey("loadingScreenLoadLevel");
							PlayerPrefs.Save();
							NGUITools.SetActive(pauseButton, false);
							playerVehicle.GetComponent<PlayerVehicle>().ToggleVehicleMovementOnState(false);
						} else {
							// Next checkpoint
							tempObject = arrowsParent.transform.Find("l"+levelNumber.ToString()+"c"+(currentCheckPointNumber + 1).ToString()).gameObject;
							if(tempObject != null) {
								ToggleObjects(tempObject, true);
								tempObject = null;
							} else {
								print("couldn't find the level arrows for level: " + levelNumber + " checkpoint: " + (currentCheckPointNumber + 1));
							}
							// Arrows for the new checkpoint were shown above, under its 1-based
							// number currentCheckPointNumber + 1. Here the finished checkpoint's
							// arrows are hidden; its 1-based number equals
							// currentCheckPointNumber.
							tempObject = arrowsParent.transform.Find("l"+levelNumber.ToString()+"c"+currentCheckPointNumber.ToString()).gameObject;
							if(tempObject != null) {
								ToggleObjects(tempObject, false);
								tempObject = null;
							} else {
								print("couldn't find the object");
							}
							// A new vehicle is spawned at the old one's position and rotation, and
							// the old one destroyed, only when this checkpoint calls for a
							// different vehicleSpriteNo.
							nextVehicleType = int.Parse(levelData.checkpoints[currentCheckPointNumber].vehicleSpriteNo);
							if(nextVehicleType != currentVehicleType) {
								tempObject = (GameObject) Instantiate(playerVehicles[int.Parse(levelData.checkpoints[currentCheckPointNumber].vehicleSpriteNo)], playerVehicle.transform.position, playerVehicle.transform.rotation);
								Destroy(playerVehicle);
								playerVehicle = tempObject;
							}
							if(playerVehicleScript == null) {
								playerVehicleScript = playerVehicle.GetComponent<PlayerVehicle>();
							}
							currentVehicleType = nextVehicleType;
							if(playerVehicle != null) {
								playerVehicle.GetComponent<PlayerVehicle>().SetCargoSprite(levelData.checkpoints[currentCheckPointNumber].cargoSprite);
							}
							currentStartingPoint = parkingSpotsParent.transform.Find(levelData.checkpoints[currentCheckPointNumber].startingPoint).gameObject;
							currentEndingPoint = parkingSpotsParent.transform.Find(levelData.checkpoints[currentCheckPointNumber].endingPoint).gameObject;
							// set vehicle positions here
							
							if(currentCheckPointNumber > 0 && levelData.checkpoints[currentCheckPointNumber - 1].endingPoint != (levelData.checkpoints[currentCheckPointNumber].startingPoint)) {
								// The vehicle is moved only when this checkpoint does not start
								// where the last one ended. Unlike Start, no vehicleStartYRotation
								// is added to the spot's yaw.
								playerVehicle.transform.position = new Vector3(currentStartingPoint.transform.position.x, playerVehicle.transform.position.y, currentStartingPoint.transform.position.z);
								playerVehicle.transform.rotation = Quaternion.Euler(new Vector3(playerVehicle.transform.rotation.eulerAngles.x, currentStartingPoint.transform.rotation.eulerAngles.y, playerVehicle.transform.rotation.eulerAngles.z));
							}
							
							// Movement was turned off when the previous checkpoint was reached; it
							// is turned back on here.
							playerVehicleScript.ToggleVehicleMovementOnState(true);
							
							numberOfPopUpsInCheckPoint = levelData.checkpoints[currentCheckPointNumber].popUps.Count;
							// Popups restart at index 0 for each checkpoint; Start instead relies
							// on the field's initial value.
							currentPopUpNumber = 0;
							if(numberOfPopUpsInCheckPoint > 0) {
								ToggleGameHUD(false);
								NGUITools.SetActive(popUp, true);
								popUpLabel.text = levelData.checkpoints[currentCheckPointNumber].popUps[currentPopUpNumber];
								currentPopUpNumber++;
								gamePaused = true;
								Time.timeScale = 0;
							}
							topPopUp.text = levelData.checkpoints[currentCheckPointNumber].topPopUp;
							currentStartingPoint.GetComponent<ParkingSpot>().ToggleParkingSpot(false);
							currentEndingPoint.GetComponent<ParkingSpot>().ToggleParkingSpot(true);
							
							// As in Start, the counter moves one past the active checkpoint.
							currentCheckPointNumber++;
						}
					} else {
						// The checkpoint is reached once the ending spot reports parked. On the
						// first such frame the spot and vehicle movement are switched off and any
						// "endinganim" animations spawn; later frames only wait.
						if(currentEndingPoint.GetComponent<ParkingSpot>().parked) { // check point has been reached
							if(!waitForAnimationToComplete) {
								print("checkPoint complete");
								currentEndingPoint.GetComponent<ParkingSpot>().ToggleParkingSpot(false);
								playerVehicleScript.ToggleVehicleMovementOnState(false);
								waitForAnimationToComplete = false;
								// Uses currentCheckPointNumber - 1 because the counter is one past
								// the active checkpoint. waitForAnimationToComplete ends up true
								// only if at least one ending animation spawned.
								foreach(Anim anim in levelData.checkpoints[currentCheckPointNumber - 1].anims) {
									if(anim.type.Equals("endinganim")) {
										waitForAnimationToComplete = true;
										tempObject = (GameObject) Instantiate(chapterAnimations[int.Parse(anim.animNo)], Vector3.zero, Quaternion.identity);
										if(anim.target.Equals("tovehicle")) {
											tempObject.GetComponentInChildren<AnimationManager>().StartSpawn(currentEndingPoint.GetComponentInChildren<Target>().gameObject.transform.position, playerVehicle.transform.position, true);
										} else {
											tempObject.GetComponentInChildren<AnimationManager>().StartSpawn(playerVehicle.transform.position, currentEndingPoint.GetComponentInChildren<Target>().gameObject.transform.position, false);
										}
									}
								}
								// With no ending animation, tempObject is null here, so the check
								// below passes in this same frame.
								playerVehicleScript.animationObject = tempObject;
								tempObject = null;
							}
							// The checkpoint closes when the vehicle's animationObject is null.
							// Clearing both spots hands control to the next-checkpoint branch on
							// the following frame.
							if(playerVehicleScript.animationObject == null) {
								currentStartingPoint = null;
								currentEndingPoint = null;
								waitForAnimationToComplete = false;
								
								playerVehicleScript.PlayCheckPointReachedSound();
								
								// After the last checkpoint the level completes here directly, so
								// the next-checkpoint branch is never reached.
								if(currentCheckPointNumber >= numberOfCheckPointsInLevel) {  // last check point of the level
									levelComplete = true;
									Invoke("LevelComplete",1);
									print("Level Complete");
									PlayerPrefs.DeleteKey("loadingScreenLoadLevel");
									PlayerPrefs.Save();
									NGUITools.SetActive(pauseButton, false);
									playerVehicle.GetComponent<PlayerVehicle>().ToggleVehicleMovementOnState(false);
								}
							}
						}
					}
				}
			}
			
			// Escape, which is also the Android back key in Unity, opens the quit dialog. It stops
			// time unless time was already stopped.
			if(Input.GetKeyUp(KeyCode.Escape)) { // esscape key is clicked, show confirmation screen
				NGUITools.SetActive(quitConfirmationScreen, true);
				if(Time.timeScale > 0.5f) { // it was not paused already
					smartPause = true;
					Time.timeScale = 0;
				}
				ToggleBannerAd(false);
			}
		}
	}
	
	/// <summary>
	/// When the app goes to the background mid-play, this opens the pause menu. It silences audio
	/// only if sound is enabled, and restores full volume on return in the same case.
	/// </summary>
	void OnApplicationPause(bool pauseStatus) {
		if(pauseStatus) {
			
			if(isGamesScene && !gamePaused && !levelComplete && !levelFailed) {
				PauseButtonClicked();
			}
			
			if(PlayerPrefs.GetInt("SoundEnabled") == 1) {
				AudioListener.volume = 0;
			}
		} else {
			if(PlayerPrefs.GetInt("SoundEnabled") == 1) {
				AudioListener.volume = 1;
			}
		}
	}
	
	/// <summary>
	/// Mirrors the HUD by the "ControlMode" preference. "RightHanded" puts the gas slider left, the
	/// wheel right and the meter bottom-left; "LeftHanded" mirrors every x. Any other value uses
	/// the right-handed layout with the steering wheel hidden. Each branch also picks which damage
	/// meter sprite Update draws on.
	/// </summary>
	void UpdateControlsHUD() {
		if(PlayerPrefs.GetString("ControlMode").Equals("RightHanded")) {
			sliderHUDAnchor.side = UIAnchor.Side.Left;
			sliderBar.transform.parent.transform.localPosition = new Vector3(154.1509f, -42.32f,0f);
			
			steeringHUDAnchor.side = UIAnchor.Side.Right;
			steeringWheel.transform.parent.transform.localPosition = new Vector3(-352.4358f, -300.3f, 0f);
			
			damageMeterHUDAnchor.side = UIAnchor.Side.BottomLeft;
			damageMeter.transform.localPosition = new Vector3(300, 66 ,0);
			damageMeterRightSprite.gameObject.renderer.enabled = true;
			damageMeterLeftSprite.gameObject.renderer.enabled = false;
			damageMeterSprite = damageMeterRightSprite;
			damageMeterSprite.SetSprite(Mathf.RoundToInt(11-(2*health)).ToString());
			steeringWheel.SetActive(true);
		} else if(PlayerPrefs.GetString("ControlMode").Equals("LeftHanded")) {
			sliderHUDAnchor.side = UIAnchor.Side.Right;
			sliderBar.transform.parent.transform.localPosition = new Vector3(-154.1509f, -42.32f,0f);
			
			steeringHUDAnchor.side = UIAnchor.Side.Left;
			steeringWheel.transform.parent.transform.localPosition = new Vector3(352.4358f, -300.3f, 0f);
			
			damageMeterHUDAnchor.side = UIAnchor.Side.BottomRight;
			damageMeter.transform.localPosition = new Vector3(-300, 66 ,0);
			damageMeterRightSprite.gameObject.renderer.enabled = false;
			damageMeterLeftSprite.gameObject.renderer.enabled = true;
			damageMeterSprite = damageMeterLeftSprite;
			damageMeterSprite.SetSprite(Mathf.RoundToInt(11-(2*health)).ToString());
			steeringWheel.SetActive(true);
		} else {
			sliderHUDAnchor.side = UIAnchor.Side.Left;
			sliderBar.transform.parent.transform.localPosition = new Vector3(154.1509f, -42.32f,0f);
			
			steeringHUDAnchor.side = UIAnchor.Side.Right;
			steeringWheel.transform.parent.transform.localPosition = new Vector3(-352.4358f, -300.3f, 0f);
			
			damageMeterHUDAnchor.side = UIAnchor.Side.BottomLeft;
			damageMeter.transform.localPosition = new Vector3(300, 66 ,0);
			damageMeterRightSprite.gameObject.renderer.enabled = true;
			damageMeterLeftSprite.gameObject.renderer.enabled = false;
			damageMeterSprite = damageMeterRightSprite;
			damageMeterSprite.SetSprite(Mathf.RoundToInt(11-(2*health)).ToString());
			steeringWheel.SetActive(false);
		}	
	}
	
	/// <summary>
	/// Loads the trophy atlas from Resources. LevelComplete calls this before
	/// ShowChapterCompleteTrophy, which assigns the atlas to its sprites.
	/// </summary>
	void LoadTrophyAtlas() {
		atlasObject = Resources.Load("Trophies/TrophyAtlas");
		trophyAtlas = (atlasObject as GameObject).GetComponent<UIAtlas>();
		print(trophyAtlas.name);
	}
	
	/// <summary>
	/// Runs a second after Update sets levelFailed. It logs the loss, opens the level-over menu
	/// with the success group destroyed, and stops this object's camera movement.
	/// </summary>
	void LevelFailed() {
		StartWinLoseFlurryLogging("Lose");
		playerVehicleScript.LevelFailedSounds();
		NGUITools.SetActive(levelOverMenu, true);
		Destroy(levelCompleteGroup);
		UpdateSoundButtonDisplay(levelOverScreensoundButton);
		// Compares the saved progress as a number, not as a bit test. The Next button stays only
		// if the value exceeds this level's bit: for level 3 (bit value 4), progress 3 removes it
		// and progress 7 keeps it. When it is removed, the remaining buttons shift to x 150.
		if(PlayerPrefs.GetInt("Ch"+chapterNumber+"Progress") <= (1 << (levelNumber-1))) {
			Destroy(nextLevelButton);
			levelOverButtonGroup.transform.localPosition = new Vector3(150, 0, 0);
		}
		currentLevelOverScreen = LevelOverScreen.onHome;
		LevelOverScreenUpdate();
		UpdateTopRightDisplay("home");
		
		ShowInterstitialAd();
		ToggleBannerAd(true);
		
		// Stops camera movement and moves this object out to x 100, z 100, keeping its height.
		gameObject.GetComponent<CameraMovement>().Disable();
		gameObject.transform.position = new Vector3(100, gameObject.transform.position.y, 100);
		// A null button only refreshes the auto repair controls, without toggling the setting.
		AutoRepairOnOffButtonClicked(null);
		
		int totalStarCount = PlayerPrefs.GetInt("TotalStarCount");
		starCount.transform.FindChild("Label").gameObject.GetComponent<UILabel>().text = totalStarCount.ToString() + "/300"; 
	}
	
	/// <summary>
	/// Runs a second after Update sets levelComplete, and the order of its steps matters. Score and
	/// stars come first, then pack unlocks from the new star total, then the progress bit. The
	/// progress bit decides between the chapter-complete trophy and the home screen.
	/// </summary>
	void LevelComplete() {
		print("Level Complete");
		
		// The reference high score depends on whether the vehicle uses tilt or touch control.
		levelHighScore = float.Parse(playerVehicleScript.TiltControl ? levelData.highScoreTilt : levelData.highScoreTouch);
		// Remaining seconds earn 10 points each and health earns 25 per unit. For example, 120
		// allowed, 80 played and health 1 give 400 + 25 = 425. Against a high score of 500 that is
		// 85%, clamped to 0 to 100.
		playerScore = ((timeToCompleteLevel - playTime) * 10 ) + (health *25);
		playerScore = Mathf.Max(0, playerScore);
        string computedScoreString;
		float computedScore = playerScore / levelHighScore * 100;
		computedScore = Mathf.Clamp(computedScore, 0, 100);
		computedScoreString = string.Format("{0:F2}", computedScore);
		
		scoreLabel.text = "SCORE: " + computedScoreString + "%";
		levelCompleteStars[0].spriteName = "LOCKED-STAR";
		levelCompleteStars[1].spriteName = "LOCKED-STAR";
		levelCompleteStars[2].spriteName = "LOCKED-STAR";
		levelWinStars = 0;
        // Under 70% gives one star, under 90% two, otherwise three, so even a 0% finish earns one
        // star.
        if (computedScore < 70f) {
			levelWinStars = 1;
			levelCompleteStars[0].spriteName = "UNLOCKED-STAR";
        } else if (computedScore < 90f) {
			levelWinStars = 2;
			levelCompleteStars[0].spriteName = "UNLOCKED-STAR";
			levelCompleteStars[1].spriteName = "UNLOCKED-STAR";
		} else {
			levelWinStars = 3;
			levelCompleteStars[0].spriteName = "UNLOCKED-STAR";
			levelCompleteStars[1].spriteName = "UNLOCKED-STAR";
			levelCompleteStars[2].spriteName = "UNLOCKED-STAR";
		}
        
		string chapterLevelStarCountString = string.Format("Ch{0}Lv{1}StarCount",chapterNumber,levelNumber);
		int totalStarCount = PlayerPrefs.GetInt("TotalStarCount", 0);
		int currentLevelStarCount = PlayerPrefs.GetInt(chapterLevelStarCountString);
		// Only an improvement is saved, and the total grows by the difference; a level held at 1
		// star and now won with 3 adds 2.
		if(levelWinStars > currentLevelStarCount) {
			PlayerPrefs.SetInt(chapterLevelStarCountString,levelWinStars);
			totalStarCount += (levelWinStars - currentLevelStarCount);
			PlayerPrefs.SetInt("TotalStarCount",totalStarCount);
			PlayerPrefs.Save();
		}
		starCount.transform.FindChild("Label").gameObject.GetComponent<UILabel>().text = totalStarCount.ToString() + "/300";
		print("stars updated to " + PlayerPrefs.GetInt(chapterLevelStarCountString));
		print("LevelComplete-ChNo: " + chapterNumber + " totalStarCount: " + totalStarCount);
		print(" Ch4U: " + PlayerPrefs.GetInt("Ch4Unlocked") + " Ch3U: " + PlayerPrefs.GetInt("Ch3Unlocked"));
		print(" Ch2U: " + PlayerPrefs.GetInt("Ch2Unlocked") + " Ch1U: " + PlayerPrefs.GetInt("Ch1Unlocked"));	
		
		bool showUnlockPopup = false;
		string packUnlocked = string.Empty;
		// Thresholds are checked from the highest pack down, and the chain stops at the first pack
		// whose stars are reached but which is still locked. So at most one pack unlocks per
		// completion. "Ch{n}Unlocked" for n from 1 to 4 are the AMATEUR, PRO, EXPERT and VETERAN
		// packs.
		if(totalStarCount >= ChapterMenuControl.kStarsRequiredToUnlockChapters[4]
			 && PlayerPrefs.GetInt("Ch4Unlocked") <= 0) {
			showUnlockPopup = true; 
			packUnlocked = "VETERAN";
			PlayerPrefs.SetInt("Ch4Unlocked",1);
			PlayerPrefs.Save();
		} else if(totalStarCount >= ChapterMenuControl.kStarsRequiredToUnlockChapters[3]
				 && PlayerPrefs.GetInt("Ch3Unlocked") <= 0) {
			showUnlockPopup = true;
			packUnlocked = "EXPERT";
			PlayerPrefs.SetInt("Ch3Unlocked",1);
			PlayerPrefs.Save();
		} else if(totalStarCount >= ChapterMenuControl.kStarsRequiredToUnlockChapters[2]
				 && PlayerPrefs.GetInt("Ch2Unlocked") <= 0) {
			showUnlockPopup = true;
			packUnlocked = "PRO";
			PlayerPrefs.SetInt("Ch2Unlocked",1);
			PlayerPrefs.Save();
		} else if(totalStarCount >= ChapterMenuControl.kStarsRequiredToUnlockChapters[1]
				 && PlayerPrefs.GetInt("Ch1Unlocked") <= 0) {
			showUnlockPopup = true;
			packUnlocked = "AMATEUR";
			PlayerPrefs.SetInt("Ch1Unlocked",1);
			PlayerPrefs.Save();
		}
		// The label is filled even when nothing unlocks; only showUnlockPopup decides whether the
		// popup appears. The score label is hidden while the popup covers it.
		levelCompleteUnlockPopupLabel.text = string.Format("You have unlocked the {0} pack!",packUnlocked);
		NGUITools.SetActive(levelCompleteUnlockPopup, showUnlockPopup);
		scoreLabel.enabled = !showUnlockPopup;
		
		
		StartWinLoseFlurryLogging("Win");
		playerVehicleScript.LevelCompleteSounds();
		NGUITools.SetActive(levelOverMenu, true);
		Destroy(levelFailedGroup);
		UpdateSoundButtonDisplay(levelOverScreensoundButton);
		// Bit levelNumber - 1 marks this level done; level 3 uses 4.
		int levelCompletionMask = 1 << (levelNumber-1);
		int currentChapterProgress = PlayerPrefs.GetInt("Ch"+chapterNumber+"Progress");
		print("LevelComplete - chapterProgress: " + currentChapterProgress + "  chapterNumber: " + chapterNumber + "  levelNumber: " + levelNumber + "  levelCompletionMask: " + levelCompletionMask + "\n");
		// A first win sets and saves the bit. On a repeat win the bit is cleared in the local copy
		// only, so the all-levels test below fails. The chapter-complete screen therefore appears
		// only on the win that first fills all 25 bits.
		if((currentChapterProgress & levelCompletionMask) == 0) {
			currentChapterProgress = currentChapterProgress | levelCompletionMask;
			PlayerPrefs.SetInt("Ch"+chapterNumber+"Progress",currentChapterProgress);
			PlayerPrefs.Save();
		} else {
			currentChapterProgress &= ~(levelCompletionMask);
		}

		// The chapter-complete path loads the trophy and skips the interstitial and banner that
		// the home path shows.
		if(currentChapterProgress == kProgressAfterFinishingAllLevels) { // if it's the last level of chapter then show chapter complete screen
			LoadTrophyAtlas();
			currentLevelOverScreen = LevelOverScreen.onChapterComplete;
			ShowChapterCompleteTrophy(chapterNumber);
			UpdateTopRightDisplay("chapterComplete");
		} else {
			currentLevelOverScreen = LevelOverScreen.onHome;
			UpdateTopRightDisplay("home");
			ShowInterstitialAd();
			ToggleBannerAd(true);
		}
		
		// Applies whichever level-over screen was chosen above.
		LevelOverScreenUpdate();
		
		gameObject.GetComponent<CameraMovement>().Disable();
		gameObject.transform.position = new Vector3(100, gameObject.transform.position.y, 100);
		
		if(AdAndIAPManager.manager) {
			AdAndIAPManager.manager.CheckForRateUsPopUp();
		}
	}

	/// <summary>
	/// Closes the pack-unlock popup and brings back the score label it was covering.
	/// </summary>
	void DismissUnlockPopup() {
		NGUITools.SetActive(levelCompleteUnlockPopup, false);
		scoreLabel.enabled = true;
	}

	/// <summary>
	/// Hides or shows a whole subtree by toggling every child renderer and collider, while the
	/// objects themselves stay active.
	/// </summary>
	void ToggleObjects(GameObject obj, bool state) {
		renderers = obj.GetComponentsInChildren<Renderer>();
		foreach(Renderer r in renderers){ 
			r.enabled = state;
		}
		colliders = obj.GetComponentsInChildren<Collider>();
		foreach(Collider c in colliders){ 
			c.enabled = state;
		}
	}
	
	/// <summary>
	/// Fills the chapter-complete panel with sprites from trophyAtlas, which LoadTrophyAtlas must
	/// have loaded already. The depths put the background at 0, the light at 1 and the trophy on
	/// top at 2.
	/// </summary>
	void ShowChapterCompleteTrophy(int chapterNo) {
		NGUITools.SetActive(topLeftBackButton, true);
		chapterCompleteSprite.atlas = trophyAtlas;
		chapterCompleteLightBG.atlas = trophyAtlas;
		chapterCompleteBG.atlas = trophyAtlas;
		chapterCompleteLightBG.spriteName = "TROPHY_LIGHT";
		chapterCompleteBG.spriteName = "TROPHY-BG";
		switch(chapterNo) {
			case 1:
				chapterCompleteSprite.spriteName = "SBD-n";
				chapterCompleteLabel.text = "SCHOOL BUS DRIVER";
				break;
			case 2:
				chapterCompleteSprite.spriteName = "NYCD-N";
				chapterCompleteLabel.text = "NEW YORK CAB";
				break;
			case 3:
				chapterCompleteSprite.spriteName = "911-N";
				chapterCompleteLabel.text = "911 RESCUE TEAM";
				break;
			case 4:
				chapterCompleteSprite.spriteName = "LAX-N";
				chapterCompleteLabel.text = "LAX AIRPORT DRIVER";
				break;
			default:
				print("something wrong with the chapter number");
				break;
		}
		chapterCompleteBG.depth = 0;
		chapterCompleteLightBG.depth = 1;
		chapterCompleteSprite.depth = 2;
	}
	
	/// <summary>
	/// Builds an event name from state, pack name and level number within the pack, such as "Win
	/// Pro 7". A win adds a Stars parameter and a loss a Reason parameter. A pack outside 0 to 4
	/// leaves the pack name out.
	/// </summary>
	void StartWinLoseFlurryLogging(string state) {
		string log = state + " ";
		switch(PlayerPrefs.GetInt("LoadedPack")) {
			case 0:
				log += "Beginner ";
				break;
			case 1:
				log += "Amateur ";
				break;
			case 2:
				log += "Pro ";
				break;
			case 3:
				log += "Expert ";
				break;
			case 4:
				log += "Veteran ";
				break;
		}
		Dictionary<string, string> logParameters = new Dictionary<string, string>();
		switch(state) {
		case "Start": {
			AddFlurryLog(log + GetLevelNumberWithinCurrentPack().ToString());
			break;
		}
		case "Win": {
			log += GetLevelNumberWithinCurrentPack().ToString();
			logParameters.Add("Stars", levelWinStars.ToString());
			AddFlurryLog(log, logParameters);
			break;
		}
		case "Lose": {
			log += GetLevelNumberWithinCurrentPack().ToString();
			logParameters.Add("Reason", levelLoseReason);
			AddFlurryLog(log, logParameters);
			break;
		}
		}
	}
	
	/// <summary>
	/// While popups remain, shows the active checkpoint's next one from index
	/// currentCheckPointNumber - 1. After the last it resumes time, restores the HUD and forces a
	/// damage meter redraw.
	/// </summary>
	void PopUpOkButtonClicked() {
		if(currentPopUpNumber < numberOfPopUpsInCheckPoint) {
			NGUITools.SetActive(popUp, true);
			popUpLabel.text = levelData.checkpoints[currentCheckPointNumber-1].popUps[currentPopUpNumber];
			currentPopUpNumber++;
			gamePaused = true;
			Time.timeScale = 0;
		} else {
			gamePaused = false;
			Time.timeScale = 1;
			NGUITools.SetActive(popUp, false);
			lastHealth = -10;
			ToggleGameHUD(true);
		}
	}
	
	/// <summary>
	/// Stops time and opens the pause menu; OnApplicationPause also calls this.
	/// </summary>
	void PauseButtonClicked() {
		gamePaused = true;
		Time.timeScale = 0;
		NGUITools.SetActive(pauseMenu, true);
		UpdateSoundButtonDisplay(pauseScreenSoundButton);
	}
	
	/// <summary>
	/// pauseSettingsGroup is shared with the level-over settings screen, so its back button is
	/// rewired here to return to the pause menu. LevelOverScreenUpdate rewires it to
	/// BackButtonClicked.
	/// </summary>
	void PauseMenuSettingsButtonClicked() {
		NGUITools.SetActive(pauseSettingsGroup, true);
		NGUITools.SetActive(pauseMenu,false);
		if(gameObject.GetComponent<UIPanel>() != null) {
			gameObject.GetComponent<UIPanel>().Refresh();
		}
		pauseSettingsBackButton.GetComponentInChildren<UIButtonMessage>().functionName = "PauseMenuSettingsCloseButton";
	}
	
	void PauseMenuSettingsCloseButton() {
		NGUITools.SetActive(pauseMenu, true);
		NGUITools.SetActive(pauseSettingsGroup,false);
		// Reapplies the HUD layout for any changed control mode. The input backgrounds are
		// realigned 0.01 seconds later through Invoke, after the layout change.
		UpdateControlsHUD();
		Invoke("UpdateInputs",0.01f);
		if(gameObject.GetComponent<UIPanel>() != null) {
			gameObject.GetComponent<UIPanel>().Refresh();
		}
	}

	/// <summary>
	/// Realigns the wheel and slider backgrounds after the HUD has moved.
	/// </summary>
	void UpdateInputs() {
		drivingWheelControl.UpdateBGPosition();
		gasSliderControl.UpdateBGPosition();
	}
	
	/// <summary>
	/// Resumes time, forces a damage meter redraw and asks the vehicle to refresh its health.
	/// </summary>
	void PauseMenuResumeButtonClicked() {
		gamePaused = false;
		Time.timeScale = 1;
		NGUITools.SetActive(pauseMenu,false);
		lastHealth = -10;
		if(playerVehicleScript) {
			playerVehicleScript.SetHealth();
		}
		if(gameObject.GetComponent<UIPanel>() != null) {
			gameObject.GetComponent<UIPanel>().Refresh();
		}
	}
	
	/// <summary>
	/// Shows or hides the driving HUD. The steering wheel changes only once playerVehicleScript is
	/// cached and the vehicle is not on tilt control, so before the first Update the wheel keeps
	/// its state.
	/// </summary>
	void ToggleGameHUD(bool state) {
		if(playerVehicleScript && !playerVehicleScript.TiltControl) {
			NGUITools.SetActive(steeringWheel, state);
		}
		NGUITools.SetActive(sliderBar, state);
		NGUITools.SetActive(timerHolder, state);
		NGUITools.SetActive(pauseButton, state);
		NGUITools.SetActive(topPopUpHolder, state);
		NGUITools.SetActive(damageMeter, state);
	}
	
	/// <summary>
	/// Flips "SoundEnabled" between 1 and 0, treating any value other than 1 as off. It then
	/// redraws the button and applies the volume.
	/// </summary>
	void SoundOnOffButtonClicked(GameObject button) {
		if(PlayerPrefs.GetInt("SoundEnabled") == 1) {
			PlayerPrefs.SetInt("SoundEnabled",0);
			PlayerPrefs.Save();
		} else {
			PlayerPrefs.SetInt("SoundEnabled",1);
			PlayerPrefs.Save();
		}
		UpdateSoundButtonDisplay(button);
	}
	
	/// <summary>
	/// Sets the button sprite and AudioListener volume from "SoundEnabled". Level-over buttons use
	/// the -N sprite named after the current setting. In-play buttons use the -P sprite with the
	/// opposite name, SOUND-OFF-P when sound is on.
	/// </summary>
	void UpdateSoundButtonDisplay(GameObject button) {
		if(levelComplete || levelFailed) {
			if(PlayerPrefs.GetInt("SoundEnabled") == 1) {
				button.GetComponentInChildren<UISprite>().spriteName = "SOUND-ON-N";
				AudioListener.volume = 1;
			} else {
				button.GetComponentInChildren<UISprite>().spriteName = "SOUND-OFF-N";
				AudioListener.volume = 0;
			}
		} else {
			if(PlayerPrefs.GetInt("SoundEnabled") == 1) {
				button.GetComponentInChildren<UISprite>().spriteName = "SOUND-OFF-P";
				AudioListener.volume = 1;
			} else {
				button.GetComponentInChildren<UISprite>().spriteName = "SOUND-ON-P";
				AudioListener.volume = 0;
			}
		}
	}
	
	void QuitConfirmationYes() {
		if(AdAndIAPManager.manager) {
			AdAndIAPManager.manager.QuitApplication();
		}
	}
	
	/// <summary>
	/// Lifts the pause only if the Escape key caused it. It also brings the banner back when on the
	/// level-over home screen.
	/// </summary>
	void QuitConfirmationNo() {
		NGUITools.SetActive(quitConfirmationScreen, false);
		gameObject.transform.root.GetComponent<UIPanel>().Refresh();
		if(smartPause) {
			smartPause = false;
			Time.timeScale = 1;
		}
		if(levelComplete || levelFailed) {
			if(currentLevelOverScreen == LevelOverScreen.onHome) {
				ToggleBannerAd(true);
			}
		}
	}
	
	/// <summary>
	/// Clears the push badge via GoogleCloudMessaging and tells the "GooglePNS" object to hide its
	/// badges before opening the link.
	/// </summary>
	void MoreGamesButtonClicked() {
		GoogleCloudMessaging.clearBadge();
		GameObject.Find("GooglePNS").SendMessage("HideBadges", SendMessageOptions.DontRequireReceiver);
		if(AdAndIAPManager.manager) {
			AdAndIAPManager.manager.OpenMoreGamesLink();
		}
	}
	
	void FacebookButtonClicked() {
		if(AdAndIAPManager.manager) {
			AdAndIAPManager.manager.OpenFaceBookLink();
		}
	}
	
	void TwitterButtonClicked() {
		if(AdAndIAPManager.manager) {
			AdAndIAPManager.manager.OpenTwitterLink();
		}
	}
	
	void MailButtonClicked() {
		if(AdAndIAPManager.manager) {
			AdAndIAPManager.manager.OpenMailButtonClicked();
		}
	}
	
	void RateUsButtonClicked() {
		if(AdAndIAPManager.manager) {
			AdAndIAPManager.manager.OpenRateUsLink();
		}
	}
	
	/// <summary>
	/// Same toggle as SoundOnOffButtonClicked, but it also logs the mute or unmute.
	/// </summary>
	void SoundButtonClicked(GameObject button) {
		if(PlayerPrefs.GetInt("SoundEnabled") == 1) {
			PlayerPrefs.SetInt("SoundEnabled",0);
			PlayerPrefs.Save();
			AddFlurryLog("Mute Sound");
		} else {
			PlayerPrefs.SetInt("SoundEnabled",1);
			PlayerPrefs.Save();
			AddFlurryLog("Unmute Sound");
		}
		UpdateSoundButtonDisplay(button);
	}

	/// <summary>
	/// Parameterless entry that refreshes the auto repair controls without toggling the setting.
	/// </summary>
	void AutoRepairSettingDelegate() {
		AutoRepairOnOffButtonClicked(null);
	}
	
	/// <summary>
	/// A real button flips "AutoRepairOn", only from exactly 1 or 0, and logs it; a null button
	/// only refreshes. The refresh finds the settings controls by name with GameObject.Find, which
	/// returns active objects only, so nothing changes while they are hidden.
	/// </summary>
	void AutoRepairOnOffButtonClicked(GameObject button) {
		if(button) {
			print("auto repair toggle button clicked");
			if(PlayerPrefs.GetInt("AutoRepairOn") == 1) {
				Dictionary<string,string> dict = new Dictionary<string, string>();
				dict.Add("Level", GetChapterName());
				AddFlurryLog("Auto Repair OFF", dict);
				PlayerPrefs.SetInt("AutoRepairOn",0);
				PlayerPrefs.Save();
			} else if(PlayerPrefs.GetInt("AutoRepairOn") == 0) {
				Dictionary<string,string> dict = new Dictionary<string, string>();
				dict.Add("Level", GetChapterName());
				AddFlurryLog("Auto Repair ON", dict);
				PlayerPrefs.SetInt("AutoRepairOn",1);
				PlayerPrefs.Save();
			}
		}
		button = GameObject.Find("AutoRepairButtonLabel");
		print("AutoRepairOnOffButtonClicked-> " + button);
		if(button) {
			// Switch mode applies when repairs are unlimited, any are left, or the game is paused.
			// Otherwise the control becomes a wider buy button routed to
			// BuyAutoRepairButtonClicked, with the switch and count background hidden.
			if(PlayerPrefs.GetInt("UnlimitedAutoRepair") == 1 // if unlimited auto repair is ON
				|| PlayerPrefs.GetInt("AvailableAutoRepairs") > 0 // or if auto repairs are available
				|| gamePaused) { // if game is paused
				button.GetComponent<UILabel>().text = "AUTO REPAIR";
				button.transform.localPosition = new Vector3(55, 0, 0);
				button = GameObject.Find("AutoRepairOnOffButton");
				button.GetComponent<UIButtonMessage>().functionName = "AutoRepairOnOffButtonClicked";
				button.GetComponent<BoxCollider>().center = new Vector3(-100, 0, -0.75f);
				button.GetComponent<BoxCollider>().size = new Vector3(100, 50, 1);
				button = GameObject.Find("GreenOnOff");
				UISprite autoRepairSwitchSprite = button.GetComponent<UISprite>();
				autoRepairSwitchSprite.enabled = true;
				autoRepairSwitchSprite.spriteName = PlayerPrefs.GetInt("AutoRepairOn") == 1 ? "AUTO-REPAIR-ON" : "AUTO-REPAIR-OFF";
				button = GameObject.Find("CountBG");
				button.GetComponent<UISprite>().enabled = true;
			} else {
				button.GetComponent<UILabel>().text = "BUY AUTO REPAIR";
				button.transform.localPosition = new Vector3(10, 0, -5);
				button = GameObject.Find("AutoRepairOnOffButton");
				button.GetComponent<UIButtonMessage>().functionName = "BuyAutoRepairButtonClicked";
				button.GetComponent<BoxCollider>().center = new Vector3(0, 0, -0.75f);
				button.GetComponent<BoxCollider>().size = new Vector3(350, 75, 1);
				button = GameObject.Find("GreenOnOff");
				UISprite autoRepairSwitchSprite = button.GetComponent<UISprite>();
				autoRepairSwitchSprite.enabled = false;
				button = GameObject.Find("CountBG");
				button.GetComponent<UISprite>().enabled = false;
			}
		}
		button = GameObject.Find("AutoRepairCount");
		if(button) {
			UpdateAutoRepairCount(button.GetComponent<UILabel>());
		}
	}
	
	/// <summary>
	/// Opens the store, which already selects the auto repair tab; the second call repeats that
	/// selection and adds its log entry.
	/// </summary>
	void BuyAutoRepairButtonClicked() {
		StoreButtonClicked(null);
		OnStoreAutoRepairButtonClicked();
	}
	
	/// <summary>
	/// Unlimited repairs show ∞ at scale 55. Otherwise the count shows at scale 35, left blank when
	/// none remain unless the game is paused.
	/// </summary>
	void UpdateAutoRepairCount(UILabel label) {
		if(PlayerPrefs.GetInt("UnlimitedAutoRepair") == 1){
			label.gameObject.transform.localScale = Vector3.one * 55;
			label.text = "∞";
		} else {
			label.gameObject.transform.localScale = Vector3.one * 35;
			if(PlayerPrefs.GetInt("AvailableAutoRepairs") > 0 || gamePaused) { 
				label.text = PlayerPrefs.GetInt("AvailableAutoRepairs").ToString();
			} else {
				label.text = string.Empty;
			}
		}
	}
	
	/// <summary>
	/// Restores time in case this runs from a paused state, and asks the chapter menu to open on
	/// this chapter's level list.
	/// </summary>
	void LevelsButtonClicked() {
		ToggleBannerAd(false);
		Time.timeScale = 1;
		PlayerPrefs.SetInt("ShowLevelsOnChapterMenuScene", 1);
		PlayerPrefs.SetInt("LoadingChapter", chapterNumber);
		PlayerPrefs.Save();
		ToggleLoadingScreen(loadingScreen, true);
		Application.LoadLevelAsync("ChapterMenu");
	}
	
	void ToggleLoadingScreen(GameObject screen, bool state) {
		NGUITools.SetActive(screen, state);
		if(state) {
			loadingScreenPanel.Refresh();
		}
	}
	
	/// <summary>
	/// Chooses the next scene. Chapters 0 to 3 move to the next chapter's scene at the same
	/// "LoadingLevel"; chapter 2 level 7 goes to chapter 3 level 7. Chapter 4 wraps to chapter 1 at
	/// level + 1 while the level is inside its pack. At a pack's last level it goes to the chapter
	/// menu, or to the store's chapters tab when the next pack is locked.
	/// </summary>
	void NextButtonClicked() {
		int[] chapterLastLevelNos = new int[5] { 5, 10, 15, 20, 25};
		int currentLevel = PlayerPrefs.GetInt("LoadingLevel");
		string sceneName = string.Empty;
		ToggleBannerAd(false);
		
		print("NextButtonClicked-Start: chapterNumber-" + chapterNumber + " LevelNo-" + currentLevel + "\n");
		
		switch(chapterNumber) {
			case 4:
				int packNo = 0;
				if(PlayerPrefs.GetInt("FromStarterSection") == 1) {
					packNo = 0;
				} else {
					// Pack j holds the levels up to chapterLastLevelNos[j]; level 7 is in pack 1,
					// which covers levels 6 to 10. A run from the starter section is treated as
					// pack 0.
					for(int j = 0; j < 5;j++) {
						if(currentLevel <= chapterLastLevelNos[j]) {
							packNo = j;
							break;
						}
					}
				}
				
				print("packNo: " + packNo + "\n");
				bool nextLevelFound = false;
				if(currentLevel < chapterLastLevelNos[packNo]) {
					nextLevelFound = true;
				} else {
					// From pack 4 the chapter menu is loaded. Otherwise the next pack's
					// "Ch{packNo+1}Unlocked" flag decides between the store and the menu.
					if(packNo == 4) { // Chapter menu Screen
						ToggleLoadingScreen(loadingScreen, true);
						Application.LoadLevelAsync("ChapterMenu");
					} else { // normal
						if(PlayerPrefs.GetInt("Ch" + (packNo+1) + "Unlocked") == 0) {
							StoreButtonClicked(null);
							currentStoreScreen = StoreScreen.onChapters;
							StoreScreenUpdate();
						} else {
							ToggleLoadingScreen(loadingScreen, true);
							Application.LoadLevelAsync("ChapterMenu");
						}
					}
				}
				
				if(nextLevelFound) {
					// (4 + 1) % 4 is 1, so the next level always opens chapter 1's scene.
					packNo = (chapterNumber+1)%4;
					
					switch(packNo) {
						case 1: 
							sceneName = "Chapter_01_SBD"; break;
						case 2: 
							sceneName = "Chapter_02_NYCD"; break;
						case 3: 
							sceneName = "Chapter_03_911"; break;
						case 4: 
							sceneName = "Chapter_04_LAX"; break;
					}
					PlayerPrefs.SetInt("LoadingChapter",packNo);
					PlayerPrefs.SetInt("LoadingLevel",(currentLevel+1));
					PlayerPrefs.Save();
					ToggleLoadingScreen(loadingScreen, true);
					Application.LoadLevelAsync(sceneName);
				}
				break;
			case 0:
			case 1:
			case 2:
			case 3:
				PlayerPrefs.SetInt("LoadingChapter",chapterNumber + 1);
				PlayerPrefs.Save();
				
				switch(chapterNumber+1) {
					case 1: 
						sceneName = "Chapter_01_SBD"; break;
					case 2: 
						sceneName = "Chapter_02_NYCD"; break;
					case 3: 
						sceneName = "Chapter_03_911"; break;
					case 4: 
						sceneName = "Chapter_04_LAX"; break;
				}
				ToggleLoadingScreen(loadingScreen, true);
				Application.LoadLevelAsync(sceneName);
				break;
		}
	}
	
	/// <summary>
	/// Reloads the current scene, which resets all of this component's state.
	/// </summary>
	void RetryButtonClicked() {
		StartWinLoseFlurryLogging("Start");
		ToggleBannerAd(false);
		ToggleLoadingScreen(loadingScreen, true);
		Application.LoadLevelAsync(Application.loadedLevelName);
	}
	
	/// <summary>
	/// Opens the store on the auto repair tab. The analytics event is logged only when an actual
	/// button is passed, not for null calls from code.
	/// </summary>
	void StoreButtonClicked(GameObject button) {
		NGUITools.SetActive(topLeftBackButton, true);
		currentLevelOverScreen = LevelOverScreen.onStore;
		LevelOverScreenUpdate();
		UpdateTopRightDisplay("store");
		UpdateStoreButtonsPositions();
		levelOverPanel.Refresh();
		currentStoreScreen = StoreScreen.onAutoRepair;
		StoreScreenUpdate();
		if(button) {
			Dictionary<string,string> dict = new Dictionary<string, string>();
			dict.Add("Level ", GetChapterName());
			AddFlurryLog("Open Store ", dict);
		}
	}
	
	/// <summary>
	/// Spreads the four tab buttons by aspect ratio around a 3:2 layout at x -640, -220, 220 and
	/// 640. At 16:9, a ratio of about 1.778, the outer buttons move about 111 units further out and
	/// the inner ones about 56.
	/// </summary>
	public void UpdateStoreButtonsPositions() {
		float ratio = (float)Screen.width / Screen.height;
		storeButtons[0].transform.localPosition = new Vector3((-640 - ((ratio-1.5f)*400)),-486,-0.2f);
		storeButtons[1].transform.localPosition = new Vector3((-220 - ((ratio-1.5f)*200)),-486,-0.2f);
		storeButtons[2].transform.localPosition = new Vector3((220 + ((ratio-1.5f)*200)),-486,-0.2f);
		storeButtons[3].transform.localPosition = new Vector3((640 + ((ratio-1.5f)*400)),-486,-0.2f);
	}
	
	void TrophyCabinetButtonClicked() {
		AddFlurryLog("Open Trophies");
		NGUITools.SetActive(topLeftBackButton, true);
		currentLevelOverScreen = LevelOverScreen.onTrophies;
		LevelOverScreenUpdate();
		// The key is spelled "trohpies" here and in UpdateTopRightDisplay's case label, and the
		// two must match.
		UpdateTopRightDisplay("trohpies");
	}
	
	void SettingsButtonClicked() {
		AddFlurryLog("Open Settings");
		NGUITools.SetActive(topLeftBackButton, true);
		currentLevelOverScreen = LevelOverScreen.onSettings;
		LevelOverScreenUpdate();
		UpdateTopRightDisplay("settings");
		AutoRepairOnOffButtonClicked(null);
	}
	
	/// <summary>
	/// Restores time and loads the chapter menu without its level list.
	/// </summary>
	void HomeButtonClicked() {
		ToggleBannerAd(false);
		Time.timeScale = 1;
		PlayerPrefs.SetInt("ShowLevelsOnChapterMenuScene", 0);
		ToggleLoadingScreen(loadingScreen, true);
		Application.LoadLevelAsync("ChapterMenu");
	}
	
	void BackButtonClicked() {
		NGUITools.SetActive(topLeftBackButton, false);
		currentLevelOverScreen = LevelOverScreen.onHome;
		LevelOverScreenUpdate();
		UpdateTopRightDisplay("home");
		AutoRepairOnOffButtonClicked(null);
	}
	
	void OptionsButtonClicked() {
		NGUITools.SetActive(topLeftBackButton, true);
		currentLevelOverScreen = LevelOverScreen.onOptions;
		LevelOverScreenUpdate();
		UpdateTopRightDisplay("options");
		AutoRepairOnOffButtonClicked(null);
		AddFlurryLog("Open Options");
		GameObject pns = GameObject.Find("GooglePNS");
		pns.SendMessage("showBadge", SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Does nothing when the screen has not changed. Otherwise it hides the previous screen's
	/// group, shows the new one and sets the banner ad, which appears only on the home screen. The
	/// none value hides and shows nothing.
	/// </summary>
	void LevelOverScreenUpdate() {
		if(currentLevelOverScreen != previousLevelOverScreen) {
			switch(previousLevelOverScreen) {
				case LevelOverScreen.onChapterComplete: NGUITools.SetActive(chapterCompleteGroup, false); break;
				case LevelOverScreen.onHome: NGUITools.SetActive(homeGroup, false); break;
				case LevelOverScreen.onOptions: NGUITools.SetActive(optionsGroup, false); break;
				case LevelOverScreen.onSettings: NGUITools.SetActive(pauseSettingsGroup, false); break;
				case LevelOverScreen.onStore: NGUITools.SetActive(storeGroup, false); break;
				case LevelOverScreen.onTrophies: NGUITools.SetActive(trophiesGroup, false); break;
			}
			
			switch(currentLevelOverScreen) {
				case LevelOverScreen.onChapterComplete: 
					NGUITools.SetActive(chapterCompleteGroup, true); 
					ToggleBannerAd(false);
					break;
				case LevelOverScreen.onHome: 
					NGUITools.SetActive(homeGroup, true); 
					ToggleBannerAd(true);
					break;
				case LevelOverScreen.onOptions: 
					NGUITools.SetActive(optionsGroup, true); 
					ToggleBannerAd(false);
					break;
				case LevelOverScreen.onSettings: 
					NGUITools.SetActive(pauseSettingsGroup, true); 
					ToggleBannerAd(false);
					pauseSettingsBackButton.GetComponent<UIButtonMessage>().functionName = "BackButtonClicked";
					break;
				case LevelOverScreen.onStore: 
					NGUITools.SetActive(storeGroup, true); 
					ToggleBannerAd(false);
					break;
				case LevelOverScreen.onTrophies: 
					NGUITools.SetActive(trophiesGroup, true); 
					ToggleBannerAd(false);
					break;
			}
			
			previousLevelOverScreen = currentLevelOverScreen;
		}
	}

	/// <summary>
	/// Resets the three corner buttons to their normal sprites, then highlights the one matching
	/// buttonName and sets the title text. Unknown names only print a message.
	/// </summary>
	void UpdateTopRightDisplay(string buttonName) {
		homeButton.spriteName = "HOME-N";
		settingsButton.spriteName = "SETTINGS-N";
		trophiesButton.spriteName = "TROPHIES-n";
		switch(buttonName) {
			case "home": 
				homeButton.spriteName = "HOME-N";
				topLeftText.text = GetChapterName();
				break;
			case "settings":
				settingsButton.spriteName = "SETTINGS-P";
				topLeftText.text = "SETTINGS";
				break;
			case "trohpies":
				trophiesButton.spriteName = "TROPHIES-P";
				topLeftText.text = "TROPHY COLLECTION";
				break;
			case "options":
				topLeftText.text = "OPTIONS";
				break;
			case "chapterComplete":
				topLeftText.text = "CHAPTER COMPLETE";
				break;
			case "store":
				topLeftText.text = "SHOP";
				break;
			default: 
				print("incorrect button name in UpdateTopRightDisplay function");
				break;
		}
	}
	
	/// <summary>
	/// Formats as pack name and in-pack level, for example "PRO : LEVEL 11".
	/// </summary>
	string GetChapterName() {
		string chapterName = string.Empty;
		switch(PlayerPrefs.GetInt("LoadedPack")) {
			case 1:
				chapterName = "AMATEUR";
				break;
			case 2:
				chapterName = "PRO";
				break;
			case 3:
				chapterName = "EXPERT";
				break;
			case 4:
				chapterName = "VETERAN";
				break;
			default:
				chapterName = "BEGINNER";
				break;
		}
		
		chapterName = string.Format("{0} : LEVEL {1}",chapterName, GetLevelNumberWithinCurrentPack());
		return chapterName;
	}
	
	/// <summary>
	/// Numbers a level within its pack by interleaving chapters: chapter + (level - first level of
	/// pack) * 4. For pack 1 (first level 6), level 8 and chapter 3 this gives 3 + 2 * 4 = 11, so
	/// five levels across four chapters count 1 to 20. A "LoadedPack" outside 0 to 4 gives 0.
	/// </summary>
	int GetLevelNumberWithinCurrentPack() {
		int[] chapterFirstLevelNos = new int[5] { 1, 6, 11, 16, 21};
		// This local shadows the levelNumber field, hence this.levelNumber below.
		int levelNumber = 0;
		int currentPack = PlayerPrefs.GetInt("LoadedPack");
		if(currentPack >= 0 && currentPack < 5) {
			levelNumber = chapterNumber + ((this.levelNumber - chapterFirstLevelNos[currentPack])* 4);
			if(levelNumber > 20) {
				levelNumber %= 20;
			}
		}
		return levelNumber;
	}
	
	/// <summary>
	/// The chapter menu scene also raises the tab row and bottom background. The spacing is the
	/// world width between the screen's left and right edges, times displacementFactor. The 3-4 and
	/// 1-2-3-4 offers sit one and two spacings to the right.
	/// </summary>
	public void SetupStoreForChapterSelectionScene(Camera camera, bool isGamesScene,float displacementFactor) {
		if(!isGamesScene) {
			storeButtons[0].transform.parent.transform.localPosition = new Vector3(0,-60.75f,0);
			storeGroupBottomBG.transform.localPosition = new Vector3(0,-525,0);
		}
		screenHalfDistance = (camera.ScreenToWorldPoint(new Vector3(Screen.width,0,0))-camera.ScreenToWorldPoint(new Vector3(0,0,0))).x * displacementFactor;
		chapter34Button.transform.localPosition = new Vector3(screenHalfDistance,100,0);
		chapter1234Button.transform.localPosition = new Vector3(2 * screenHalfDistance,100,0);
	}
	
	/// <summary>
	/// Pages run from 1 to storePageIndicators.Length. Page n shifts the holder left by n - 1
	/// spacings, so page 3 shifts it by two.
	/// </summary>
	public void OnStoreGroupLeftArrowClick(GameObject button) {
		if(storePageNumber > 1) {
			storePageNumber--;
		}
		buyChaptersHolder.transform.localPosition = new Vector3(-(storePageNumber - 1) * screenHalfDistance, buyChaptersHolder.transform.localPosition.y, buyChaptersHolder.transform.localPosition.z);
		EnableNavButtons();
		UpdateStorePageIndicators(storePageNumber, true);
	}
	
	public void OnStoreGroupRightArrowClick(GameObject button) {
		if(storePageNumber < storePageIndicators.Length) {
			storePageNumber++;
		}
		buyChaptersHolder.transform.localPosition = new Vector3(-(storePageNumber - 1) * screenHalfDistance, buyChaptersHolder.transform.localPosition.y, buyChaptersHolder.transform.localPosition.z);
		EnableNavButtons();
		UpdateStorePageIndicators(storePageNumber, true);
	}
	
	/// <summary>
	/// Each arrow is shown only when there is a page in its direction.
	/// </summary>
	void EnableNavButtons() {
		NGUITools.SetActive(storeLeftArrow, storePageNumber > 1);
		NGUITools.SetActive(storeRightArrow, storePageNumber < storePageIndicators.Length);
	}
	
	/// <summary>
	/// Highlights the indicator at pageNumber - 1, since pages count from 1, and optionally logs
	/// the page.
	/// </summary>
	public void UpdateStorePageIndicators(int pageNumber, bool doFlurryLogging) {
		for(int page = 0; page < storePageIndicators.Length; page++) {
			storePageIndicators[page].spriteName = (page == pageNumber - 1) ? "PAGE-MARKERS-N" : "PAGE-MARKERS-D";
		}
		if(doFlurryLogging) {
			AddFlurryLog("Store Page " + pageNumber);
		}
	}
	
	
	/// <summary>
	/// Each store tab handler selects its tab and logs the visit; the restore purchases tab is not
	/// logged.
	/// </summary>
	public void OnStoreAutoRepairButtonClicked() {
		currentStoreScreen = StoreScreen.onAutoRepair;
		StoreScreenUpdate();
		AddFlurryLog("Open Auto Repair");
	}
	
	public void OnStoreChaptersButtonClicked() {
		currentStoreScreen = StoreScreen.onChapters;
		StoreScreenUpdate();
		AddFlurryLog("Open Chapters");
	}
	
	public void OnStoreDealsButtonClicked() {
		currentStoreScreen = StoreScreen.onDeals;
		StoreScreenUpdate();
		AddFlurryLog("Open Deals");
	}
	
	public void OnRestorePurchasesButtonClicked() {
		currentStoreScreen = StoreScreen.onRestorePurchases;
		StoreScreenUpdate();
	}
	
	/// <summary>
	/// Like LevelOverScreenUpdate, this swaps groups only when the tab changed. The old tab's label
	/// returns to the white font and muted colour, the new one gets the yellow font in white, and
	/// none resets all four. Buy buttons are refreshed on every call, even when the tab is
	/// unchanged.
	/// </summary>
	public void StoreScreenUpdate() {
		print("StoreScreenUpdate: " + currentStoreScreen + "--" + previousStoreScreen);
		if(currentStoreScreen != previousStoreScreen) {
			switch(previousStoreScreen) {
				case StoreScreen.onAutoRepair: 
						NGUITools.SetActive(storeAutoRepairGroup, false); 
						storeButtonLabels[0].font = whiteFont;
						storeButtonLabels[0].color = new Color(0.61f,0.545f,0.455f);
						break;
				case StoreScreen.onChapters: 
						NGUITools.SetActive(storeChaptersGroup, false); 
						storeButtonLabels[1].font = whiteFont;
						storeButtonLabels[1].color = new Color(0.61f,0.545f,0.455f);
						break;
				case StoreScreen.onDeals: 
						NGUITools.SetActive(storeDealsGroup, false); 
						storeButtonLabels[2].font = whiteFont;
						storeButtonLabels[2].color = new Color(0.61f,0.545f,0.455f);
						break;
				case StoreScreen.onRestorePurchases: 
						NGUITools.SetActive(storeRestorePurchases, false); 
						storeButtonLabels[3].font = whiteFont;
						storeButtonLabels[3].color = new Color(0.61f,0.545f,0.455f);
						break;
				case StoreScreen.none: 
						storeButtonLabels[0].color = new Color(0.61f,0.545f,0.455f);
						storeButtonLabels[1].color = new Color(0.61f,0.545f,0.455f);
						storeButtonLabels[2].color = new Color(0.61f,0.545f,0.455f);
						storeButtonLabels[3].color = new Color(0.61f,0.545f,0.455f);
						storeButtonLabels[0].font = whiteFont;
						storeButtonLabels[1].font = whiteFont;
						storeButtonLabels[2].font = whiteFont;
						storeButtonLabels[3].font = whiteFont;
					break;
			}
			
			switch(currentStoreScreen) {
				case StoreScreen.onAutoRepair: 
						NGUITools.SetActive(storeAutoRepairGroup, true); 
						storeButtonLabels[0].font = yellowFont;
						storeButtonLabels[0].color = Color.white;
						break;
				case StoreScreen.onChapters: 
						NGUITools.SetActive(storeChaptersGroup, true); 
						storeButtonLabels[1].font = yellowFont;
						storeButtonLabels[1].color = Color.white;
						break;
				case StoreScreen.onDeals: 
						NGUITools.SetActive(storeDealsGroup, true); 
						storeButtonLabels[2].font = yellowFont;
						storeButtonLabels[2].color = Color.white;
						break;
				case StoreScreen.onRestorePurchases: 
						NGUITools.SetActive(storeRestorePurchases, true); 
						storeButtonLabels[3].font = yellowFont;
						storeButtonLabels[3].color = Color.white;
						break;
			}
			
			previousStoreScreen = currentStoreScreen;
		}
		UpdateAllStoreBuyButtons();
	}
	
	/// <summary>
	/// Purchases go by product id string to AdAndIAPManager.manager; nothing happens without it.
	/// </summary>
	void On25AutoRepairsButtonClicked() {
		if(AdAndIAPManager.manager) {
			AdAndIAPManager.manager.PurchaseItem("twentyfiveautorepairs");
		}
	}
	
	void On60AutoRepairsButtonClicked() {
		if(AdAndIAPManager.manager) {
			AdAndIAPManager.manager.PurchaseItem("sixtyautorepairs");
		}
	}
	
	/// <summary>
	/// Buys only while not owned. A value of 1 shows an already-purchased message, and any other
	/// value does nothing.
	/// </summary>
	void OnUnlimitedAutoRepairsButtonClicked() {
		if(AdAndIAPManager.manager) {
			if(PlayerPrefs.GetInt("UnlimitedAutoRepair") == 0) {
				AdAndIAPManager.manager.PurchaseItem("unlimitedautorepair");
			} else if(PlayerPrefs.GetInt("UnlimitedAutoRepair") == 1) {
				AdAndIAPManager.manager.ShowEtceteraMessage("Already Purchased!", "You already purchased the Unlimited Auto Repair", "OK");
			}
		}
	}
	
	void Chapter12BuyButtonClicked() {
		if(AdAndIAPManager.manager) {
			AdAndIAPManager.manager.PurchaseItem("chapters12");
		}
	}
	
	void Chapter34BuyButtonClicked() {
		if(AdAndIAPManager.manager) {
			AdAndIAPManager.manager.PurchaseItem("chapters34");
		}
	}
	
	void OnRestorePurchasesClicked(GameObject button) {
		if(AdAndIAPManager.manager) {
			AdAndIAPManager.manager.RestorePurchases(button);
		}
	}
	
	/// <summary>
	/// Starts the purchase while any of the four packs is locked and logs where it came from,
	/// replacing the level name with "From Chapter Menu" in that scene.
	/// </summary>
	void OnUnlockAllChaptersButtonClicked() {
		if(AdAndIAPManager.manager) {
			if(PlayerPrefs.GetInt("Ch1Unlocked") == 0 
				|| PlayerPrefs.GetInt("Ch2Unlocked") == 0 
				|| PlayerPrefs.GetInt("Ch3Unlocked") == 0 
				|| PlayerPrefs.GetInt("Ch4Unlocked") == 0) {
				AdAndIAPManager.manager.PurchaseItem("unlockalllevels");
				Dictionary<string,string> dict = new Dictionary<string, string>();
				dict.Add("Level", GetChapterName());
				if(Application.loadedLevelName == "ChapterMenu") {
					 dict = new Dictionary<string, string>();
					dict.Add("Level", "From Chapter Menu");
				}
				AddFlurryLog("Get All 80 levels ", dict);
			} else {
				AdAndIAPManager.manager.ShowEtceteraMessage("Already Purchased!", "You already purchased all the items included", "OK");
			}
		}
	}
	
	/// <summary>
	/// Same as the all-chapters offer, but also counts unlimited auto repair as something still to
	/// buy.
	/// </summary>
	void OnUnlockEverythingButtonClicked() {
		if(AdAndIAPManager.manager) {
			if(PlayerPrefs.GetInt("Ch1Unlocked") == 0
				|| PlayerPrefs.GetInt("Ch3Unlocked") == 0
				|| PlayerPrefs.GetInt("Ch2Unlocked") == 0
				|| PlayerPrefs.GetInt("Ch4Unlocked") == 0
				|| PlayerPrefs.GetInt("UnlimitedAutoRepair") == 0) {
				AdAndIAPManager.manager.PurchaseItem("unlockeverything");
				AddFlurryLog("Get Deal");
			} else {
				AdAndIAPManager.manager.ShowEtceteraMessage("Already Purchased!", "You already purchased all the maps", "OK");
			}
		}
	}
	
	/// <summary>
	/// Greys out and disables the collider of each offer already owned. The three auto repair
	/// offers go once repairs are unlimited, and each chapter pair once both its packs are
	/// unlocked. The four-pack offer goes once both pairs are owned, and the everything offer once
	/// that and unlimited repair both hold. Labels are found by child name under each button's
	/// parent and recoloured only when found.
	/// </summary>
	public void UpdateAllStoreBuyButtons() {
		
		Color enabledColor = Color.white;
		Color disabledColor = new Vector4(0.38f,0.38f,0.38f,1);

		
		UILabel autoRepair25Label = autoRepair25Button.transform.parent.Find("25AutoRepairsButtonLabel").GetComponent<UILabel>();
		UILabel autoRepair60Label = autoRepair60Button.transform.parent.Find("60AutoRepairsButtonLabel").GetComponent<UILabel>();
		UILabel unlimitedAutoRepairLabel = unlimitedAutoRepairButton.transform.parent.Find("UnlimitedAutoRepairsButtonLabel").GetComponent<UILabel>();
		UILabel chapters1234Label = chapters1234Button.transform.parent.Find("Chapter1234ButtonLabel").GetComponent<UILabel>();
		UILabel unlockEverythingLabel = unlockEverythingButton.transform.parent.Find("UnlockEverythingButtonLabel").GetComponent<UILabel>();
		if(PlayerPrefs.GetInt("UnlimitedAutoRepair") == 1) {
			autoRepair25Button.collider.enabled = false;
			autoRepair25Button.spriteName = "Buy_Disabled";
			if(autoRepair25Label) {
				autoRepair25Label.color = disabledColor;
			}
			autoRepair60Button.collider.enabled = false;
			autoRepair60Button.spriteName = "Buy_Disabled";
			if(autoRepair60Label) {
				autoRepair60Label.color = disabledColor;
			}
			unlimitedAutoRepairButton.collider.enabled = false;
			unlimitedAutoRepairButton.spriteName = "Buy_Disabled";
			if(unlimitedAutoRepairLabel) {
				unlimitedAutoRepairLabel.color = disabledColor;
			}
		} else {
			autoRepair25Button.collider.enabled = true;
			autoRepair25Button.spriteName = "Buy";
			if(autoRepair25Label) {
				autoRepair25Label.color = enabledColor;
			}
			autoRepair60Button.collider.enabled = true;
			autoRepair60Button.spriteName = "Buy";
			if(autoRepair60Label) {
				autoRepair60Label.color = enabledColor;
			}
			unlimitedAutoRepairButton.collider.enabled = true;
			unlimitedAutoRepairButton.spriteName = "Buy";
			if(unlimitedAutoRepairLabel) {
				unlimitedAutoRepairLabel.color = enabledColor;
			}
		} 
		
		bool chapters12Owned = false;
		bool chapters34Owned = false;
		
		if(PlayerPrefs.GetInt("Ch1Unlocked") == 1 && PlayerPrefs.GetInt("Ch2Unlocked") == 1) {
			 chapters12Owned = true;
			chapters12Button.collider.enabled = false;
			chapters12Button.spriteName = "Buy_Disabled";
		} else {
			chapters12Button.collider.enabled = true;
			chapters12Button.spriteName = "Buy";
		}
		
		if(PlayerPrefs.GetInt("Ch3Unlocked") == 1 && PlayerPrefs.GetInt("Ch4Unlocked") == 1) {
			 chapters34Owned = true;
			chapters34Button.collider.enabled = false;
			chapters34Button.spriteName = "Buy_Disabled";
		} else {
			chapters34Button.collider.enabled = true;
			chapters34Button.spriteName = "Buy";
		}
		
		if(chapters12Owned && chapters34Owned) {
			chapters1234Button.collider.enabled = false;
			chapters1234Button.spriteName = "Buy_Disabled";
			if(chapters1234Label) {
				chapters1234Label.color = disabledColor;
			}
		} else {
			chapters1234Button.collider.enabled = true;
			chapters1234Button.spriteName = "Buy";
			if(chapters1234Label) {
				chapters1234Label.color = enabledColor;
			}
		}
		
		if(chapters12Owned && chapters34Owned && PlayerPrefs.GetInt("UnlimitedAutoRepair") == 1) {
			unlockEverythingButton.collider.enabled = false;
			unlockEverythingButton.spriteName = "Buy_Disabled";
			if(unlockEverythingLabel) {
				unlockEverythingLabel.color = disabledColor;
			}
		} else {
			unlockEverythingButton.collider.enabled = true;
			unlockEverythingButton.spriteName = "Buy";
			if(unlockEverythingLabel) {
				unlockEverythingLabel.color = enabledColor;
			}
		}
	}
	
	/// <summary>
	/// Pauses and shows the tutorial group only when one is assigned; EndInGameTutorials undoes
	/// both.
	/// </summary>
	void BeginInGameTutorials() {
		if(inGameTutorialsGroup) {
			NGUITools.SetActive(inGameTutorialsGroup, true);
			gamePaused = true;
			Time.timeScale = 0;
		}
	}
	
	void EndInGameTutorials() {
		if(inGameTutorialsGroup) {
			NGUITools.SetActive(inGameTutorialsGroup, false);
			gamePaused = false;
			Time.timeScale = 1;
		}
	}
	
	void PlayInGameTutorials() {
	}
	
	/// <summary>
	/// Logging, ads and purchases all do nothing when AdAndIAPManager.manager is absent.
	/// </summary>
	void AddFlurryLog(string log) {
		if(AdAndIAPManager.manager) {
			AdAndIAPManager.manager.AddFlurryLog(log);
		}
	}
	
	void AddFlurryLog(string log, Dictionary<string,string> parameters) {
		if(AdAndIAPManager.manager) {
			AdAndIAPManager.manager.AddFlurryLogWithParameters(log,parameters);
		}
	}
	
	void ToggleBannerAd(bool state) {
		if(AdAndIAPManager.manager) {
			AdAndIAPManager.manager.ToggleBannerAd(state);
		}
	}
	
	void ShowInterstitialAd() {
		if(AdAndIAPManager.manager) {
			AdAndIAPManager.manager.ShowInterstitialAd();
		}
	}
}
