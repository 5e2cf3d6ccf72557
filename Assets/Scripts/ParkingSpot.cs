/*
 * Shows a hidden parking target and decides when the player vehicle counts as parked in it.
 * ToggleParkingSpot shows or hides the spot's meshes and collider and turns the checks on or off.
 * While the spot is on, trigger events from player-layer objects named PP1 to PP4 set or clear
 * four flags. Update counts the flags each frame. With at least three flags set and the vehicle
 * below the speed limit, parked becomes true; with fewer than three, parked becomes false.
 */
using UnityEngine;

public class ParkingSpot : MonoBehaviour {
	public bool parked;

	/// <summary>
	/// The vehicle must be almost stopped: a speed of 0.00005 passes, but 0.001 does not.
	/// </summary>
	private float maximumParkingSpeed = 0.0001f;
	private bool parkingSpotActive;
	/// <summary>
	/// Holds one flag per marker, at index marker number minus one (PP3 uses index 2). Start
	/// creates it, and ToggleParkingSpot(false) creates it again.
	/// </summary>
	private bool[] parkedPointsStates;
	private bool playerVehicleVelocityWithinLimit;
	private PlayerVehicle playerVehicle;
	private int count;
	private int i;
	private MeshRenderer[] meshes;
	
	/// <summary>
	/// The spot starts hidden and without collisions until ToggleParkingSpot(true) is called.
	/// </summary>
	void Awake() {
		parkingSpotActive = false;
		playerVehicleVelocityWithinLimit = false;
	
		MeshRenderer[] meshRenderers =
			gameObject.GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer mr in meshRenderers ) 
			mr.enabled = false;
		
		if(gameObject.collider != null) {
			gameObject.collider.enabled = false;
		}		
	}
	// Use this for initialization
	void Start () {
		parked = false;	
		parkedPointsStates = new bool[4];	
		parkedPointsStates[0] = false;
		parkedPointsStates[1] = false;
		parkedPointsStates[2] = false;
		parkedPointsStates[3] = false;
	}
	
	// Update is called once per frame
	void Update () {
		if(parkingSpotActive) {
			count = 0;
			if(playerVehicle == null)
			playerVehicle = GameObject.FindWithTag("PlayerVehicle").GetComponent <PlayerVehicle>();
			for (i = 0; i < 4; i++)
		    {			
		    	count = (parkedPointsStates[i])? (count + 1): count;
		    }

		    // Three of the four markers are enough. For example, PP1, PP2 and PP4 inside give a
		    // count of 3. If the count reaches 3 but the vehicle is still moving, parked keeps its
		    // earlier value.
		    if(count >= 3){
		    	if(playerVehicle.ReturnVehicleSpeed() < maximumParkingSpeed){
		            playerVehicleVelocityWithinLimit = true;
		        }
	    		else{
		            playerVehicleVelocityWithinLimit = false;
		        }
		        if(playerVehicleVelocityWithinLimit){
		            parked = true;
		        }
		    }
		    else{
		        parked = false;
			}
		} 
	}
	
	public void ToggleParkingSpot(bool state) {
	parkingSpotActive = state;

		meshes =
			gameObject.GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer mr in meshes) 
		{
			mr.enabled = state;
 			}
		if(gameObject.collider != null) {
			gameObject.collider.enabled = state;
		}
		// Turning the spot off clears the marker flags, so a later activation counts from zero.
		// The parked flag itself is left as it is.
		if(!state){
			parkedPointsStates = new bool[4];	
			parkedPointsStates[0] = false;
			parkedPointsStates[1] = false;
			parkedPointsStates[2] = false;
			parkedPointsStates[3] = false;
		}
	}
	
	void OnTriggerEnter(Collider col) {
	    // Layer 9 limits this to player objects. The name must be exactly PP1 to PP4; other names
	    // on that layer are ignored.
	    if (col.gameObject.layer == 9 /*Player Layer*/ ) {
	        for (i = 1; i <= 4; i++)
	        {			
	        	if(col.gameObject.name.Equals("PP" + i.ToString())){
					parkedPointsStates[i-1] = true;		
	        	}
	        }
	    }
	}
	
	void OnTriggerExit(Collider col) {
	    if (col.gameObject.layer == 9 /*Player Layer*/ ) {
	        for (i = 1; i <= 4; i++)
	        {			
	        	if(col.gameObject.name.Equals("PP" + i.ToString())){
					parkedPointsStates[i-1] = false;					
	        	}
	        }
	    }
	}
}
