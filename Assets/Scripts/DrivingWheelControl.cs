using UnityEngine;

[System.Serializable]
public class DrivingWheelControl : MonoBehaviour
{
	/*****************************
	Variables For Rotation Control
	*****************************/
	
	public GameObject backGround;	
	public float angleLimit;
	private float angle;
    private float driftAngle;
    private float previousAngle;
    private bool noPreviousTouch;
    		private float steeringAngle;
	public float bounceBackSpeed = 100;
	private Vector2 positionOfBG;
	private Vector2 touchPosition;
	public bool linearBounce;
	private Vector2 previousTouchPosition;
	private bool touched;
	private float screenWidth;
	private float screenHeight;
	private float previousSteeringAngle;	
	private int touchCount;
	private Vector3 displacement;
	private float shortestDistance;
	private float absDistance;
	private bool isTouched;
	private bool runOnce;
	
	//variables to lock a touch on the joystick once the joystick has been touched
	private bool touchStarted;
	private int touchFingerID;

	private bool isEnabled;
	
	private float turn;
	
	private float incomingTurn;

    public virtual void Awake()
    {
        isEnabled = true;
    }

    //Initialize variables
	public virtual void Start (){
        noPreviousTouch = true;
		driftAngle = 0f;
		angle = 0f;
		steeringAngle = 0f;
		linearBounce = true;
		UpdateBGPosition();
	}
	
	//Will do this in Update if not yet done so. Allows for changing resolution on the fly
	//for testing purposes
	public virtual void  UpdateBGPosition (){
		runOnce = true;
		// Half-extents of the touch box around the wheel centre: a third of the screen wide either
		// side and half the screen high, so 1920x1080 gives 640 by 540 pixels.
		screenWidth = Screen.width/3f;
		screenHeight = Screen.height/2f;
	}
	
	//Used by other scripts to enable or disable the joystick (eg. Disable when Pause Menu is up)
	public virtual void  SetEnabled ( bool state   ){
		isEnabled = state;
		
		
		backGround.SetActiveRecursively(isEnabled);
	}
	
	//Driving wheel controller will remain active as long as the wheel has not bounced back to the default position
	//This stops the driving wheel from flipping back the wheels when entering the paused momentarily as the wheel rotation is zeroed out
	//when paused (enter)
	
	public virtual void  Update (){
		if(runOnce)
		{
			runOnce = false;
			//Stores the screen position of the joystick since it is presumed to be stationary
			//This saves us from doing a transform every time we check if we touched the joystick
			positionOfBG = Camera.mainCamera.WorldToScreenPoint(backGround.transform.position);
		}
		
		if(isEnabled){
			
			touched = isGameObjectTouched(positionOfBG, screenWidth, screenHeight);

			//Check to make sure we are not in the deadzone (< 10 pixels on screen). In the deadzone we ignore the touch
            if (touched && Vector2.SqrMagnitude(positionOfBG - touchPosition) > 100 && Time.timeScale > 0.5f)
            {
                    //first touch on bar
                    if (noPreviousTouch)
                    {
                        previousTouchPosition = touchPosition;
                        noPreviousTouch = false;
                    }
                    else
                    {
                        // Atan2 takes (x, y), so 0 degrees points straight up and clockwise is
                        // positive.
                        angle = Mathf.Atan2(touchPosition.x - positionOfBG.x, touchPosition.y - positionOfBG.y) * Mathf.Rad2Deg;
                        previousAngle = Mathf.Atan2(previousTouchPosition.x - positionOfBG.x, previousTouchPosition.y - positionOfBG.y) * Mathf.Rad2Deg;
                        driftAngle = previousAngle - angle;
                        // Crossing straight down flips Atan2 between +180 and -180. A jump past
                        // 300 degrees is wrapped back, e.g. 170 - (-175) = 345 becomes -15.
                        if(driftAngle < -300f)
                        {
                            driftAngle = (previousAngle - angle + 360f) % 360f;
                        }
                        else if(driftAngle > 300f)
                        {
                            driftAngle = (previousAngle - angle - 360f) % 360f;
                        }
                        previousSteeringAngle = steeringAngle;

                        //Divide by 2 lower sensitivity
                        steeringAngle += driftAngle/2f;



                        steeringAngle = eulerAngleTreamtment(steeringAngle);
                        //check if steering angle is within the allowed range; else fallback to previous
                        if (steeringAngle <= angleLimit && steeringAngle >= -angleLimit)
                        {
                        }
                        else
                        {
                            steeringAngle = previousSteeringAngle;
                        }
                        

                        previousTouchPosition = touchPosition;
                    }
			}			
				
			else
			
			//Bounce back to original position if not touched
			{
				//Bounce back
				if(linearBounce)
				{
					if(steeringAngle>0)
					{
						steeringAngle -= (bounceBackSpeed*Time.deltaTime);
						steeringAngle = steeringAngle>=0?steeringAngle:0;
					}
					else if(steeringAngle<0)
					{
						steeringAngle += (bounceBackSpeed*Time.deltaTime);
						steeringAngle = steeringAngle<=0?steeringAngle:0;
					}
				}
				//Wii U method of bounce back
				else
				{
					// Shrinks by 10% per frame, so speed depends on frame rate, unlike the linear
					// branch which is per second.
					steeringAngle = steeringAngle*0.9f;
				}
				
				// Snaps to zero under 1 degree, since both bounce modes would otherwise leave a
				// tiny value for a long time.
				if(Mathf.Abs(steeringAngle)<1)
				{
					steeringAngle = 0;
				}
				
		        noPreviousTouch = true;
			}
			
			//Rotate the wheel. Where the player interacted with the wheel does not matter since we are only caring about how much the player swung the wheel
			backGround.transform.localRotation = Quaternion.Euler(0,0,steeringAngle) * Quaternion.Euler(0,0,steeringAngle);
		}
		
		//Disabled (Enter)
		else
		{
			//Approach 0 on the wheel
			turn += (incomingTurn-turn)*Time.deltaTime*3f;
			
			//Load Turn int our variables
			steeringAngle = turn*angleLimit;
			
	        //Set the rotation of the knob to be rotated by steeringangle pitch
	        backGround.transform.localRotation = Quaternion.Slerp
	        (
	        	backGround.transform.localRotation, //from my current rotation
	        	Quaternion.Euler(0,0,steeringAngle) * Quaternion.Euler(0,0,steeringAngle), //to my target rotation
	        	Time.deltaTime * 3f
	        );
		}	
	}
	
	
	/// <summary>
	/// Gives -1..1 while steeringAngle stays within the limits. A zero angleLimit divides by zero.
	/// </summary>
	public virtual float GetTurn (){
		return steeringAngle/angleLimit;
	}
	
	
	public virtual void  SetTurn ( float turn  ){
		incomingTurn = turn;
	}
	
