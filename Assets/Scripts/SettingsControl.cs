/*
 * Runs the settings screen, which has three tabs: driving controls, tutorials and auto repair. It
 * stores choices in PlayerPrefs under "ControlMode" and the sensitivity key. UpdateDrivingControls
 * rebuilds the driving panel from the saved mode, and both the tilt and the steering choices lead
 * back to it. Sensitivity changes go to the tagged player vehicle right away, and the chosen mode
 * is applied to the vehicle when the screen is disabled. When IsDemo is set,
 * UpdateControlsForDemoState unlocks the tabs step by step: first the control choice, then
 * tutorials, then everything in CompleteDemo.
 */
using UnityEngine;

public class SettingsControl : MonoBehaviour {
	private enum Settings {
        DrivingControls,
        Tutorials,
        AutoRepair,
    };

    private enum DemoState {
        ChooseDrivingControl,
        DisplayTutorials,
        Complete,
    };
	
	public UIPushButton controlsButton;
	public UIPushButton tutorialsButton;
    public UIPushButton autoRepairButton;
    public GameObject drivingControls;
    public GameObject topRightButtonsOffset;
    public GameObject tutorialControls;
	public GameObject autoRepairControls;
	public UISlider sensitivitySlider;
	
	public GameObject steeringWheelLeft;
	public GameObject steeringWheelRight;
	public GameObject steeringWheelControls;
	public GameObject tiltControls;
	public GameObject flipSteeringChecked;
	public GameObject flipSteeringUnchecked;
    public GameObject autoRepairTarget;
	
	public BoxCollider slider;
	public BoxCollider sliderThumb;
	public BoxCollider sliderResetButton;
    public GameObject BackButtonGroup;
    public GameObject CloseButton;
	
	/// <summary>
	/// If this key is missing, PlayerPrefs.GetFloat returns 0. Intialize treats any value of 0 or
	/// less as unset and uses the default.
	/// </summary>
	public const string kAccelerometerSensitivityKey = "AccelSensitivity";
	private const float kAccelerometerDefaultSensitivity = 0.6f;

    public GameObject demoCompletionDelegate;
	
	/// <summary>
	/// Mirrors the saved mode: true for "LeftHanded", false for "RightHanded".
	/// UpdateDrivingControls sets it again from PlayerPrefs.
	/// </summary>
	private bool steeringFlipped = false;
    /// <summary>
    /// Static, so it is shared by every SettingsControl. It is cleared only in CompleteDemo.
    /// </summary>
    public static bool IsDemo { get; set; }
	
	// Use this for initialization
    void OnEnable() {
		StartCoroutine("Intialize");
	}
	
	/// <summary>
	/// Runs each time the screen is enabled. It opens the driving tab and then loads the
	/// sensitivity into the slider. A missing or non-positive value is replaced by 0.6 and saved,
	/// so the first open writes the default.
	/// </summary>
	void Intialize() {
        steeringFlipped = false;
        ShowDrivingControls();
		
		float acclSensi = PlayerPrefs.GetFloat(kAccelerometerSensitivityKey);
		if(acclSensi <= 0) {
			acclSensi = kAccelerometerDefaultSensitivity;
			PlayerPrefs.SetFloat(kAccelerometerSensitivityKey, acclSensi);
			PlayerPrefs.Save();
		}
		sensitivitySlider.sliderValue = acclSensi;

        if (IsDemo) {
            UpdateControlsForDemoState(DemoState.ChooseDrivingControl);
        }
	}
	
	/// <summary>
	/// TiltControl becomes true only when the saved mode is exactly "Accelerometer". Both handed
	/// modes and an unset mode select the steering wheel. If no tagged vehicle exists, nothing is
	/// applied.
	/// </summary>
	void OnDisable() {
		GameObject player = GameObject.FindGameObjectWithTag("PlayerVehicle");
		if(player) {
			PlayerVehicle controller = player.GetComponent<PlayerVehicle>();
			controller.TiltControl = PlayerPrefs.GetString("ControlMode").Equals("Accelerometer");
		}
	}

