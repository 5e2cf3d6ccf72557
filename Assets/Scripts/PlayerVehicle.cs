/*
 * Drives the player's vehicle from touch or tilt input. Each physics step reads a steering value
 * from an on-screen wheel or the accelerometer and a gas value from a slider. It ramps a static
 * speed from that gas and writes rotation and velocity onto the two front wheel rigid bodies.
 * Collisions with layers 11 and 12 bounce the body and, when fast enough and spaced apart, cost
 * one health point. Health selects one of seven damage sprites, and a change in health can
 * schedule an auto repair that swings a bar out and back before restoring a point.
 */
using UnityEngine;

public class PlayerVehicle : MonoBehaviour {
	public float forwardAcceleration = 450.0f;
	public float reverseAcceleration = 400.0f;
	public float maxForwardSpeed = 700.0f;
	public float maxReverseSpeed = 450.0f;
	
	public float startingY;
	public GameObject frontLeftWheel;
	public GameObject frontRightWheel;
	
	public GameObject frontLeftWheelSprite;
	public GameObject frontRightWheelSprite;
	
	public GameObject VehicleSprite;
	public GameObject autoRepairBar;
	public tk2dSprite cargoSprite;
	
	public float angleLimit = 180.0f;
	public float maxTurnAngle;
	
	public float steeringBounceBackSpeed = 100.0f;
	public float startingHealth;
	
	/// <summary>
	/// Minimum seconds between two health losses, so one crash that touches several times in quick
	/// succession costs a single point.
	/// </summary>
	float bufferTimeForNextHealthShrink = 0.5f;
	/// <summary>
	/// The repair bar moves at twice this many local units per second; autoRepairSwingLength is how
	/// far right it travels before turning back.
	/// </summary>
	float autoRepairSwingSpeed = 1.0f;
	public float autoRepairSwingLength;
	
	float health;
	bool VehicleMovementOn;
	
	// Sounds
	public AudioSource ignitionClip;
	public AudioSource engineClip;
	public AudioSource crashClip;
	public AudioSource levelCompleteSound;
	
	public float minimumDamageSpeed;
	float lastHealthShrinkTime = 0.0f;
	
	float gas;
	float turn;
	
	/// <summary>
	/// Multiplies the tilt sensitivity: with sensitivity 0.2 the factor is 1.4, so a sideways tilt
	/// reading of about 0.71 already gives full lock.
	/// </summary>
	private const float kTiltSensitivityScale = 7.0f;
	
	DrivingWheelControl steeringWheel;
	GasSliderControl slidingBar;
	GameObject smokeParticles;
	[HideInInspector]
	public GameObject animationObject;
	
	/// <summary>
	/// Static, so every instance shares it; AccelerateStuff integrates it and SetWheelTurnAndSpeed
	/// turns it into wheel velocity.
	/// </summary>
	public static float vehicleSpeed;
	public static Vector3 location;
	
	/// <summary>
	/// Keeps the inspector maximum so AccelerateStuff can rescale maxForwardSpeed by gas without
	/// losing the original cap.
	/// </summary>
	float clampedMaxForwardSpeed;
	float startingAutoRepairBarX;
	bool startAutoRepairSwinging;
	int autoRepairSwingDirection;
	
	float collisionEnterSpeed;
	
	bool engineIgnited;
	float ignitionStartTime;

	GameObject tempGO;
	
	bool isTiltControl;
	float tiltSensitivity;
	ScreenOrientation calibratedOrinetation;
	Vector3 calibratedAcceleration;
	float turnAngle;
	Vector3 turnAxis;
	bool toggleAccelerationSlider;
	
    /// <summary>
    /// Stored in PlayerPrefs as 1 or 0, so the flag survives between sessions.
    /// </summary>
    bool isCalibrated
    {
        get
        {
            return (PlayerPrefs.GetInt("isCalibrated") == 1);
        }
        set
        {
            PlayerPrefs.SetInt("isCalibrated", value ? 1 : 0);
        }
    }	
	
