/*
 * Runs the chapter-menu scene. It shows a looping carousel of chapter buttons that is dragged
 * sideways, snaps to the chapter nearest world x 0 and enlarges it. It also shows two-page grids
 * of level buttons for the starter set or a pack, plus settings, trophies and store panels that
 * replace one another. Unity calls Start once and then Update every frame for touch tracking,
 * snapping, scale easing, level paging and the Escape quit dialog. NGUI button messages and Invoke
 * calls reach the private handlers by name, so renaming those handlers breaks the link. Each open
 * method pushes onto openedScreens, which BackButtonClicked pops, and PlayerPrefs keys such as
 * LoadedPack, LoadingChapter, LoadingLevel, ShowLevelsOnChapterMenuScene and FromStarterSection
 * carry choices between scenes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChapterMenuControl : MonoBehaviour
{
	/// <summary>
	/// The index is the chapter index. SetUpChaptersAndLevels reads entries from 1 up to whichever
	/// is shorter, this table or chapterButtons, and turns on a chapter's tk2dSprite renderer while
	/// TotalStarCount is below the entry. With 100 stars, chapters 1 and 2 (40, 90) hide that
	/// sprite and chapters 3 and 4 (150, 210) show it. Entry 0 is never read. Whether a chapter
	/// actually opens depends on the Ch{n}Unlocked key, not on this table.
	/// </summary>
	public static int[] kStarsRequiredToUnlockChapters = new int[]{
		0,
		40,
		90,
		150,
		210
	};
	
	
	/// <summary>
	/// Pushed to local z 100 when the settings demo has not been played. Its root UIPanel is
	/// refreshed afterwards so the change is drawn.
	/// </summary>
	public GameObject topRightButtonsOffset;
	public GameObject starCount;
	/// <summary>
	/// Captured in Start. BuyAllChapters moves the counter 10 units along z, and HomeButtonClicked
	/// and BackButtonClicked put it back here.
	/// </summary>
	private Vector3 starCountDefaultPosition;
	
	/// <summary>
	/// Only one of these two is active at a time: store views show homesButton, and every other
	/// view shows storeButton.
	/// </summary>
	public GameObject homesButton;
	public GameObject storeButton;
	
	/// <summary>
	/// Each entry needs at least two UIButtonMessage components in its children, and its object
	/// name is parsed as the chapter number. chapterScales (five entries) and chapterPageIndicators
	/// are indexed in parallel, so both must be at least as long as this array.
	/// </summary>
	public GameObject[] chapterButtons;
	public GameObject chaptersPlane;
	/// <summary>
	/// Twenty slots addressed as chapterIndex+4*levelIndex. Their names are rewritten to
	/// "Ch{c}:Lv{l}" for LevelButtonReleased to parse.
	/// </summary>
	public GameObject[] levelButtons;
	/// <summary>
	/// Same twenty-slot layout as levelButtons, filled with levels 1 to 5 of each chapter.
	/// </summary>
	public GameObject[] starterLevelButtons;
	public GameObject levelsPlane;
	public GameObject freeLevelsParent;
	public GameObject lockedLevelsParent;
	/// <summary>
	/// Four slides. Entries 0 and 2 sit at local x 0, and entries 1 and 3 sit
	/// 2*distanceBetweenChapterSlides to the right, which is the page shown when levelPlaneTargetX
	/// is at its lower clamp.
	/// </summary>
	public GameObject[] levelsPlaneSlides;
	public UISprite[] chapterPageIndicators;
	public UISprite[] levelPageIndicators;
	public UISprite trophiesButton;
	public UISprite settingsButton;
	public UISprite homeButton;
	public GameObject settingsObject;
	public GameObject trophiesObject;
	public GameObject chapterPageIndicatorObject;
	public GameObject levelPageIndicatorObject;
	public GameObject chapter1PositionObject;
	public GameObject dummyRightObject;
	public UISprite soundBackGround;
	public UISprite rightHandSelectBox;
	public UISprite leftHandSelectBox;
	public UILabel topLeftText;
	public GameObject topLeftBackButton;
	public GameObject leftArrow,rightArrow;
	public GameObject loadingScreen;
	public GameObject quitConfirmationScreen;

	/// <summary>
	/// A drag of xMove pixels moves chaptersPlane by xMove*swipingSpeed*100/Screen.width. On a 1080
	/// px screen with speed 0.2, a 54 px drag moves it 1.0 unit, so the same fraction of screen
	/// width gives the same movement on any resolution.
	/// </summary>
	public float swipingSpeed;
	public float slideMoveThreshold;
	public GameObject[] backGrounds;
	public GameObject storeGroupPanel;
	public UISprite mainBackGround;
	public GameObject topRightButtonsHolder;
	
	/// <summary>
	/// While true, Update only records the pointer position and returns. That blocks swiping,
	/// snapping, scale easing, level paging and Escape. Recording the position keeps the next drag
	/// delta from jumping when input resumes.
	/// </summary>
	public bool IgnoreTouches {
		get {
			return ignoreTouches;
		}
		set {
			ignoreTouches = value;
		}
	}
	
	
	private bool ignoreTouches;
	
	/// <summary>
	/// Mode flags. enableTouch is false while a snap is running. swiping runs from press to release
	/// on the chapter screen, and bouncingBack stays true until chaptersPlane reaches targetX.
	/// </summary>
	private bool onChapterSelection;
	private bool onLevelSelection;
	private bool enableTouch;
	private bool swiping;
	private bool bouncingBack;
	/// <summary>
	/// Built once on the first SetUpChaptersAndLevels call. Later calls only reposition and rescale
	/// the same objects.
	/// </summary>
	private GameObject[] chapterObjects;
	private GameObject lastPressedChapterButton;
	private GameObject lastPressedLevelButton;
	/// <summary>
	/// Loop counters shared by Update, SetUpChaptersAndLevels and UpdateChapterButtonScales. A call
	/// that uses them must not be made from inside another loop over them.
	/// </summary>
	private int i;
	private int j;
	private int chapterNos;
	/// <summary>
	/// Start sets both to 0. Because that never matches the real screen, the first Update runs
	/// SetUpChaptersAndLevels once more with the live screen size.
	/// </summary>
	private int startingHeight;
	private int startingWidth;
	private float distanceBetweenAdjucantChapters;
	/// <summary>
	/// World x distance from chapter1PositionObject to dummyRightObject. It is the carousel
	/// spacing, and twice it is the width of one level page.
	/// </summary>
	private float distanceBetweenChapterSlides;
	/// <summary>
	/// Plane x that puts the chosen chapter at world x 0. Computed on release and approached while
	/// bouncingBack is true.
	/// </summary>
	private float targetX;
	/// <summary>
	/// Either 0 (first level page) or -2*distanceBetweenChapterSlides (second page). The level
	/// plane eases toward it every frame.
	/// </summary>
	private float levelPlaneTargetX;
	/// <summary>
	/// Starts at -100 so the first Update sees a change from targetX.
	/// </summary>
	private float lastTargetX;
	/// <summary>
	/// SmoothDamp state, carried between frames of one snap.
	/// </summary>
	private float velocity;
	private Vector3 lastTouchPosition;
	private Vector3 touchStartPosition;
	private Vector3 buttonReleasePosition;
	private Vector3 buttonPressPosition;
	private Vector3 touchEndPosition;
	/// <summary>
	/// Target scale per chapter. Update eases each chapterObject toward its entry, and
	/// UpdateChapterButtonScales sets the nearest chapter's entry to the enlarged scale.
	/// </summary>
	private Vector3[] chapterScales;
	private Vector3 defaultChapterScale;
	private float centredChapterScaleFactor = 2.0f;
	private float closestDistance;
	private int targetj;
	/// <summary>
	/// When true, ChapterButtonReleased opens a pack without checking its Ch{n}Unlocked key.
	/// </summary>
	private bool isGod;
	/// <summary>
	/// Cleared after the first Update reruns setup, so later resolution changes do not rerun it.
	/// </summary>
	private bool settingChapterAndLevelsFlag;
	/// <summary>
	/// Set by a press during level selection. Only a release with this set is read as a page swipe.
	/// </summary>
	private bool levelSelectionTouch;
	
	/// <summary>
	/// Instance of the store prefab. Only its store group stays in use; it is moved under
	/// storeGroupPanel and shown or hidden by the open methods.
	/// </summary>
	private GameObject loadedCamera;
	private GameManager loadedCameraGMReference;
	private GameObject loadedCameraStoreGroup;
	public GameObject tutorialsObject;
	

	
	#region Stuff related to being able to go back
	
	public enum ChaptersScreen
	{
		onChapters,
		onStarterLevels,
		onPackLevels,
		onSettings,
		onTrophies,
		onStore,
		onSettingsTutorials,
		none
	}
	
	/// <summary>
	/// Navigation history. UpdateScreens appends newScreen, BackButtonClicked pops from the end,
	/// and HomeButtonClicked clears it down to a single onChapters entry.
	/// </summary>
	private List<ChaptersScreen> openedScreens;
	private ChaptersScreen newScreen;
	/// <summary>
	/// Pack in use: 0 means the starter levels, 1 to 4 mean packs. LevelButtonReleased overwrites
	/// it with the chapter parsed from a level button name.
	/// </summary>
	private int chapterNo;
	
	
	
	
	#endregion
	// Use this for initialization
	void Start () {

		// Store Default Star Counter Position Relative to current camera view
		starCountDefaultPosition = starCount.transform.position;
	
		homesButton.SetActive(false);
		storeButton.SetActive(true);
		
		// The loading overlay is hidden one second later by name through Invoke.
		NGUITools.SetActive(loadingScreen,true);
		Invoke("HideLoadingScreenAfterLevelLoad",1);
		
		NGUITools.SetActive(topLeftBackButton,false);
		UpdateArrows(false,levelPlaneTargetX);
		
		isGod = false;
		
		openedScreens = new List<ChaptersScreen>();
		chapterNo = 0;
		
		settingChapterAndLevelsFlag = true;
		
		levelSelectionTouch = false;
		
		// AdAndIAPManager.manager may be absent. Each ad and log call in this class is guarded so
		// the menu still works without it.
		if( AdAndIAPManager.manager )
		{
			AdAndIAPManager.manager.CreateBannerAd();
		}
		
		IgnoreTouches = false;
		
		enableTouch = true;
		swiping = false;
		bouncingBack = false;
		onChapterSelection = true;
		velocity = 0;
		lastTargetX = -100;
		// SoundEnabled defaults to 1, so sound is on for a first launch.
		if(!PlayerPrefs.HasKey("SoundEnabled"))
		{
			PlayerPrefs.SetInt("SoundEnabled" , 1);
			PlayerPrefs.Save();
		}
		UpdateSoundButtonDisplay();

		startingHeight = 0;
		startingWidth = 0;
		SetUpChaptersAndLevels();
		ToggleBannerAd(false);
		
		// On start get the openedScreen right
		
		if(PlayerPrefs.GetInt("ShowLevelsOnChapterMenuScene") == 1)
		{
			// A level scene or UpdateLevelsStarsAndUnlock(0) asked for the level grid on reload.
			// The flag is reset at once, so only this one load skips the chapter carousel.
			print("showing the levels on launch of chapter menu");
			PlayerPrefs.SetInt("ShowLevelsOnChapterMenuScene", 0);
			PlayerPrefs.Save();
			NGUITools.SetActive(levelsPlane,true);
			// Pack branch. If LoadedPack is 0 here, UpdateLevelsStarsAndUnlock reloads the scene
			// with FromStarterSection set to 1, so that Start takes the starter branch instead.
			// openedScreens gets a single entry, so Back from here goes to HomeButtonClicked.
			if(PlayerPrefs.GetInt("FromStarterSection") == 0)
			{
				chapterNo  = PlayerPrefs.GetInt("LoadedPack");
				print("FromStarterSection = false");
				openedScreens.Add(ChaptersScreen.onPackLevels);
				UpdateLevelsStarsAndUnlock(chapterNo);
				NGUITools.SetActive(lockedLevelsParent,true);
				NGUITools.SetActive(freeLevelsParent,false);
				UpdateTopRightDisplay("lockedlevels");
			}
			else
			{
				print("FromStarterSection = true");
				chapterNo = 0;
				openedScreens.Add(ChaptersScreen.onStarterLevels);
				UpdateStarterLevelStars();
				NGUITools.SetActive(lockedLevelsParent,false);
				NGUITools.SetActive(freeLevelsParent,true);
				UpdateTopRightDisplay("freelevels");
				PlayerPrefs.SetInt("LoadingChapter",0);
				PlayerPrefs.SetInt("LoadedPack",0);
				PlayerPrefs.Save();
			}
			onLevelSelection = true;
			onChapterSelection = false;
			NGUITools.SetActive(chaptersPlane,false);
			NGUITools.SetActive(settingsObject,false);
			NGUITools.SetActive(trophiesObject,false);
			NGUITools.SetActive(topLeftBackButton,true);
			// Placed exactly on page 0 to match levelPlaneTargetX 0, so the level plane does not
			// ease in.
			levelsPlane.transform.position = new Vector3(0,0.075f,2);
			
			UpdateArrows(true,0);
		}
		else
		{
			openedScreens.Add(ChaptersScreen.onChapters);
			UpdateTopRightDisplay("home");
		}
		
		// Both run by name after a 0.01 s delay, after Start and the first frame.
		Invoke("UpdateBackGrounds",0.01f);
		Invoke("UpdateTopRightButtonDistance",0.01f);
		
		
		// store a boolean to see if the player has seen the samole demo
	    bool callSampleDemoForVeryFirstTime = PlayerPrefs.GetInt("SettingsDemoPlayed", 0) == 0;
	    // On first launch the store is loaded immediately so loadedCameraStoreGroup already exists
	    // when SettingsButtonClicked hides it. Settings then opens for the demo, and
	    // SettingsDemoFinished later records that it was played.
	    if (callSampleDemoForVeryFirstTime)
		{
			SettingsControl.IsDemo = true;
        	LoadCamera ();
			SettingsButtonClicked();
		}
		else
		{
			Invoke("LoadCamera",0.01f);
		}

		// Redraws the panel that holds the moved top-right widgets.
		topRightButtonsOffset.transform.root.gameObject.GetComponent<UIPanel>().Refresh();
	}

	private void HideLoadingScreenAfterLevelLoad()
	{
		NGUITools.SetActive(loadingScreen,false);
	}
	
	private void LoadCamera()
	{
		// Loads the store prefab from Resources, instantiates it at this object's pose and keeps
		// its GameManager and store group.
		loadedCamera = Resources.Load("UI Root (2D)StoreNew") as GameObject;
		loadedCamera = Instantiate(loadedCamera, transform.position, transform.rotation) as GameObject;
		loadedCameraGMReference = loadedCamera.GetComponent<GameManager>();
		loadedCameraStoreGroup = loadedCameraGMReference.storeGroup;
		// The store group is detached before the prefab's camera object is destroyed, so it
		// survives even if it sat beneath that object. The prefab's CameraMovement is then
		// disabled.
		loadedCameraStoreGroup.transform.parent =  null;
		Destroy(loadedCamera.GetComponentInChildren<Camera>().gameObject);
		loadedCamera.GetComponent<CameraMovement>().Disable();
		loadedCameraStoreGroup.transform.parent = storeGroupPanel.transform;
		loadedCameraStoreGroup.transform.localPosition = Vector3.zero;
		loadedCameraStoreGroup.transform.localRotation = Quaternion.identity;
		// The store group is re-hosted under storeGroupPanel at the local origin with a uniform
		// 0.4 scale.
		loadedCameraStoreGroup.transform.localScale = 0.4f*(Vector3.one);
		loadedCameraGMReference.UpdateStoreButtonsPositions();
		// The last argument is the inverse of buyChaptersHolder's world x scale. A holder scaled
		// 0.25 in world space passes 4.
		loadedCameraGMReference.SetupStoreForChapterSelectionScene(Camera.mainCamera, false, 1 / loadedCameraGMReference.buyChaptersHolder.transform.lossyScale.x);
	}
	
	
	private void UpdateTopRightButtonDistance()
	{
		// Resets the holder's local offset to zero once layout has settled.
		topRightButtonsHolder.transform.localPosition = Vector3.zero;
	}

	private void UpdateBackGrounds()
	{
		// Copies the first background's scale onto the others. With zero or one entries the loop
		// does not run.
		for(int i = 1; i < backGrounds.Length; i++)
		{
			backGrounds[i].transform.localScale = backGrounds[0].transform.localScale;
		}
	}
	

	void SetUpChaptersAndLevels() {
		// The great-grandparent of chapter1PositionObject is switched on for the measurements
		// below and switched off again afterwards.
		NGUITools.SetActive(chapter1PositionObject.transform.parent.transform.parent.transform.parent.gameObject, true);

		chapterNos = chapterButtons.Length;
		
		if(chapterObjects == null)
		{
			chapterObjects = new GameObject[chapterNos];
			for (i=0;i<chapterNos;i++) {
				chapterButtons[i].transform.position = Vector3.zero;
				chapterButtons[i].transform.rotation = Quaternion.identity;
				chapterObjects[i] = chapterButtons[i];
				// Both UIButtonMessage components of each chapter send to this object, so the
				// chapter press and release handlers here receive the taps.
				chapterObjects[i].GetComponentsInChildren<UIButtonMessage>()[0].target = gameObject;
				chapterObjects[i].GetComponentsInChildren<UIButtonMessage>()[1].target = gameObject;
				
				chapterObjects[i].transform.parent = chaptersPlane.transform;
				chapterObjects[i].transform.localPosition = new Vector3(0,0,0);
			}
		}
		int starsAvailable = PlayerPrefs.GetInt("TotalStarCount");
		for (i=1;i<chapterNos;++i) {
			if(i < kStarsRequiredToUnlockChapters.Length)
			{
				tk2dSprite chapterSprite = chapterObjects[i].GetComponentInChildren<tk2dSprite>();
				if( chapterSprite ) {

					// Index 0 is skipped, so chapter 0's sprite is never changed here.
					chapterSprite.renderer.enabled = starsAvailable < kStarsRequiredToUnlockChapters[i];
				}
			}
		}
			
		
		distanceBetweenChapterSlides = dummyRightObject.transform.position.x-chapter1PositionObject.transform.position.x;
		// Level pages are laid out one level-page width apart (2*distanceBetweenChapterSlides),
		// matching the clamp range used by the arrow handlers.
		levelsPlaneSlides[0].transform.localPosition = new Vector3(0,0,0); 
		levelsPlaneSlides[1].transform.localPosition = new Vector3(2*distanceBetweenChapterSlides,0,0); 
		levelsPlaneSlides[2].transform.localPosition = new Vector3(0,0,0); 
		levelsPlaneSlides[3].transform.localPosition = new Vector3(2*distanceBetweenChapterSlides,0,0); 
		levelPlaneTargetX = 0;
		chaptersPlane.transform.position = new Vector3(chaptersPlane.transform.position.x,-0.05f,chaptersPlane.transform.position.z);
		
		NGUITools.SetActive(chapter1PositionObject.transform.parent.transform.parent.transform.parent.gameObject, false);
		
		// Lays the carousel out around chapter 0. The first half goes to the right and the rest
		// wraps to the left. With 5 chapters, i/2 is 2, so chapters 0, 1 and 2 sit at +0, +d and
		// +2d, while chapters 3 and 4 sit at -2d and -d.
		for (i=chapterNos,j=0;j<i;j++) {
			if(j <= i/2)
			{
				chapterObjects[j].transform.localPosition = new Vector3(chapter1PositionObject.transform.position.x+j*distanceBetweenChapterSlides,chapterObjects[0].transform.localPosition.y,chapterObjects[0].transform.localPosition.z);	
			}
			else
			{
				chapterObjects[j].transform.localPosition = new Vector3(chapter1PositionObject.transform.position.x-((i-j)*distanceBetweenChapterSlides),chapterObjects[0].transform.localPosition.y,chapterObjects[0].transform.localPosition.z);	
			}

			chapterObjects[j].transform.localScale = chapter1PositionObject.transform.lossyScale;
			
		}
		
		defaultChapterScale = chapterObjects[0].transform.localScale;
			
		// Chapter 0 starts centred, so it alone gets the enlarged target scale. This literal has
		// five entries.
		chapterScales = new Vector3[]{defaultChapterScale*centredChapterScaleFactor,defaultChapterScale,defaultChapterScale,defaultChapterScale,defaultChapterScale};
		chapterObjects[0].transform.localScale = defaultChapterScale*centredChapterScaleFactor;
	}
	
	// Update is called once per frame
	void Update () {
		
		if(ignoreTouches)
		{
			lastTouchPosition = Input.mousePosition;
			return;
		}
		
		// Banner does not appear on most screens
		if( onChapterSelection )
		{
			// The banner is forced off every frame while the carousel is shown.
			ToggleBannerAd(false);
		}

		// On the first frame this reruns the layout with the real screen size. Because of the
		// else, scale easing skips that frame.
		if((startingHeight != Screen.height || startingWidth != Screen.width) && settingChapterAndLevelsFlag)
		{
			SetUpChaptersAndLevels();
			startingHeight = Screen.height;
			startingWidth = Screen.width;
			
			settingChapterAndLevelsFlag = false;
		}
		else if(onChapterSelection)
		{
			for (i = chapterNos,j=0; j<i;j++) {
			    // Each frame closes a deltaTime*10 share of the gap to the target scale. At 60 fps
			    // that is about one sixth of the remaining gap.
			    chapterObjects[j].transform.localScale -= (chapterObjects[j].transform.localScale-chapterScales[j])*Time.deltaTime*10;
			}
		}
		
		
		// While off the chapter screen, targetX is pulled to the plane's current x, so a later
		// snap aims from where the plane actually is.
		if(lastTargetX != targetX)
		{
			if(onChapterSelection)
			{
				lastTargetX = targetX;
			}
			else
			{
				targetX = chaptersPlane.transform.position.x;
			}
		}
		
		// Time.timeScale above 0.5 excludes the frozen state that Escape sets while the quit
		// dialog is open.
		if(enableTouch && Time.timeScale > 0.5f)
		{
			if(Input.GetButtonDown("Fire1"))
			{
				if(onChapterSelection)
				{
					lastTouchPosition = Input.mousePosition;
					touchStartPosition = Input.mousePosition;
					swiping = true;
					
				}
			}
			// Finds the chapter nearest world x 0 and moves its wrapped neighbours one spacing to
			// either side, which makes the carousel endless. With 5 chapters and index 0 nearest,
			// chapter 1 goes right and chapter 4 goes left. With index 4 nearest, chapter 0 goes
			// right and chapter 3 goes left.
			closestDistance = 10000;
			int index = -1;
			for (i = chapterNos, j=0; j<i;j++) {
				float distance = Mathf.Abs(chapterObjects[j].transform.position.x);
				if( distance < closestDistance )
				{
					closestDistance = distance;
					index = j;
				}
			}
			int rightIndex = ((index<chapterNos-1)?index+1:0);
			int leftIndex = ((index>0)?index-1:chapterNos-1);
			chapterObjects[rightIndex].transform.localPosition = chapterObjects[index].transform.localPosition+new Vector3(distanceBetweenChapterSlides,0,0);
			chapterObjects[leftIndex].transform.localPosition = chapterObjects[index].transform.localPosition-new Vector3(distanceBetweenChapterSlides,0,0);
			
		}
		if(swiping)
		{
			float xMove = Input.mousePosition.x-lastTouchPosition.x;
			lastTouchPosition = Input.mousePosition;
			
			if(onChapterSelection)
			{
				// The move is scaled by screen width, and the enlarged-chapter target is
				// reassigned each frame so the enlargement follows the drag.
				chaptersPlane.transform.Translate(new Vector3(xMove*swipingSpeed*100/Screen.width,0,0));
				closestDistance = 10000;
				targetj = -1;
				for (i = chapterNos, j=0; j<i;j++) {
					float distance = Mathf.Abs(chapterObjects[j].transform.position.x);
					if( distance < closestDistance )
					{
						closestDistance = distance;
						targetj = j;
					}
				}
				if(targetj != -1)
				{
					UpdateChapterButtonScales(targetj);
				}
			}
		}
		
		if(bouncingBack)
		{
			// Within 0.015 units the plane snaps exactly to targetX, the snap ends and touch is
			// re-enabled. Otherwise SmoothDamp eases it with a 0.1 s smooth time.
			if(Mathf.Abs(chaptersPlane.transform.position.x-targetX)<0.015)
			{
				chaptersPlane.transform.position = new Vector3(targetX,chaptersPlane.transform.position.y,chaptersPlane.transform.position.z);
				bouncingBack = false;
				enableTouch = true;
			}
			else
			{
				chaptersPlane.transform.position = new Vector3(Mathf.SmoothDamp(chaptersPlane.transform.position.x,targetX,ref velocity,0.1f),chaptersPlane.transform.position.y,chaptersPlane.transform.position.z);
			}
		}
		
		if(Input.GetButtonUp("Fire1") && onChapterSelection)
		{
			// A release on the chapter screen ends the drag and starts a snap. Touch stays
			// disabled until the snap finishes.
			touchEndPosition = Input.mousePosition;
			swiping = false;
		    bouncingBack = true;
			enableTouch = false;
			// Also move to the nearest chapter
			i = chapterNos;
			closestDistance = 10000;
			targetj =-1;
			for (j=0;j<i;j++) {
				float distance = Mathf.Abs(chapterObjects[j].transform.position.x);
					if( distance < closestDistance )
					{
						closestDistance = distance;
						targetj = j;
					}
			}
			if(targetj != -1)
			{
				// Shifting the plane by minus the chapter's world x puts that chapter at 0. With
				// the plane at 1.3 and the nearest chapter at 0.4, targetX becomes 0.9.
				targetX = chaptersPlane.transform.position.x - chapterObjects[targetj].transform.position.x;
			}
		}
		
		if(onLevelSelection && Time.timeScale > 0.5f)
		{
			
			if(Input.GetButtonDown("Fire1"))
			{
				touchStartPosition = Input.mousePosition;
				levelSelectionTouch = true;
			}
			if(levelSelectionTouch && Input.GetButtonUp("Fire1"))
			{
				touchEndPosition = Input.mousePosition;
				levelSelectionTouch = false;
				// A swipe must travel more than a tenth of the screen width. On a 1080 px screen,
				// a drag from x 800 to x 600 covers 200 > 108 px and calls LeftArrowClicked, while
				// a drag of the same length to the right calls RightArrowClicked.
				if(touchStartPosition.x-touchEndPosition.x > Screen.width/10f)
				{
					LeftArrowClicked();	
				}
				else if(touchStartPosition.x-touchEndPosition.x < -Screen.width/10f)
				{
					RightArrowClicked();
				}
			}
			// Each frame moves the level plane by a 7.5*deltaTime share of its remaining distance
			// to levelPlaneTargetX.
			levelsPlane.transform.Translate((levelPlaneTargetX-levelsPlane.transform.position.x)*Time.deltaTime*7.5f,0,0);
		}
		
		if( Input.GetKeyUp(KeyCode.Escape) ) {
			// Shows the quit dialog, hides the banner and sets timeScale to 0. That blocks chapter
			// and level input until QuitConfirmationNo restores 1.
			NGUITools.SetActive(quitConfirmationScreen, true);
            if ( AdAndIAPManager.manager ) {
                AdAndIAPManager.manager.smartToggleBannerAd( false );
            }
			Time.timeScale = 0;
		}
	}
	
	private void LeftArrowClicked()
	{
		// scroll towards 2nd chapter set of levels
		levelPlaneTargetX -= 2*distanceBetweenChapterSlides;
		// Clamped to the two page positions. With a spacing of 1.5, a first call goes from 0 to
		// -3, and a second call stays at -3.
		levelPlaneTargetX = Mathf.Clamp(levelPlaneTargetX,-2*distanceBetweenChapterSlides,0);
		UpdateArrows(true,levelPlaneTargetX);
	}
	
	private void RightArrowClicked()
	{
		// scroll towards 1nd chapter set of levels
		levelPlaneTargetX += 2*distanceBetweenChapterSlides;
		// The same clamp as LeftArrowClicked. From -3 with a spacing of 1.5 this returns to 0, and
		// a second call stays at 0.
		levelPlaneTargetX = Mathf.Clamp(levelPlaneTargetX,-2*distanceBetweenChapterSlides,0);
		UpdateArrows(true,levelPlaneTargetX);
	}
	
	/// <summary>
	/// The parameter hides the field of the same name. With state false, both arrows and the level
	/// page markers are hidden. With state true, the arrow and marker follow whichever page the
	/// value is within 0.1 of; any other value leaves the arrows as they were.
	/// </summary>
	private void UpdateArrows(bool state,float levelPlaneTargetX)
	{
		if(state)
		{
			NGUITools.SetActive(chapterPageIndicatorObject,false);
			NGUITools.SetActive(levelPageIndicatorObject,true);
			if(PlayerPrefs.GetInt("FromStarterSection") == 1)
			{
				
				// Starter and pack grids differ here only in the x offset of the page markers: 18
				// for the starter grid, 0 for packs.
				levelPageIndicators[0].transform.parent.transform.localPosition =  new Vector3(18,35,0);
				if(Mathf.Abs(levelPlaneTargetX) < 0.1f)
				{
					// lefft arrow deactivate
					NGUITools.SetActive(leftArrow,false);
					NGUITools.SetActive(rightArrow,true);
					levelPageIndicators[0].spriteName = "PAGE-MARKERS-N";
					levelPageIndicators[1].spriteName = "PAGE-MARKERS-D";
					
				}
				else if(Mathf.Abs(levelPlaneTargetX+2*distanceBetweenChapterSlides) < 0.1f)
				{
					NGUITools.SetActive(leftArrow,true);
					NGUITools.SetActive(rightArrow,false);
					levelPageIndicators[0].spriteName = "PAGE-MARKERS-D";
					levelPageIndicators[1].spriteName = "PAGE-MARKERS-N";
				}
				
			}
			else
			{
				levelPageIndicators[0].transform.parent.transform.localPosition =  new Vector3(0,35,0);
				if(Mathf.Abs(levelPlaneTargetX) < 0.1f)
				{
					// lefft arrow deactivate
					NGUITools.SetActive(leftArrow,false);
					NGUITools.SetActive(rightArrow,true);
					levelPageIndicators[0].spriteName = "PAGE-MARKERS-N";
					levelPageIndicators[1].spriteName = "PAGE-MARKERS-D";
					
				}
				else if(Mathf.Abs(levelPlaneTargetX+2*distanceBetweenChapterSlides) < 0.1f)
				{
					NGUITools.SetActive(leftArrow,true);
					NGUITools.SetActive(rightArrow,false);
					levelPageIndicators[0].spriteName = "PAGE-MARKERS-D";
					levelPageIndicators[1].spriteName = "PAGE-MARKERS-N";
				}
				
			}
		}
		else
		{
			NGUITools.SetActive(leftArrow,false);
			NGUITools.SetActive(rightArrow,false);
			NGUITools.SetActive(levelPageIndicatorObject,false);
		}
	}
	
	private void UpdateChapterButtonScales(int targetj)
	{
		// The local chapterNos hides the field, and the loop uses the shared field j. Only targetj
		// gets the enlarged scale and the highlighted page marker; every other chapter is reset to
		// the default scale.
		int chapterNos = chapterButtons.Length;
		for (j=0;j<chapterNos;j++) {
			if(j == targetj)
			{
				chapterScales[j] = defaultChapterScale*centredChapterScaleFactor;
				chapterPageIndicators[j].spriteName = "PAGE-MARKERS-N";
			}
			else
			{
				chapterScales[j] = defaultChapterScale;
				chapterPageIndicators[j].spriteName = "PAGE-MARKERS-D";
			}
		}
	}
	
	private void HomeButtonClicked()
	{
		storeButton.SetActive(true);
		homesButton.SetActive(false);
		starCount.transform.position = starCountDefaultPosition;
		
		// The history is cleared and then gets onChapters, so Back from home finds one entry and
		// returns home again.
		openedScreens.Clear();
		newScreen = ChaptersScreen.onChapters;
		UpdateScreens();
		
		NGUITools.SetActive(settingsObject,false);
		NGUITools.SetActive(tutorialsObject,false);
		NGUITools.SetActive(levelsPlane,false);
		NGUITools.SetActive(trophiesObject,false);
		NGUITools.SetActive(loadedCameraStoreGroup,false);
		NGUITools.SetActive(topLeftBackButton,false);
		
		NGUITools.SetActive(chapterPageIndicatorObject,true);
		
		NGUITools.SetActive(chaptersPlane,true);
		onChapterSelection = true;
		onLevelSelection = false;
		UpdateTopRightDisplay("home");
		UpdateArrows(false,levelPlaneTargetX);
		
	}
	
	private void SettingsButtonClicked()
	{
		storeButton.SetActive(true);
		homesButton.SetActive(false);

		AddFlurryLog ("Open Settings");

		newScreen = ChaptersScreen.onSettings;
		UpdateScreens();

		onChapterSelection = false;
		onLevelSelection = false;
		NGUITools.SetActive(chaptersPlane,false);
		NGUITools.SetActive(levelsPlane,false);
		NGUITools.SetActive(trophiesObject,false);
		NGUITools.SetActive(loadedCameraStoreGroup,false);
		NGUITools.SetActive(settingsObject,true);
		NGUITools.SetActive(tutorialsObject,false);
		NGUITools.SetActive(topLeftBackButton,true);
		
		NGUITools.SetActive(chapterPageIndicatorObject,false);
		
		UpdateTopRightDisplay("settings");
		UpdateArrows(false,levelPlaneTargetX);

		// Passing null refreshes the auto-repair widgets without toggling the setting. It runs
		// after settingsObject is activated because GameObject.Find returns only active objects.
		AutoRepairOnOffButtonClicked (null);
		
		
		// theing lstets to  push top right button to right by some factor.
		bool callSampleDemoForVeryFirstTime = PlayerPrefs.GetInt("SettingsDemoPlayed", 0) == 0;
	    // First-launch demo only. This pushes the top-right buttons back along z.
	    if (callSampleDemoForVeryFirstTime)
		{
			print("Adding offset to top right button");
			topRightButtonsOffset.transform.localPosition =  new Vector3(0,0,100);
		}
		
		topRightButtonsOffset.transform.root.gameObject.GetComponent<UIPanel>().Refresh();
	}
	
	private void TrophyCabinetButtonClicked()
	{
		storeButton.SetActive(true);
		homesButton.SetActive(false);

		AddFlurryLog ("Open Trophies");

		newScreen = ChaptersScreen.onTrophies;
		UpdateScreens();
		onChapterSelection = false;
		onLevelSelection = false;
		NGUITools.SetActive(chaptersPlane,false);
		NGUITools.SetActive(levelsPlane,false);
		NGUITools.SetActive(trophiesObject,true);
		NGUITools.SetActive(loadedCameraStoreGroup,false);
		NGUITools.SetActive(topLeftBackButton,true);
		
		NGUITools.SetActive(chapterPageIndicatorObject,false);
		NGUITools.SetActive(settingsObject,false);
		NGUITools.SetActive(tutorialsObject,false);
		UpdateTopRightDisplay("trophies");
		UpdateArrows(false,levelPlaneTargetX);
	}
	
	private void BackButtonClicked()
	{
		starCount.transform.position = starCountDefaultPosition;
		
		print("BackButtonClicked :" + openedScreens.Count.ToString());
		if(openedScreens.Count > 0)
		{
			print("Removing : "+ (openedScreens.Count-1).ToString());
			// Pops the current screen. If the new top equals the screen opened last, the method
			// recurses to skip it, because reopening a screen pushes it again. Trace for
			// [onChapters, onSettings, onTrophies]: Back pops onTrophies and SettingsButtonClicked
			// pushes onSettings, giving [onChapters, onSettings, onSettings]. The next Back pops
			// one, sees onSettings again, pops it, and calls HomeButtonClicked.
			openedScreens.RemoveAt(openedScreens.Count-1);	
		}
		if(openedScreens.Count > 0)
        {
			
			if(openedScreens[openedScreens.Count-1] == newScreen)
			{
				BackButtonClicked();
			}
			else
			{
				print("BackButtonClicked :" + openedScreens[openedScreens.Count-1].ToString());
				switch(openedScreens[openedScreens.Count-1])
				{
				case ChaptersScreen.onChapters:
					HomeButtonClicked();
					break;
				case ChaptersScreen.onTrophies:
					TrophyCabinetButtonClicked();
					storeButton.SetActive(true);
					homesButton.SetActive(false);
					break;
				case ChaptersScreen.onSettings:
					SettingsButtonClicked();
					storeButton.SetActive(true);
					homesButton.SetActive(false);
					break;
				case ChaptersScreen.onSettingsTutorials:
					SettingsTutorialsButtonClicked();
					storeButton.SetActive(true);
					homesButton.SetActive(false);
					break;
				case ChaptersScreen.onStarterLevels:
					OpenStarterChapter();
					storeButton.SetActive(true);
					homesButton.SetActive(false);
					break;
				case ChaptersScreen.onPackLevels:
					OpenPackedChapter();
					storeButton.SetActive(true);
					homesButton.SetActive(false);
					break;
				case ChaptersScreen.onStore:
					OpenStore();
					storeButton.SetActive(false);
					homesButton.SetActive(true);
					break;
				default:
					print("something wrong inthe openedScreens list");
					break;
				}
				// Cleared so that a touch begun before going back is not later read as a
				// level-page swipe.
				levelSelectionTouch = false;
			}
		}
		else
        {
			// go to home scene
			print("load home scene");
			// With an empty history the chapter carousel is shown.
			HomeButtonClicked();
		}
    }
		
	private void SoundButtonClicked()
	{
		// Any value other than 1 counts as off, so this branch sets it to 1.
		if(PlayerPrefs.GetInt("SoundEnabled") == 1)
		{

			PlayerPrefs.SetInt("SoundEnabled" , 0);
			PlayerPrefs.Save();

			AddFlurryLog ("Mute Sound");
		}
		else
		{
			PlayerPrefs.SetInt("SoundEnabled" , 1);
			PlayerPrefs.Save();

			AddFlurryLog ("Unmute Sound");
		}
		UpdateSoundButtonDisplay();
	}
	
	
	private void UpdateSoundButtonDisplay()
	{
		if(PlayerPrefs.GetInt("SoundEnabled") == 1)
		{
			soundBackGround.spriteName = "SOUND-ON-N";
			// AudioListener.volume mutes or unmutes all audio for the whole game.
			AudioListener.volume = 1;
		}
		else
		{
			soundBackGround.spriteName = "SOUND-OFF-N";
			AudioListener.volume = 0;
		}
	}
	
	private void ChapterButtonPressed(GameObject chapter)
	{
		lastPressedChapterButton = chapter;
		buttonPressPosition  = Input.mousePosition;
	}
	
	private void ChapterButtonReleased(GameObject chapter)
	{
		buttonReleasePosition  = Input.mousePosition;
		
		// A tap counts only if it is released on the same chapter it was pressed on, with less
		// than 10 px of horizontal drift. The inner if is the body of the outer one.
		if(chapter == lastPressedChapterButton)
			if(Mathf.Abs(buttonPressPosition.x-buttonReleasePosition.x) < 10)
		{
			// Only the centred chapter is drawn at centredChapterScaleFactor (2x) scale, so the 1.5x
			// test lets a tap open just that chapter. Tapping a side chapter does nothing here.
			if(chapter.transform.localScale.x > defaultChapterScale.x*1.5f)
			{
				// The chapter object's name is the chapter number. A name that does not parse
				// leaves 0, which opens the starter levels. Both keys are written before the
				// unlock check.
				int.TryParse(chapter.name, out chapterNo);
				PlayerPrefs.SetInt("LoadingChapter",chapterNo);
				PlayerPrefs.SetInt("LoadedPack",chapterNo);
				PlayerPrefs.Save();

				if(chapterNo > 0)
				{
					switch(chapterNo)
					{
						case 1:
							AddFlurryLog ("Open Amateur Pack");
							break;
						case 2:
							AddFlurryLog ("Open Pro Pack");
							break;	
						case 3:
							AddFlurryLog ("Open Expert Pack");
							break;
						case 4:
							AddFlurryLog ("Open Veteran Pack");
							break;
					}

					bool unlockWithStars = false;
					// Only packs 1 to 4 read a Ch{n}Unlocked key. Higher numbers open only when
					// isGod is set; otherwise they show the unlock popup.
					if(chapterNo < 5)
					{
						unlockWithStars = (PlayerPrefs.GetInt(string.Format("Ch{0}Unlocked",chapterNo)) == 1);
					}

					if(unlockWithStars || isGod)
					{
						// get teh chapter open for packs
						OpenPackedChapter();
					}
					else
					{
						// The unlock popup is asked for by message on chaptersPlane with the
						// chapter number.
						chaptersPlane.SendMessage("OpenChapterUnlockPopup",chapterNo);
						ToggleBannerAd(false);
						AddFlurryLog ("Not enough stars " + GetChapterName());
					}

				}
				else
				{
					OpenStarterChapter();
				}

			}
		}
	}
	
	
	private void BuyAllChapters()
	{
		// Moves the star counter 10 units along z while the store is shown. HomeButtonClicked and
		// BackButtonClicked restore it.
		starCount.transform.position = new Vector3(starCount.transform.position.x,starCount.transform.position.y,starCount.transform.position.z+10);
		homesButton.SetActive(true);
		storeButton.SetActive(false);
		print("purchasing item");
		OpenStore();
		loadedCameraGMReference.OnStoreChaptersButtonClicked();
		
		// For chapter numbers above 2, the store group's right arrow is pressed once after the
		// chapters tab opens.
		if(chapterNo > 2)
		{
			loadedCameraGMReference.OnStoreGroupRightArrowClick(null);	
		}
		
		
	}
	
	private void OpenPackedChapter()
	{
		print("OpenPackedChapter");
		newScreen = ChaptersScreen.onPackLevels;
		// FromStarterSection is written first so that a scene reload, or a return from a level,
		// reopens the pack grid.
		PlayerPrefs.SetInt("FromStarterSection",0);
		PlayerPrefs.Save();
		UpdateScreens();
		UpdateLevelsStarsAndUnlock(chapterNo);
		NGUITools.SetActive(levelsPlane,true);
		NGUITools.SetActive(lockedLevelsParent,true);
		NGUITools.SetActive(freeLevelsParent,false);
		UpdateTopRightDisplay("lockedlevels");
		
		
		onLevelSelection = true;
		onChapterSelection = false;

		NGUITools.SetActive(chaptersPlane,false);
		NGUITools.SetActive(settingsObject,false);
		NGUITools.SetActive(trophiesObject,false);
		NGUITools.SetActive(topLeftBackButton,true);
		NGUITools.SetActive(chapterPageIndicatorObject,false);
		NGUITools.SetActive(loadedCameraStoreGroup,false);
		// The grid always opens on its first page.
		levelPlaneTargetX=0;
		levelsPlane.transform.position = new Vector3(0,0.075f,2);
		UpdateArrows(true,levelPlaneTargetX);
	}
	
	private void OpenStarterChapter()
	{
		print("OpenStarterChapter");
		// Mirrors OpenPackedChapter but fills starterLevelButtons and shows freeLevelsParent. It
		// writes FromStarterSection as 1 and does not touch LoadedPack.
		newScreen = ChaptersScreen.onStarterLevels;
		UpdateScreens();
		PlayerPrefs.SetInt("FromStarterSection",1);
		PlayerPrefs.Save();
		UpdateStarterLevelStars();
		NGUITools.SetActive(levelsPlane,true);
		NGUITools.SetActive(freeLevelsParent,true);
		NGUITools.SetActive(lockedLevelsParent,false);
		UpdateTopRightDisplay("freelevels");
		
		onLevelSelection = true;
		onChapterSelection = false;

		NGUITools.SetActive(chaptersPlane,false);
		NGUITools.SetActive(settingsObject,false);
		NGUITools.SetActive(trophiesObject,false);
		NGUITools.SetActive(topLeftBackButton,true);
		NGUITools.SetActive(chapterPageIndicatorObject,false);
		NGUITools.SetActive(loadedCameraStoreGroup,false);
		levelPlaneTargetX=0;
		levelsPlane.transform.position = new Vector3(0,0.075f,2);
		UpdateArrows(true,levelPlaneTargetX);
		
	}
	
	private void OpenStore()
	{
		// Shows only the store group and swaps the top buttons to home. The callers toggle
		// homesButton and storeButton themselves.
		newScreen = ChaptersScreen.onStore;
		UpdateScreens();
		onLevelSelection = false;
		onChapterSelection = false;
		UpdateTopRightDisplay("store");

		NGUITools.SetActive(levelsPlane,false);
		NGUITools.SetActive(levelPageIndicatorObject,false);
		UpdateArrows(false,levelPlaneTargetX);
		NGUITools.SetActive(loadedCameraStoreGroup,true);
		NGUITools.SetActive(chaptersPlane,false);
		NGUITools.SetActive(settingsObject,false);
		NGUITools.SetActive(tutorialsObject,false);
		NGUITools.SetActive(trophiesObject,false);
		NGUITools.SetActive(topLeftBackButton,true);
		NGUITools.SetActive(chapterPageIndicatorObject,false);
		
	}
	
	private void UpdateLevelsStarsAndUnlock(int currentPack)
	{
		print("UpdateLevelsStarsAndUnlock: currentPack - "+currentPack+"\n");
		// Pack 0 has no locked grid. The loading screen is shown, and the scene reloads with the
		// starter flags so the next Start opens the starter grid.
		if(currentPack == 0)
		{
			NGUITools.SetActive(loadingScreen,true);
			PlayerPrefs.SetInt("ShowLevelsOnChapterMenuScene",1);
			PlayerPrefs.SetInt("FromStarterSection",1);
			Application.LoadLevel("ChapterMenu");
		}
		else
		{
			for(int levelIndex = 0; levelIndex < 5;levelIndex++)
			{
				for(int chapterIndex = 0; chapterIndex < 4;chapterIndex++)
				{
					levelButtonSetup levelButton = (levelButtons[chapterIndex+4*levelIndex].GetComponent<levelButtonSetup>());
					// Button slot chapterIndex+4*levelIndex reads the star count stored under
					// Ch{chapterIndex+1}Lv{levelIndex+1+5*pack}. For example, pack 2, levelIndex 0,
					// chapterIndex 3 gives Ch4Lv11 on button 3, which is shown as level 4.
					levelButton.UpdateState(true,PlayerPrefs.GetInt(string.Format("Ch{0}Lv{1}StarCount",chapterIndex+1,levelIndex+1+5*currentPack)),chapterIndex+1+4*levelIndex);
					// This name format is the contract LevelButtonReleased parses back into a
					// chapter and level.
					levelButton.name = string.Format("Ch{0}:Lv{1}",(chapterIndex+1),(levelIndex+1+5*currentPack));
				}
			}
		}
		print("UpdateLevelsStarsAndUnlock EXIT");
	}
	
	private void UpdateStarterLevelStars()
	{
		print("Update Starter Level Stars And Unlock");
		{
			for(int levelIndex = 0; levelIndex < 5;levelIndex++)
			{
				for(int chapterIndex = 0; chapterIndex < 4;chapterIndex++)
				{
					levelButtonSetup levelButton = (starterLevelButtons[chapterIndex+4*levelIndex].GetComponent<levelButtonSetup>());
					// Keys use levels 1 to 5 of each chapter, so the starter grid is pack 0 of the
					// same formula. Slot 6 (chapterIndex 2, levelIndex 1) reads Ch3Lv2 and is
					// shown as level 7.
					levelButton.UpdateState(true,PlayerPrefs.GetInt(string.Format("Ch{0}Lv{1}StarCount",chapterIndex+1,levelIndex+1)),chapterIndex+1+4*levelIndex);
					levelButton.name = string.Format("Ch{0}:Lv{1}",(chapterIndex+1),(levelIndex+1));
				}
			}
		}
	}
	
	private void LevelButtonPressed(GameObject level)
	{
		lastPressedLevelButton = level;
		buttonPressPosition  = Input.mousePosition;
	}
	
	private void LevelButtonReleased(GameObject level)
	{
		buttonReleasePosition  = Input.mousePosition;
		
		// A level tap allows up to 20 px of drift, against 10 px for chapters.
		if(level == lastPressedLevelButton)
			if(Mathf.Abs(buttonPressPosition.x-buttonReleasePosition.x) < 20)
		{
			int currentLevel = 1;
			if(chapterNo > 0)
			{
				// "Ch3:Lv12" splits into "Ch3" and "Lv12", and Substring(2) yields 3 and 12. Names
				// shorter than 6 characters keep the current chapterNo and level 1.
				if(level.name.Length >= 6)
				{
					string[] chapterLevel = level.name.Split(':');
					chapterNo = int.Parse(chapterLevel[0].Substring(2));
					currentLevel = int.Parse(chapterLevel[1].Substring(2));
				}
				// On a pack, LoadingChapter keeps the value written when the pack was opened,
				// while chapterNo now holds the button's chapter and selects the scene.
				PlayerPrefs.SetInt("LoadingLevel",currentLevel);
				PlayerPrefs.Save();
				LoadChapter(chapterNo);
			}
			else
			{
				if(level.name.Length >= 6)
				{
					string[] chapterLevel = level.name.Split(':');
					chapterNo = int.Parse(chapterLevel[0].Substring(2));
					currentLevel = int.Parse(chapterLevel[1].Substring(2));
				}
				PlayerPrefs.SetInt("LoadingChapter",chapterNo); 
				PlayerPrefs.SetInt("LoadingLevel",currentLevel);
				
				PlayerPrefs.Save();
				
				LoadChapter(chapterNo);
			}
		}
	}
	
	private void LoadChapter(int chapterNo)
	{
		NGUITools.SetActive(loadingScreen,true);

		loadingScreen.GetComponentInChildren<UIPanel>().Refresh();

		// To save time disable the banner before we move
		ToggleBannerAd(false);

		// Only chapter numbers 1 to 4 load a scene. Any other value leaves the loading screen up
		// and the banner off with no scene change.
		switch(chapterNo)
		{
		
		case 1:
			Application.LoadLevel("Chapter_01_SBD");
			break;
		case 2:
			Application.LoadLevel("Chapter_02_NYCD");
			break;
		case 3:
			Application.LoadLevel("Chapter_03_911");
			break;
		case 4:
			Application.LoadLevel("Chapter_04_LAX");
			break;
		
		}
	}
	
	private void UpdateTopRightDisplay(string buttonName)
	{
		// All three buttons are reset to their unpressed sprites before one is marked pressed. An
		// unknown name leaves all three unpressed and the title and banner unchanged.
		homeButton.spriteName = "HOME-N";
		settingsButton.spriteName = "SETTINGS-N";
		trophiesButton.spriteName = "TROPHIES-n";
		float pixelscale = 1.0f;

		switch(buttonName)
		{
			case "home":
				homeButton.spriteName = "HOME-P";
				topLeftText.text = "CHAPTER SELECT";
				ToggleBannerAd(false);
				break;
			case "settings":
				settingsButton.spriteName = "SETTINGS-P";
				topLeftText.text = "SETTINGS";
				ToggleBannerAd(false);
				break;
			case "trophies":
				trophiesButton.spriteName = "TROPHIES-P";
				topLeftText.text = "TROPHY COLLECTION";
				ToggleBannerAd(false);
				pixelscale =0.8f;
				
				break;
			// The title comes from LoadedPack 1 to 4. Any other value keeps the previous title.
			// The banner is turned on only for the two level grids.
			case "lockedlevels":
				switch(PlayerPrefs.GetInt("LoadedPack"))
				{
					case 1:
						topLeftText.text = "AMATEUR";
						AddFlurryLog ("Open Amateur Pack");
						break;
					case 2:
						topLeftText.text = "PRO";
						AddFlurryLog ("Open Pro Pack");
						break;
					case 3:
						topLeftText.text = "EXPERT";
						AddFlurryLog ("Open Expert Pack");
						break;
					case 4:
						topLeftText.text = "VETERAN";
						AddFlurryLog ("Open Veteran Pack");
						break;
				}
				ToggleBannerAd(true);
				
				pixelscale =0.8f;
				break;
			case "freelevels":
				topLeftText.text = "BEGINNER";
				ToggleBannerAd(true);
				AddFlurryLog ("Open Beginner Pack");
				break;
			case "store":
				topLeftText.text = "SHOP";
				ToggleBannerAd(false);
				AddFlurryLog ("Open Store");
				break;
		}
		// The trophies view and the locked-level grid shrink the title to 0.8 of its base scale.
		topLeftText.gameObject.transform.localScale = new Vector3(0.225f,0.25f,1)*pixelscale;
		
	}

	private void QuitConfirmationYes()
	{
		if( AdAndIAPManager.manager )
		{
			AdAndIAPManager.manager.QuitApplication();
		}
	}
	
	private void QuitConfirmationNo()
	{
		NGUITools.SetActive(quitConfirmationScreen,false);

		if( AdAndIAPManager.manager )
		{
			AdAndIAPManager.manager.smartToggleBannerAd( true );
		}

		// Undoes the pause set by Escape, which re-enables the input that checks timeScale.
		Time.timeScale = 1;
	}

	private void AddFlurryLog( string log ) {
		// Does nothing when no AdAndIAPManager exists.
		if( AdAndIAPManager.manager ) {
			AdAndIAPManager.manager.AddFlurryLog( log );
		}
	}

	private void AddFlurryLog( string log, Dictionary<string, string> parameters ) {
		if( AdAndIAPManager.manager ) {
			AdAndIAPManager.manager.AddFlurryLogWithParameters( log, parameters );
		}
	}

	private void ToggleBannerAd( bool state ) {
		if( AdAndIAPManager.manager ) {
			AdAndIAPManager.manager.ToggleBannerAd( state );
		}
	}

	
	private void UpdateScreens()
	{
		// Callers set newScreen before calling this, and BackButtonClicked compares against it
		// when skipping duplicates.
		openedScreens.Add(newScreen);
	}
	
	
	private void AutoRepairSettingDelegate()
	{
		AutoRepairOnOffButtonClicked(null);
	} 
		
	private void AutoRepairOnOffButtonClicked(GameObject button)
	{
		GameObject localButton;
		
		UISprite autoRepairOnOffButtonBackGround;
		
		// Only a real button press toggles AutoRepairOn between 0 and 1 and logs it. Any other
		// stored value stays as it is.
		if(button)
		{
			print("auto repair toggle button clicked");
			if(PlayerPrefs.GetInt("AutoRepairOn") == 1)
			{

				Dictionary<string, string> dictionary = new Dictionary<string, string>();
				dictionary.Add( "Level", "Main Menu");
				AddFlurryLog("Auto Repair OFF", dictionary);

				PlayerPrefs.SetInt("AutoRepairOn",0);
				PlayerPrefs.Save();
			}
			else if(PlayerPrefs.GetInt("AutoRepairOn") == 0)
			{

				Dictionary<string, string> dictionary = new Dictionary<string, string>();
				dictionary.Add( "Level", "Main Menu");
				AddFlurryLog("Auto Repair ON", dictionary);
					
				PlayerPrefs.SetInt("AutoRepairOn",1);
				PlayerPrefs.Save();
			}	
		
		}
			
			localButton = GameObject.Find("AutoRepairButtonLabel");
			if(localButton)
			{
				// With unlimited or remaining repairs, the shared button toggles the setting
				// through a small offset collider. Otherwise the same button is rerouted by
				// functionName to BuyAutoRepairButtonClicked, gets a wide centred collider, and
				// hides the on/off and count sprites. Once the label is found, these Finds expect
				// their objects to be active.
				if(PlayerPrefs.GetInt("UnlimitedAutoRepair") == 1 || PlayerPrefs.GetInt("AvailableAutoRepairs") > 0)
				{

					localButton.GetComponent<UILabel>().text = "AUTO REPAIR";
					localButton.transform.localPosition =  new Vector3(55,0,0);
					
					localButton = GameObject.Find("AutoRepairOnOffButton");
					localButton.GetComponent<UIButtonMessage>().functionName = "AutoRepairOnOffButtonClicked";
					localButton.GetComponent<BoxCollider>().center = new Vector3(-100, 0, -0.75f);
					localButton.GetComponent<BoxCollider>().size = new Vector3(100, 50, 1);
					
					localButton = GameObject.Find("GreenOnOff");
					autoRepairOnOffButtonBackGround = localButton.GetComponent<UISprite>();
					autoRepairOnOffButtonBackGround.enabled = true;
					localButton.GetComponent<UISprite>().spriteName = (PlayerPrefs.GetInt("AutoRepairOn") == 1)?"AUTO-REPAIR-ON":"AUTO-REPAIR-OFF";
					
					localButton = GameObject.Find("CountBG");
					localButton.GetComponent<UISprite>().enabled = true;
				}
				else
				{
					localButton.GetComponent<UILabel>().text = "BUY AUTO REPAIR";
					localButton.transform.localPosition =  new Vector3(10,0,-5);
					
					
					localButton = GameObject.Find("AutoRepairOnOffButton");
					localButton.GetComponent<UIButtonMessage>().functionName = "BuyAutoRepairButtonClicked";
					localButton.GetComponent<BoxCollider>().center = new Vector3(0, 0, -0.75f);
					localButton.GetComponent<BoxCollider>().size = new Vector3(350, 75, 1);
					
					localButton = GameObject.Find("GreenOnOff");
					autoRepairOnOffButtonBackGround = localButton.GetComponent<UISprite>();
					autoRepairOnOffButtonBackGround.enabled = false;
					
					localButton = GameObject.Find("CountBG");
					localButton.GetComponent<UISprite>().enabled = false;
				}
			}
			
			// The count label is refreshed in both cases.
			localButton = GameObject.Find("AutoRepairCount");
			if(localButton)
			{
				UpdateAutoRepairCount(localButton.GetComponent<UILabel>());
			}
	}

	private void BuyAutoRepairButtonClicked()
	{

		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add( "Source", "From Buy Auto Repair Button");
		AddFlurryLog("Open Store ", dictionary);

		homesButton.SetActive(true);
		storeButton.SetActive(false);
		OpenStore();
		// Opens the store, then its auto-repair section. LoadCamera must already have run so that
		// loadedCameraGMReference is set.
		loadedCameraGMReference.OnStoreAutoRepairButtonClicked();
	}
	
	private void UpdateAutoRepairCount(UILabel label)
	{
		if(PlayerPrefs.GetInt("UnlimitedAutoRepair") == 1)
		{
			label.gameObject.transform.localScale =  Vector3.one*55;
			// Unlimited shows the infinity sign at a larger scale. Otherwise the count is shown,
			// or an empty label when none remain.
			label.text = "∞";
		}
		else
		{
			label.gameObject.transform.localScale =  Vector3.one*35;
			if(PlayerPrefs.GetInt("AvailableAutoRepairs") > 0)
			{
				label.text = PlayerPrefs.GetInt("AvailableAutoRepairs").ToString();
			}
			else
			{
				label.text = string.Empty;
			}
		}
	}
	
	private void GoBackFromSettings()
	{
		// Reloads this scene asynchronously, so Start rebuilds every piece of state.
		Application.LoadLevelAsync("ChapterMenu");
	}
	
	
	private void SettingsTutorialsButtonClicked()
	{
		// Shows settings together with the tutorials panel. It leaves onChapterSelection,
		// onLevelSelection and the top store and home buttons as they were.
		newScreen = ChaptersScreen.onSettingsTutorials;
		print("Current Screen is : onSettingsTutorials ");
		
		UpdateScreens();
		NGUITools.SetActive(chaptersPlane,false);
		NGUITools.SetActive(levelsPlane,false);
		NGUITools.SetActive(trophiesObject,false);
		NGUITools.SetActive(loadedCameraStoreGroup,false);
		NGUITools.SetActive(settingsObject,true);
		NGUITools.SetActive(tutorialsObject,true);
		NGUITools.SetActive(topLeftBackButton,true);
		NGUITools.SetActive(chapterPageIndicatorObject,false);
		
		UpdateTopRightDisplay("settings");
		UpdateArrows(false,levelPlaneTargetX);
		
		AutoRepairOnOffButtonClicked(null);
				

	}
	
	private int GetLevelNumberWithinCurrentPack()
	{
		int[] kStartingLevel = new int[5]{1, 6, 11, 16, 21};
		int levelNumber = 0;
		int pack = PlayerPrefs.GetInt("LoadedPack");
		// Maps the loaded level back to its grid slot using the pack's first level. For pack 2
		// with LoadingLevel 12 and chapterNo 3: 3+(12-11)*4 = 7. Results above 20 wrap, so 23
		// becomes 3, and a pack outside 0 to 4 gives 0.
		if(pack >=0 && pack < 5)
		{
			// what was the original lvel selected in the pack 
			levelNumber = chapterNo + ((PlayerPrefs.GetInt("LoadingLevel") - kStartingLevel[pack])*4);
			if(levelNumber > 20)
			{
				levelNumber %= 20;	
			}
			
		}
		return levelNumber;
	}
	
	private string GetChapterName()
	{
		string chapterName = string.Empty;
		int pack = PlayerPrefs.GetInt("LoadedPack");
		// Any LoadedPack other than 1 to 4, including 0, is named BEGINNER.
		switch(pack)
		{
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
		
		return chapterName;
	}

	private void SettingsDemoFinished()
	{
		// Recording the demo stops Start from opening settings again. Going back from the
		// first-launch history [onChapters, onSettings] then lands on the carousel.
		PlayerPrefs.SetInt("SettingsDemoPlayed",1);
		PlayerPrefs.Save();
		BackButtonClicked();
	}
}