    /// <summary>
    /// Exactly one tab button is pushed and exactly one panel is active, both chosen by the same
    /// enum value.
    /// </summary>
    void UpdateControls(Settings forSetting) {
        controlsButton.Push(forSetting == Settings.DrivingControls);
        tutorialsButton.Push(forSetting == Settings.Tutorials);
        autoRepairButton.Push(forSetting == Settings.AutoRepair);

        NGUITools.SetActive(drivingControls, forSetting == Settings.DrivingControls);
        NGUITools.SetActive(tutorialControls, forSetting == Settings.Tutorials);
        NGUITools.SetActive(autoRepairControls, forSetting == Settings.AutoRepair);
    }
	
	void ShowDrivingControls() {
        AddFlurryLog("Open Setting Controls");
        UpdateControls(Settings.DrivingControls);
		UpdateDrivingControls();
		
		// The root panel is refreshed after the child panels change, so the new layout is drawn.
		topRightButtonsOffset.transform.root.gameObject.GetComponent<UIPanel>().Refresh();
	}

    void ShowTutorials() {
		topRightButtonsOffset.transform.root.gameObject.GetComponent<UIPanel>().Refresh();
        AddFlurryLog("Open Settings Turorial");
        UpdateControls(Settings.Tutorials);
    }
    void ShowAutoRepairControls() {
        AddFlurryLog("Open Settings Auto Repair");
        UpdateControls(Settings.AutoRepair);
        if (autoRepairTarget) {
            // RequireReceiver makes Unity report an error if no script on the target handles the
            // message.
            autoRepairTarget.SendMessage("AutoRepairSettingDelegate", SendMessageOptions.RequireReceiver);
        }
        topRightButtonsOffset.transform.root.gameObject.GetComponent<UIPanel>().Refresh();
    }
	
	/// <summary>
	/// Does nothing in tilt mode. Otherwise it toggles the side and saves it: "RightHanded" (false)
	/// becomes true, which is saved as "LeftHanded". An unset mode is not "Accelerometer", so it
	/// flips as well.
	/// </summary>
	void FlipSteering() {
        string controlMode = PlayerPrefs.GetString("ControlMode");
		if(!controlMode.Equals("Accelerometer")) {
			steeringFlipped = !steeringFlipped;
			controlMode = steeringFlipped ? "LeftHanded" : "RightHanded";
			PlayerPrefs.SetString("ControlMode", controlMode);
			PlayerPrefs.Save();
			UpdateDrivingControls();
		}
	}
	
	/// <summary>
	/// The first choice of the wheel marks its tutorial as displayed. A tilt tutorial left at
	/// eSettingsChanged is reset to eNotDisplayed. In demo mode the close button is then enabled
	/// and drawn white.
	/// </summary>
	void UseSteeringWheel() {
		string controlMode = steeringFlipped ? "LeftHanded" : "RightHanded";
		GameManager.TutorialDisplayState tutorialDisplayState = (GameManager.TutorialDisplayState)PlayerPrefs.GetInt("SteeringTutorialDisplay", (int)GameManager.TutorialDisplayState.eNotDisplayed);
		if (tutorialDisplayState == GameManager.TutorialDisplayState.eNotDisplayed)
		{
			PlayerPrefs.SetInt("SteeringTutorialDisplay", (int)GameManager.TutorialDisplayState.eDisplayed);
		}
		tutorialDisplayState = (GameManager.TutorialDisplayState)PlayerPrefs.GetInt("TiltTutorialDisplay", (int)GameManager.TutorialDisplayState.eNotDisplayed);
		if (tutorialDisplayState == GameManager.TutorialDisplayState.eSettingsChanged)
		{
			PlayerPrefs.SetInt("TiltTutorialDisplay", (int)GameManager.TutorialDisplayState.eNotDisplayed);
		}
		PlayerPrefs.SetString("ControlMode", controlMode);
        PlayerPrefs.Save();
        AddFlurryLog("Select Touch Controls"); 
        UpdateDrivingControls();

        if (IsDemo) {
            UpdateControlsForDemoState(DemoState.DisplayTutorials);
            if (CloseButton) {
                CloseButton.collider.enabled = true;
                CloseButton.GetComponentInChildren<UISprite>().color = Color.white;
            }
        }
	}
	