    /// <summary>
    /// Hides the on-screen wheel while tilt is active; if the wheel has not been found yet,
    /// FixedUpdate applies the same rule once it finds it.
    /// </summary>
    public bool TiltControl
    {
		get { return isTiltControl; }
		set
		{
            isTiltControl = value;
            if (steeringWheel)
            {
                steeringWheel.SetEnabled(!isTiltControl);
            }
		}
	}
	
    public float TiltSensitivity
    {
		get { return tiltSensitivity; }
		set
		{
			tiltSensitivity = value;
		}
	}
	
    /// <summary>
    /// Squared magnitude of the body's velocity, not vehicleSpeed, so any threshold compared
    /// against it must be squared too.
    /// </summary>
    public float ReturnVehicleSpeed()
    {
		return gameObject.rigidbody.velocity.sqrMagnitude;
	}
    
	// Use this for initialization
	void Start () {
		// Resets position height, velocity, health, sprite, speed cap and repair bar origin, then
		// loads control mode and tilt sensitivity from PlayerPrefs.
		transform.position = new Vector3(transform.position.x,startingY,transform.position.z);
		this.transform.rigidbody.velocity = new Vector3(0,0,0);
		
		VehicleMovementOn = true;
		
		health = startingHealth;
		lastHealthShrinkTime = 0.0f;
		VehicleSprite.GetComponent<tk2dSprite>().SetSprite("1");
		
		clampedMaxForwardSpeed = maxForwardSpeed;
		
		startingAutoRepairBarX = autoRepairBar.transform.localPosition.x;
		startAutoRepairSwinging = false;
		
		engineIgnited = false;
		
		autoRepairSwingDirection = 1;
        
        TiltControl = PlayerPrefs.GetString("ControlMode").Equals("Accelerometer");
    	TiltSensitivity = PlayerPrefs.GetFloat(SettingsControl.kAccelerometerSensitivityKey);

	}
	

	void Calibrate()
	{
        calibratedOrinetation = Screen.orientation;
        calibratedAcceleration = Input.acceleration;
        isCalibrated = true;
	}

