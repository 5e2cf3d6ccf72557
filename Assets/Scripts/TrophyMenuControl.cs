using UnityEngine;

/// <summary>
/// Two-page trophy view that slides between pages and loads its atlas only while enabled.
/// </summary>
public class TrophyMenuControl : MonoBehaviour {

// trophies upon which page will appear
	public Transform trophiesHolderTransform;
// background for these trophies
	public UISprite trophiesBackGround;
// the trophies itself
	public UISprite[] trophieSprites;
//the trophy special effect
	public UISprite[] trophieSpriteBGs;
	public UIPanel thisPanel;
	public GameObject leftArrowButton; // Arrow Buttons
	public GameObject rightArrowButton;
// Trophy Description
	public GameObject trophyMessage;
	public UILabel trophyMessageText;
	public UILabel trophyDescriptionText;
// aspect ration multiplier used to switch pages
	public float ScreenRatioMultiplier;
	public float movementSpeed;
	
	public GameObject secondSlide;
// the sprite atlas containing the sprites
	Object atlasObject;
	UIAtlas trophyAtlas;
// distance between the two trophy pages
	float slidingDistance;
	Vector3 targetPosition;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Eases toward targetPosition each frame; step is 0.02 * movementSpeed local units per
		// frame, so speed depends on frame rate.
		trophiesHolderTransform.localPosition = Vector3.MoveTowards(trophiesHolderTransform.localPosition, targetPosition, 0.02f * movementSpeed);
	}

// destroy the trophy page
	void BackButtonClicked()
	{
		GameObject.Destroy(this.gameObject);
	}

// called when the page is brought to view
	void OnEnable(){
		trophiesHolderTransform.localPosition = new Vector3(0, 0, 0);
		StartCoroutine("LoadAtlas");	
	}
	
	void LoadAtlas(){
// load the trophy atlas
		atlasObject = Resources.Load("Trophies/TrophyAtlas");
		trophyAtlas = (atlasObject as GameObject).GetComponent<UIAtlas>();
		trophiesBackGround.atlas = trophyAtlas;
// set the sprites
		for(int i = 0; i < trophieSprites.Length; i++){
			trophieSprites[i].atlas = trophyAtlas;
			trophieSprites[i].depth = 1;
			
			// A chapter counts as complete only when its progress equals exactly
			// kProgressAfterFinishingAllLevels; any other value, including a missing key (0), shows
			// it locked.
			if(PlayerPrefs.GetInt("Ch" + (i + 1) + "Progress") == GameManager.kProgressAfterFinishingAllLevels){
				trophieSpriteBGs[i].atlas = trophyAtlas;
				trophieSpriteBGs[i].enabled = true;
				trophieSpriteBGs[i].spriteName = "TROPHY_LIGHT";
			}
			else {
				trophieSpriteBGs[i].enabled = false;
				trophieSpriteBGs[i].spriteName = string.Empty;
			}
		}
		
		trophiesBackGround.spriteName = "TROPHY-BG";
		// These four lines assume at least four trophy sprites.
		trophieSprites[0].spriteName = (PlayerPrefs.GetInt("Ch1Progress") == GameManager.kProgressAfterFinishingAllLevels)? "SBD-n":"SBD-d";
		trophieSprites[1].spriteName = (PlayerPrefs.GetInt("Ch2Progress") == GameManager.kProgressAfterFinishingAllLevels)? "NYCD-N":"NYCD-D";
		trophieSprites[2].spriteName = (PlayerPrefs.GetInt("Ch3Progress") == GameManager.kProgressAfterFinishingAllLevels)? "911-N":"911-D";
		trophieSprites[3].spriteName = (PlayerPrefs.GetInt("Ch4Progress") == GameManager.kProgressAfterFinishingAllLevels)? "LAX-N":"LAX-D";
// reset the arrow buttons
		NGUITools.SetActive(leftArrowButton, false);
		NGUITools.SetActive(rightArrowButton, true);

//calculate sliding distance
		float screenRatio = (float)Screen.width / Screen.height;
		// 745 at a 1.5 aspect ratio; e.g. 16:9 (about 1.778) with a multiplier of 100 gives about
		// 772.8.
		slidingDistance =  745 + (screenRatio - 1.500f) * ScreenRatioMultiplier;
		
		secondSlide.transform.localPosition = new Vector3(slidingDistance, 0, 0);
		
		// Holder was just zeroed in OnEnable, so the page starts at rest on the first slide.
		targetPosition = trophiesHolderTransform.localPosition;
		thisPanel.Refresh();
	}
// free up resources once this trophy page is exited
	void OnDisable(){
		trophiesBackGround.atlas = null;
		for(int i = 0; i < trophieSprites.Length; i++){
			trophieSprites[i].atlas = null;
			trophieSpriteBGs[i].atlas = null;
		}
		
		// Unloads texture before material, since the texture is reached through the material.
		if(trophyAtlas)
			Resources.UnloadAsset(trophyAtlas.spriteMaterial.mainTexture);
		if(trophyAtlas)
			Resources.UnloadAsset(trophyAtlas.spriteMaterial);
		
		atlasObject = null;
		
		trophyAtlas = null;
	}
	
// on clicking right arrow
	void RightArrowClicked(GameObject button){
		
		
		NGUITools.SetActive(leftArrowButton, true);
		NGUITools.SetActive(rightArrowButton, false);
//	animation to slide the page to the left
		targetPosition = new Vector3(-slidingDistance, 0, 0);
	}

// on clicking left arrow similar operations as right arrow
	void LeftArrowClicked(GameObject button){
		NGUITools.SetActive(leftArrowButton, false);
		NGUITools.SetActive(rightArrowButton, true);
		targetPosition = new Vector3(0, 0, 0);
	}

// on clicking trophy show the trophy message if it is yet to be unlocked
	void TrophyClicked(GameObject trophy){
		// Trophy objects must be named by chapter number ("1".."4"); any other name makes
		// int.Parse throw.
		int chNumber = int.Parse(trophy.name);
		if(PlayerPrefs.GetInt("Ch" + chNumber + "Progress") != GameManager.kProgressAfterFinishingAllLevels){
			NGUITools.SetActive(trophyMessage, true);
			// Chapters outside 1..4 open the message with its previous text.
			switch(chNumber){
				case 1:
				trophyMessageText.text = "SCHOOL BUS DRIVER";
				trophyDescriptionText.text = "Complete all the SCHOOL BUS DRIVER\n levels to win this trophy.";
				break;
				case 2:
				trophyMessageText.text = "NYC CAB DRIVER";
				trophyDescriptionText.text = "Complete all the NYC CAB driver\n levels to win this trophy.";
				break;
				case 3:
				trophyMessageText.text = "911 RESCUE TEAM";
				trophyDescriptionText.text = "Complete all the 911 RESCUE team\n levels to win this trophy.";
				break;
				case 4:
				trophyMessageText.text = "LAX AIRPORT DRIVER";
				trophyDescriptionText.text = "Complete all the LAX AIRPORT driver\n levels to win this trophy.";
				break;
			}
		}
	}
	
	void TrophyOkButtonClicked(){
		NGUITools.SetActive(trophyMessage, false);
	}
	
}