	/// <summary>
	/// Mirrors UseSteeringWheel with the tutorial keys swapped, and always saves "Accelerometer".
	/// </summary>
	void UseAccelerometer() {
		GameManager.TutorialDisplayState tutorialDisplayState = (GameManager.TutorialDisplayState)PlayerPrefs.GetInt("TiltTutorialDisplay", (int)GameManager.TutorialDisplayState.eNotDisplayed);
		if (tutorialDisplayState == GameManager.TutorialDisplayState.eNotDisplayed)
		{
			PlayerPrefs.SetInt("TiltTutorialDisplay", (int)GameManager.TutorialDisplayState.eDisplayed);
		}
		tutorialDisplayState = (GameManager.TutorialDisplayState)PlayerPrefs.GetInt("SteeringTutorialDisplay", (int)GameManager.TutorialDisplayState.eNotDisplayed);
		if (tutorialDisplayState == GameManager.TutorialDisplayState.eSettingsChanged)
		{
			PlayerPrefs.SetInt("SteeringTutorialDisplay", (int)GameManager.TutorialDisplayState.eNotDisplayed);
		}
		PlayerPrefs.SetString("ControlMode", "Accelerometer");
		PlayerPrefs.Save();
        AddFlurryLog("Select Tilt Controls");
        UpdateDrivingControls();

        if (IsDemo) {
            UpdateControlsForDemoState(DemoState.DisplayTutorials);
            if (CloseButton) {
                CloseButton.collider.enabled = true;
                CloseButton.GetComponentInChildren<UISprite>().color = Color.white;
            }
        }
	}
	
	/// <summary>
	/// Clamps the slider value to the range 0.3 to 0.9. A value of 0.1 is stored as 0.3, 0.95 is
	/// stored as 0.9, and 0.5 is kept. The value is saved and given to the vehicle if one exists.
	/// </summary>
	void UpdateAccelerometerSensitivity() {
		float acclSensi = sensitivitySlider.sliderValue;
		if(acclSensi <= 0.3) {
			acclSensi = 0.3f;
		}
		if(acclSensi >= 0.9) {
			acclSensi = 0.9f;
		}
		PlayerPrefs.SetFloat(kAccelerometerSensitivityKey, acclSensi);
		PlayerPrefs.Save();
		
		GameObject player = GameObject.FindGameObjectWithTag("PlayerVehicle");
		if(player) {
			PlayerVehicle controller = player.GetComponent<PlayerVehicle>();
			controller.TiltSensitivity = acclSensi;
		}
	}
	
	/// <summary>
	/// Writes only when the stored value differs from 0.6. Moving the slider here is what puts it
	/// back to the default.
	/// </summary>
	void ResetAccelerometerSensitivity() {
		float acclSensi = PlayerPrefs.GetFloat(kAccelerometerSensitivityKey);
		if(acclSensi != kAccelerometerDefaultSensitivity) {
			acclSensi = kAccelerometerDefaultSensitivity;
			PlayerPrefs.SetFloat(kAccelerometerSensitivityKey, acclSensi);
			PlayerPrefs.Save();
			sensitivitySlider.sliderValue = acclSensi;
		}
	}
	
