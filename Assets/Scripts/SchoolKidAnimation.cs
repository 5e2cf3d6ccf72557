/*
 * Waits until the child AnimationManager sets fetchData, then spawns noOfKidsToSpawn kid prefabs,
 * one every kidSpawnInterval seconds. Each kid is tweened from the manager's start position to its
 * end position. Once all have spawned, this object destroys itself after a delay that depends on
 * the direction.
 */
using UnityEngine;

public class SchoolKidAnimation : MonoBehaviour {
	public GameObject schoolKidPrefab;
	public float kidSpawnInterval;
	
	public int noOfKidsToSpawn;
	
	bool spawn;
	
	int kidsCount;
	
	Vector3 startPosition;
	Vector3 endPosition;
	
	float lastSpawnTime;
	
	GameObject schoolKid;
	
	AnimationManager animationManager;
	
	// Use this for initialization
	void Start () {
		spawn = false;	
		
		animationManager = gameObject.GetComponentInChildren<AnimationManager>();
		
		lastSpawnTime = 0;
		
		kidsCount = 0;
	}
	
	// Update is called once per frame
	void Update () {
		// Positions are re-read on every frame that fetchData is true; spawn stays true once it
		// has been set.
		if(animationManager.fetchData)
		{
			spawn = true;
			
			startPosition = animationManager.startPosition;
			endPosition = animationManager.endPosition;
		}
		
		if(spawn)
		{
			if(kidsCount < noOfKidsToSpawn)
			{
				// lastSpawnTime starts at 0, so the first kid appears as soon as game time exceeds
				// one interval.
				if(Time.time > (lastSpawnTime + kidSpawnInterval))
				{
					schoolKid = (GameObject)Instantiate(schoolKidPrefab, startPosition, Quaternion.identity);
					
					schoolKid.GetComponentInChildren<TweenObject>().SetStartAndEndPositionsAndStartOff(startPosition,endPosition);
					
					lastSpawnTime = Time.time;
					
					kidsCount ++;
				}
			}
			else
			{
				if(animationManager.toVehicle)
				{
					// if opposite direction
					Destroy(gameObject, Vector3.Distance(startPosition,endPosition)/(0.3f));
				}
				else
				{
					//if generate direction
					Destroy(gameObject,0.5f);
				}
				
				
			}
			
		}
		
	}
}