	void FixedUpdate () {
		// Input and motion only run while movement is on and no animationObject is assigned;
		// location and the repair swing below still update regardless.
		if(VehicleMovementOn && animationObject == null)
		{
			// The wheel and the slider are looked up by name on each step until found, so they may
			// be created after this object starts.
			if (!steeringWheel)
			{
				tempGO = GameObject.Find("SteeringWheel");
				if (tempGO)
				{
					steeringWheel = tempGO.GetComponent<DrivingWheelControl>();
					steeringWheel.angleLimit = angleLimit;
					steeringWheel.bounceBackSpeed = steeringBounceBackSpeed;
					steeringWheel.SetEnabled(!isTiltControl);
				}
			}
			if (TiltControl)
            {
                // The cross product with (0,0,-1) is (-a.y, a.x, 0), so turnAngle ends up as
                // -Input.acceleration.x, a sideways tilt in g units rather than degrees.
                turnAxis = Vector3.Cross(Input.acceleration, new Vector3(0.0f, 0.0f ,-1.0f));
                turnAngle = Vector3.Dot(-Vector3.up, turnAxis);

                turnAngle = turnAngle > 180.0f ? turnAngle - 360.0f : turnAngle;
                turnAngle = turnAngle < -180.0f ? turnAngle + 360.0f : turnAngle;

                // Equals clamp(sensitivity × 7 × acceleration.x); for example sensitivity 0.5 and
                // acceleration.x 0.1 give a turn of 0.35.
                turn = Mathf.Clamp(tiltSensitivity * kTiltSensitivityScale * -turnAngle, -1.0f, 1.0f);
            }
            else if (steeringWheel)
			{
				turn = -steeringWheel.GetTurn();
			}
			
			if(slidingBar)
			{
				// Gas is read only on steps where the slider was already found; the step that
				// finds it keeps the previous gas value.
				gas = slidingBar.GetGas();
			}
			else
			{
				tempGO = GameObject.Find("SliderBar");
				if (tempGO)
				{
					slidingBar = tempGO.GetComponent<GasSliderControl>();
				}
			}

			// The first non-zero gas while the game runs at normal time starts the ignition and
			// engine sounds; engineIgnited is cleared only in Start.
			if (!engineIgnited && Mathf.Abs (gas) > 0.0001f && Time.timeScale > 0.5f)
			{
				engineIgnited = true;
				ignitionClip.Play();
				engineClip.Play();
				engineClip.pitch = 0.5f;
				ignitionStartTime = Time.time;
			}


			// ignitionStartTime begins at 0, so before any ignition this only blocks gas during
			// the first 0.75 s of game time.
			if (Time.time < ignitionStartTime + 0.75f)
			{
				// prevent gas until 750ms after ignition audio is played.
				gas = 0.0f;
			}
			
			// Speed is updated before the wheels so they move with this step's speed.
			AccelerateStuff();
			
			SetWheelTurnAndSpeed(frontLeftWheel,turn,gas);
			
			SetWheelTurnAndSpeed(frontRightWheel,turn,gas);
			
			// Both sprites take the left wheel's angle doubled, which exaggerates the visible
			// steering.
			float wheelAngle = frontLeftWheel.transform.localEulerAngles.y;
			frontLeftWheelSprite.transform.localEulerAngles = new Vector3(0,wheelAngle*2.0f,0);
			frontRightWheelSprite.transform.localEulerAngles = new Vector3(0,wheelAngle*2.0f,0);
			
			if (this.engineClip.isPlaying && Time.time > ignitionStartTime + 0.5f)
			{
				// Pitch runs from 0.5 at idle to 1.0 at full gas; reverse gas clamps to 0, leaving
				// the pitch at 0.5.
				this.engineClip.pitch = 0.5f + Mathf.Clamp01(gas) * 0.5f;	
			}
		}
		
		location = this.transform.position;
		
		// below segment is for auto repair animation
		if(startAutoRepairSwinging)
		{
			// When the bar passes back left of its start, the swing ends, the bar is hidden and
			// health rises by one, clamped to [-1,5]. Because SetHealth schedules another repair
			// while health is between 0.25 and 4.75, repairs chain, so 3 becomes 4 and then 5.
			autoRepairBar.transform.localPosition += new Vector3(Time.deltaTime * autoRepairSwingDirection * autoRepairSwingSpeed * 2,0,0);
			
			if(autoRepairBar.transform.localPosition.x > startingAutoRepairBarX + autoRepairSwingLength)
			{
				autoRepairBar.transform.localPosition = new Vector3(startingAutoRepairBarX + autoRepairSwingLength,autoRepairBar.transform.localPosition.y,autoRepairBar.transform.localPosition.z);
				autoRepairSwingDirection = -1;
			}
			if(autoRepairBar.transform.localPosition.x < startingAutoRepairBarX)
			{
				startAutoRepairSwinging = false;
				autoRepairBar.renderer.enabled = false;
				autoRepairSwingDirection = 1;
				SetHealth(Mathf.Clamp(health + 1,-1,5));
			}
		}
	}
	
	/// <summary>
	/// Positive gas adds forwardAcceleration × gas × dt, so gas 1 at dt 0.02 adds 9 per step. Gas
	/// above 0.25 also caps speed at that fraction of the stored maximum, so gas 0.5 gives 350; gas
	/// between 0 and 0.25 keeps the last cap.
	/// </summary>
	void AccelerateStuff()
	{
		// Reset to zero on each call, so SmoothDamp carries no velocity over from one step to the
		// next.
		float smoothDampVelocity = 0;
		
		if(gas > 0)
		{
			vehicleSpeed += Time.deltaTime * forwardAcceleration * gas;
			
			if(gas > 0.25f)
			{
				maxForwardSpeed = clampedMaxForwardSpeed * gas;
			}
			
		}
		else if(gas < 0)
		{
			vehicleSpeed += Time.deltaTime * reverseAcceleration * gas;
		}
		else
		{
			vehicleSpeed = Mathf.SmoothDamp(vehicleSpeed,0,ref smoothDampVelocity,Time.deltaTime * 8.0f);
		}
		
		vehicleSpeed = Mathf.Clamp(vehicleSpeed,-maxReverseSpeed,maxForwardSpeed);
		
		// When gas is near zero, speed is damped again after the clamp, so exactly zero gas is
		// damped twice in one step.
		if(Mathf.Abs(gas) < 0.1)
		{
			vehicleSpeed = Mathf.SmoothDamp(vehicleSpeed,0,ref smoothDampVelocity,Time.deltaTime * 8.0f);
		}
	}
	