	/// <summary>
	/// Only "Accelerometer", "RightHanded" and "LeftHanded" are handled. Any other string,
	/// including an unset mode, leaves the panel as it is. The sensitivity slider and reset button
	/// take input only in tilt mode. Every message uses DontRequireReceiver, so children that don't
	/// handle it are skipped.
	/// </summary>
	void UpdateDrivingControls() {
		string controlMode = PlayerPrefs.GetString("ControlMode");
        print("UpdateDrivingControls-drivingMode: " + controlMode + "\n");
		if(controlMode.Equals("Accelerometer")) {
			slider.enabled = true;
			sliderThumb.enabled = true;
			sliderResetButton.enabled = true;
			
			tiltControls.BroadcastMessage("Enable", SendMessageOptions.DontRequireReceiver);
			steeringWheelControls.BroadcastMessage("Disable", SendMessageOptions.DontRequireReceiver);

            tiltControls.BroadcastMessage("isEnabled", true, SendMessageOptions.DontRequireReceiver);
            steeringWheelControls.BroadcastMessage("isEnabled", false, SendMessageOptions.DontRequireReceiver);
		}
		else if(controlMode.Equals("RightHanded")) {
			slider.enabled = false;
			sliderThumb.enabled = false;
			sliderResetButton.enabled = false;
			
			tiltControls.BroadcastMessage("Disable", SendMessageOptions.DontRequireReceiver);
			steeringWheelControls.BroadcastMessage("Enable", SendMessageOptions.DontRequireReceiver);

            tiltControls.BroadcastMessage("isEnabled", false, SendMessageOptions.DontRequireReceiver);
            steeringWheelControls.BroadcastMessage("isEnabled", true, SendMessageOptions.DontRequireReceiver);

			steeringFlipped = false;
			NGUITools.SetActive(steeringWheelLeft, false);
			NGUITools.SetActive(steeringWheelRight, true);
			NGUITools.SetActive(flipSteeringChecked, false);
			NGUITools.SetActive(flipSteeringUnchecked, true);
		}
		else if(controlMode.Equals("LeftHanded")) {
			slider.enabled = false;
			sliderThumb.enabled = false;
			sliderResetButton.enabled = false;
			
			tiltControls.BroadcastMessage("Disable", SendMessageOptions.DontRequireReceiver);
			steeringWheelControls.BroadcastMessage("Enable", SendMessageOptions.DontRequireReceiver);

            tiltControls.BroadcastMessage("isEnabled", false, SendMessageOptions.DontRequireReceiver);
            steeringWheelControls.BroadcastMessage("isEnabled", true, SendMessageOptions.DontRequireReceiver);
			
			steeringFlipped = true;
			NGUITools.SetActive(steeringWheelLeft, true);
			NGUITools.SetActive(steeringWheelRight, false);
			NGUITools.SetActive(flipSteeringChecked, true);
			NGUITools.SetActive(flipSteeringUnchecked, false);
		}
	}

    /// <summary>
    /// Moves through three demo steps. ChooseDrivingControl allows only the controls tab, hides the
    /// back buttons and shows the close button. DisplayTutorials unlocks the tutorials tab and
    /// opens it. Complete unlocks all tabs, brings back the back buttons and hides the close
    /// button.
    /// </summary>
    void UpdateControlsForDemoState(DemoState state) {
        if (!IsDemo)
            return;

        switch (state) {
            case DemoState.ChooseDrivingControl:
                NGUITools.SetActive(BackButtonGroup, false);
                if (CloseButton) {
                    NGUITools.SetActive(CloseButton, true);
                }
                // Shows tilt as the selected choice before the player picks one.
                tiltControls.BroadcastMessage("Enable", SendMessageOptions.DontRequireReceiver);
                steeringWheelControls.BroadcastMessage("Disable", SendMessageOptions.DontRequireReceiver);
                controlsButton.collider.enabled = true;
                tutorialsButton.collider.enabled = false;
                autoRepairButton.collider.enabled = false;
                break;
            case DemoState.DisplayTutorials:
                controlsButton.collider.enabled = true;
                tutorialsButton.collider.enabled = true;
                autoRepairButton.collider.enabled = false;
                ShowTutorials();
                break;
            case DemoState.Complete:
				controlsButton.collider.enabled = true;
				tutorialsButton.collider.enabled = true;
                autoRepairButton.collider.enabled = true;
                NGUITools.SetActive(BackButtonGroup, true);
                if (CloseButton) {
                    NGUITools.SetActive(CloseButton, false);
                }
                break;
        }
    }

    /// <summary>
    /// A missing or zero "SettingsDemoPlayed" moves the top-right buttons to z = -100. This method
    /// does not write that key. IsDemo is cleared only after the Complete step, because
    /// UpdateControlsForDemoState returns early when IsDemo is false.
    /// </summary>
    void CompleteDemo() {
        bool firstTimeAccessed = PlayerPrefs.GetInt("SettingsDemoPlayed", 0) == 0;
        if (firstTimeAccessed) {
            topRightButtonsOffset.transform.localPosition = new Vector3(0, 0, -100);
        }
		topRightButtonsOffset.transform.root.gameObject.GetComponent<UIPanel>().Refresh();
        UpdateControlsForDemoState(DemoState.Complete);
        IsDemo = false;

        if (demoCompletionDelegate) {
            demoCompletionDelegate.SendMessage("SettingsDemoFinished", SendMessageOptions.RequireReceiver);
        }
    }

    /// <summary>
    /// If AdAndIAPManager.manager is absent, the log text is dropped.
    /// </summary>
    void AddFlurryLog(string log) {
        if (AdAndIAPManager.manager) {
            AdAndIAPManager.manager.AddFlurryLog(log);
        }
    }
    
}
