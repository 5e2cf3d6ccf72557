using UnityEngine;

[System.Serializable]
public class GasSliderControl : MonoBehaviour
{
	//World coordinates obtained from ScreenToWorldPoint which are not transformed
	private Vector3 hitPoint;
	private Vector3 transformPoint;

	public Transform sliderButtonTransform;
	private bool touched;
	private Vector2 touchPosition;
	private float velocity;
	private float screenSliderWidth;
	private float screenSliderHeight;
	private Transform thisTransform;
	
	private int touchCount;
	private Vector3 displacement;
	private float shortestDistance;
	private float absDistance;
	private bool isTouched;
	private Vector3 objectPosOnScreen;
	private bool runOnce;
	
	//To latch onto a finger once we've found one over the object
	private bool touchStarted;
	private int touchFingerID;
	
	//Initialize variables
	public virtual void  Start (){
		touchStarted = false;
		touched = false;
		thisTransform = transform;
		UpdateBGPosition();
	}
	
	public virtual void  UpdateBGPosition (){
		runOnce = true;
	}

	public virtual void  Update (){
		
		//Do initialization once
		if(runOnce)
		{
			runOnce = false;
			objectPosOnScreen = Camera.mainCamera.WorldToScreenPoint(thisTransform.position);
			// Touch half-extents: one eighth of the screen width and 35% of its height around the
			// slider centre.
			screenSliderWidth = Screen.width*0.125f;
			screenSliderHeight = Screen.height*0.35f;
		}
		
		//If touched with the Knob in bounds, change the knob position to the point that it was touched
		if(isGameObjectTouched(objectPosOnScreen,screenSliderWidth,screenSliderHeight) && Time.timeScale > 0.5f)
		{
			//inverse transformpoint took into account that the position is local to the slider and not on the screen
			//it essentially does an inverse transformation into data that is handleable if we are searching locally&relatively
			transformPoint = thisTransform.InverseTransformPoint(hitPoint);
			
			//Clamp to nearest position
			transformPoint.y = Mathf.Clamp(transformPoint.y, -275, 275);
			Vector3 buttonPosition = sliderButtonTransform.localPosition;
			buttonPosition.y = transformPoint.y;
			sliderButtonTransform.localPosition = buttonPosition;
			touched = true;
		}
		
		//If not touched, change the knob's position to its original position
		else
		{
			//Smoothly transition back into the 0 position
			Vector3 buttonPosition = sliderButtonTransform.localPosition;
			// Eases toward a rest point of -100 at rate 7 per second, e.g. from 100 it moves by
			// 200*7*dt each frame.
			buttonPosition.y = sliderButtonTransform.localPosition.y + (-sliderButtonTransform.localPosition.y-100) * Time.deltaTime * 7f;
			sliderButtonTransform.localPosition = buttonPosition;
			touched = false;
		}
	}
	
	public virtual float GetGas (){
		// Rest is at y = -100. Above it the value is scaled by 375, so the 275 top gives 1; below
		// it by 175, so the -275 bottom gives -1. It returns 0 when not touched.
		return (touched?(((sliderButtonTransform.localPosition.y + 100)<=0)?(sliderButtonTransform.localPosition.y + 100)/175:(sliderButtonTransform.localPosition.y + 100)/375):(0));
	}

	
	//Check for touch in certain area when given screen position and an object position and size
	//Takes in a position Vector3 object (converted to Vector2), and a size (Width and height of an object)
	//Returns isTouched boolean
	public virtual bool isGameObjectTouched ( Vector3 screenPosition  ,   float xSize  ,   float ySize  ){
		isTouched = false;
	    int i = 0;
	
	      if(touchStarted) {
	          // Find the touch which started this input, trace it to its current position and check 
	          // if it's within range of object position
	          for(i=0;i<Input.touchCount;++i)
	          {
	             if(touchFingerID == Input.touches[i].fingerId) {
	                displacement = Input.touches[i].position - (Vector2)screenPosition;
	                //IF we quick slide off the slider then we should still register and take the first value out of it
	                //such that will our hitPoint will remain static
	                if(Mathf.Abs(displacement.x)<xSize)
	                {
	                   hitPoint = Camera.mainCamera.ScreenToWorldPoint(Input.touches[i].position);
	                   isTouched = true;
	                }
	                // The lock is released on Ended or Canceled; the release frame itself still
	                // counts as a touch.
	                if(Input.touches[i].phase == TouchPhase.Ended || Input.touches[i].phase == TouchPhase.Canceled)
	                   touchStarted = false;
	             }
	          }
	       } else {
	          // Find any touch in sliding area
	          for(i=0;i<Input.touchCount;++i)
	          {
	             displacement = Input.touches[i].position - (Vector2)screenPosition;
	             if((Mathf.Abs(displacement.x)<xSize) && (Mathf.Abs(displacement.y)<ySize) && (Input.touches[i].phase == TouchPhase.Began))
	             {
	                hitPoint = Camera.mainCamera.ScreenToWorldPoint(Input.touches[i].position);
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