	/// <summary>
	/// Only layers 11 and 12 react, and only while health is positive. The body's velocity is
	/// reversed and speed is zeroed, and a layer 12 body is stopped as well. Crash pitch rises with
	/// the excess over minimumDamageSpeed: an excess of 1 gives 0.75, and 2 or more gives 1.0.
	/// </summary>
	void OnCollisionEnter(Collision collision)
	{
		int colLayer = collision.gameObject.layer;
		if (colLayer == 11 || colLayer == 12)
		{
			if(health > 0)
			{
				rigidbody.velocity = -rigidbody.velocity;
				vehicleSpeed = 0.0f;
				
				if (colLayer == 12)
				{
					collision.collider.rigidbody.velocity = Vector3.zero;
				}
				
				collisionEnterSpeed = collision.relativeVelocity.magnitude;
				
				if(collisionEnterSpeed > minimumDamageSpeed && Time.time > (lastHealthShrinkTime + bufferTimeForNextHealthShrink))
				{
					health --;
					lastHealthShrinkTime = Time.time;
					
					SetVehicleSprite(health);
					
					if (! crashClip.isPlaying)
					{
						crashClip.pitch = 0.5f + 0.5f * Mathf.Clamp01(0.5f * (collisionEnterSpeed - minimumDamageSpeed));
						crashClip.Play();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Any contact that persists, whatever its layer, zeroes speed on every step of contact.
	/// </summary>
	void OnCollisionStay()
	{
		vehicleSpeed = 0.0f;
	}
	
	/// <summary>
	/// Refreshing the sprite can also schedule an auto repair or fade the engine; the overload
	/// below refreshes without changing health.
	/// </summary>
	public void SetHealth(float h)
	{
		health = h;
		SetVehicleSprite(h);
	}
	public void SetHealth()
	{	
        SetVehicleSprite(health);
	}
	
	
	public float GetHealth()
	{
		return health;
	}

	/// <summary>
	/// "none" hides the cargo renderer, and any other name shows it with that sprite; nothing
	/// happens if no cargo sprite is assigned.
	/// </summary>
	public void SetCargoSprite(string spriteName)
	{
		if (this.cargoSprite != null)
		{
			if (spriteName == "none")
			{
				this.cargoSprite.gameObject.renderer.enabled = false;
			}
			else 
			{
				this.cargoSprite.gameObject.renderer.enabled = true;
				this.cargoSprite.SetSprite(spriteName);
			}
		}
	}
	
	/// <summary>
	/// Above 4.75 gives "1", (3,4.75] "2", (2,3] "3", (1,2] "4", (0,1] "5", [-0.5,0] "6", and below
	/// -0.5 "7". Repair is scheduled for health strictly between 0.25 and 4.75, so at each whole
	/// value from 1 to 4.
	/// </summary>
	public void SetVehicleSprite(float health)
	{
		if(health > 4.75f)
		{
			VehicleSprite.GetComponent<tk2dSprite>().SetSprite("1");
		}
		else if(health > 3)
		{
			VehicleSprite.GetComponent<tk2dSprite>().SetSprite("2");	
		}
		else if(health > 2)
		{
			VehicleSprite.GetComponent<tk2dSprite>().SetSprite("3");	
		}
		else if(health > 1)
		{
			VehicleSprite.GetComponent<tk2dSprite>().SetSprite("4");	
		}
		else if(health > 0)
		{
			VehicleSprite.GetComponent<tk2dSprite>().SetSprite("5");	
		}
		else if (health < -0.5)
		{
			VehicleSprite.GetComponent<tk2dSprite>().SetSprite("7");	
		}
		else
		{
			VehicleSprite.GetComponent<tk2dSprite>().SetSprite("6");	
		}
		
		if(health < 4.75f && health >0.25f)
		{
			Invoke("InitiateAutoRepair",0.5f);
		}

		if(health < 0.5f)
		{
			FadeEngineSound();
		}
		
	}

	public void FadeEngineSound()
	{
		// Ignores time scale, so the fade to silence still completes while the game is paused.
		iTween.AudioTo(this.gameObject, iTween.Hash("audiosource", this.engineClip, "pitch", 0.5f, "volume", 0.0f, "time", 1.0f, "easetype", "linear", "ignoretimescale", true));
	}

	public void LevelCompleteSounds() 
	{
		FadeEngineSound();
	}

	public void PlayCheckPointReachedSound()
	{
		levelCompleteSound.Play();
	}

	public void LevelFailedSounds()
	{
		FadeEngineSound();
	}
	
	/// <summary>
	/// Requires AutoRepairOn and no swing in progress. The unlimited flag skips the count;
	/// otherwise one stored repair is spent and saved immediately, and with none left nothing
	/// happens.
	/// </summary>
	void InitiateAutoRepair()
	{
		if (!startAutoRepairSwinging && PlayerPrefs.GetInt("AutoRepairOn") == 1)
		{
			if(PlayerPrefs.GetInt("UnlimitedAutoRepair") == 1)
			{
				print("doing autoRepair");
				autoRepairBar.renderer.enabled = true;
				autoRepairSwingDirection = 1;
				startAutoRepairSwinging = true;
			}
			else if(PlayerPrefs.GetInt("AvailableAutoRepairs") > 0)
			{
				print("doing autoRepair");
				autoRepairBar.renderer.enabled = true;
				autoRepairSwingDirection = 1;
				startAutoRepairSwinging = true;
				PlayerPrefs.SetInt("AvailableAutoRepairs",PlayerPrefs.GetInt("AvailableAutoRepairs") - 1);
				PlayerPrefs.Save();
			}
		}
	}
	
	public void ToggleVehicleMovementOnState(bool state)
	{
		VehicleMovementOn = state;
	}
    
	void SetWheelTurnAndSpeed(GameObject wheel, float turn, float speed)
	{
		Vector3 localVelocity = wheel.transform.InverseTransformDirection( wheel.rigidbody.velocity);
		localVelocity = new Vector3(localVelocity.x , 0,localVelocity.z);
		wheel.rigidbody.velocity = wheel.transform.TransformDirection(localVelocity);

		wheel.transform.localRotation = Quaternion.Euler(new Vector3(0.0f , turn * maxTurnAngle,0.0f ));

        // localEulerAngles.y reads in [0,360), so values below 180 are capped at maxTurnAngle and
        // those above at 360 - maxTurnAngle; with a limit of 30, turn -1 reads 330, which stays.
        if (wheel.transform.localEulerAngles.y < 180.0f)
        {
            if (wheel.transform.localEulerAngles.y > maxTurnAngle)
            {
                wheel.transform.localEulerAngles = new Vector3(0.0f , maxTurnAngle,0.0f);
            }
        }
        else if (wheel.transform.localEulerAngles.y < 360.0f - maxTurnAngle)
        {
            wheel.transform.localEulerAngles = new Vector3(0.0f , 360.0f - maxTurnAngle,0.0f);
        }

        // The wheel's velocity lies along its local right axis: speed 700 at dt 0.02 gives 14
        // units per second.
        wheel.rigidbody.velocity = wheel.transform.right * vehicleSpeed * Time.deltaTime;
        
	}
}
