/*
 * Shows a three-page tutorial: driving controls, damage meter and stars. DisplayTutorial records
 * the page, shows only that page's objects, hides the arrow that would move past either end and
 * highlights the page indicator. Previous and Next step one page and do nothing at the ends.
 * Start, each enable and BeginTutorials all return to the first page.
 */
using UnityEngine;

public class Tutorials : MonoBehaviour {
	
	/// <summary>
	/// Page indicator sprite names, one for each page in order.
	/// </summary>
	private const string kPageControlHighlightFirst = "PageIndicator1";
	private const string kPageControlHighlightSecond = "PageIndicator2";
	private const string kPageControlHighlightThird = "PageIndicator3";

	private enum TutorialType
	{
		DrivingControls,
		DamageMeter,
		Stars,
	}
	
	public GameObject steeringWheel;
	public GameObject accelerometer;
	public GameObject damageMeter;
	public GameObject stars;
	public GameObject tutorialsGroup;
	public GameObject leftArrow;
	public GameObject rightArrow;
	public UISprite pageControl;
	
    private TutorialType currentState;

	// Use this for initialization
	void Start () 
	{
		Reset();
	}

	void OnEnable()
	{
		Reset();
	}

	void Reset()
	{
		DisplayTutorial(TutorialType.DrivingControls);
	}

	void PreviousTutorial()
	{
		switch(currentState)
		{
			case TutorialType.DrivingControls:
				break;
			case TutorialType.DamageMeter:
				DisplayTutorial(TutorialType.DrivingControls);
				break;
			case TutorialType.Stars:
				DisplayTutorial(TutorialType.DamageMeter);
				break;
		}
	}
	
	void NextTutorial()
	{
		switch(currentState)
		{
			case TutorialType.DrivingControls:
				DisplayTutorial(TutorialType.DamageMeter);
				break;
			case TutorialType.DamageMeter:
				DisplayTutorial(TutorialType.Stars);
				break;
			case TutorialType.Stars:
				break;
		}
	}

	void DisplayTutorial(TutorialType type)
	{
        currentState = type;
		switch (currentState)
		{
			case TutorialType.DrivingControls:
                // Uses the same saved control mode string as the vehicle, so the page shows either
                // the wheel graphic or the accelerometer graphic.
                bool fAccelerometer = PlayerPrefs.GetString("ControlMode").Equals("Accelerometer");
				NGUITools.SetActive(steeringWheel, !fAccelerometer);
				NGUITools.SetActive(accelerometer, fAccelerometer);
				NGUITools.SetActive(damageMeter, false);
				NGUITools.SetActive(stars,false);
				NGUITools.SetActive(leftArrow,false);
                NGUITools.SetActive(rightArrow, true);
				pageControl.spriteName = kPageControlHighlightFirst;
				break;
			case TutorialType.DamageMeter:
				NGUITools.SetActive(steeringWheel, false);
				NGUITools.SetActive(accelerometer,false);
				NGUITools.SetActive(damageMeter, true);
				NGUITools.SetActive(stars,false);
				NGUITools.SetActive(leftArrow,true);
				NGUITools.SetActive(rightArrow, true);
				pageControl.spriteName = kPageControlHighlightSecond;
				break;
			case TutorialType.Stars:
				NGUITools.SetActive(steeringWheel, false);
				NGUITools.SetActive(accelerometer,false);
				NGUITools.SetActive(damageMeter, false);
				NGUITools.SetActive(stars,true);
				NGUITools.SetActive(leftArrow,true);
				NGUITools.SetActive(rightArrow,false);
				pageControl.spriteName = kPageControlHighlightThird;
				break;
		}
	}

	/// <summary>
	/// Shows the group if one is assigned, then returns to the first page.
	/// </summary>
	public void BeginTutorials()
	{
		if (tutorialsGroup)
		{
			NGUITools.SetActive(tutorialsGroup, true);
		}
		Reset();
	}
	
	public void EndTutorials()
	{
		if (tutorialsGroup)
		{
			NGUITools.SetActive(tutorialsGroup, false);
		}
	}
}