	//eulerAngles truncate the value between 0 and 360. (355-2), but rotations go between -180 and 180. So we convert to the appropriate value
	public virtual float eulerAngleTreamtment ( float angle  ){
		if(angle>180)
		{
			angle = angle - 360;
		}
		else if(angle<-180)
		{
			angle = angle + 360;
		}
		return angle;
	}
	
	//Check for touch in certain area when given screen position and an object position and size
	//Takes in a position Vector3 object (converted to Vector2), and a size (Width and height of an object)
	//Returns isTouched boolean
	public virtual bool isGameObjectTouched ( Vector3 screenPosition  ,   float xSize  ,   float ySize  ){
		isTouched = false;
	    int i = 0;
	
	      // Once a finger begins in the box it is locked by fingerId, so other fingers cannot take
	      // the wheel. It counts as touching only while inside the box, but the lock holds until
	      // the finger ends or is cancelled.
	      if(touchStarted) {
	          // Find the touch which started this input, trace it to its current position and check 
	          // if it's within range of object position
	          for(i=0;i<Input.touchCount;++i)
	          {
	             if(touchFingerID == Input.touches[i].fingerId) 
	             {
	                displacement = Input.touches[i].position - (Vector2)screenPosition;
	                if((Mathf.Abs(displacement.x)<xSize)&&(Mathf.Abs(displacement.y)<ySize))
	                {
	                   touchPosition = Input.touches[i].position;
	                   isTouched = true;
	                }
	                if(Input.touches[i].phase == TouchPhase.Ended || Input.touches[i].phase == TouchPhase.Canceled)
	                   touchStarted = false;
	             }
	          }
	       } else {
	          // Find any touch in screen area
	          for(i=0;i<Input.touchCount;++i)
	          {
	             displacement = Input.touches[i].position - (Vector2)screenPosition;
	             // Only a touch that begins inside the box starts control; dragging in from
	             // outside does nothing.
	             if((Mathf.Abs(displacement.x)<xSize) && (Mathf.Abs(displacement.y)<ySize) && (Input.touches[i].phase == TouchPhase.Began))
	             {
	                touchPosition = Input.touches[i].position;
	                isTouched = true;
	                touchStarted = true;
	                touchFingerID = Input.touches[i].fingerId;
	                break;
	             }
	          }
	   }
	
	   return isTouched;
	}

    public virtual void Main() { }
}
