using UnityEngine;

// Add this script as a component on the camera.
// Then set the touch sensitivity in the inspector, the lower it is the slower the look sensitivity.

[AddComponentMenu("Camera-Control/Touch Look")]

public class TouchLook : MonoBehaviour {
	
	public bool invertX;
	public bool invertY;
	public float sensitivityX = 5.0f;
	public float sensitivityY = 5.0f;
	
	void Start () {}

	void Update ()
	{
		//Get Touch Inputs
		if(Input.touches.Length > 0)
		{
			// Only the first touch is used, and only while it is moving.
			if(Input.touches[0].phase == TouchPhase.Moved)
			{
				Vector2 delta = Input.touches[0].deltaPosition;
				
				float orbitX = delta.x * sensitivityX * Time.deltaTime;
				// By default, dragging turns the view opposite to the drag. Setting invertX or
				// invertY follows the drag instead.
				orbitX = (invertX) ? orbitX : orbitX * -1;
				float orbitY = delta.y * sensitivityY * Time.deltaTime;
				orbitY = (invertY) ? orbitY : orbitY * -1;
				
				transform.localEulerAngles += new Vector3(orbitY,orbitX,0);
			}
		}
	}
}
