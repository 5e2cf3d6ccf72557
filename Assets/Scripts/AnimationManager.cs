using UnityEngine;

/// <summary>
/// Holds where an animation walks, for SchoolKidAnimation to fetch once StartSpawn is called.
/// </summary>
public class AnimationManager : MonoBehaviour {
	public bool fetchData;
	public Vector3 startPosition;
	public Vector3 endPosition;
	public bool toVehicle;
	
	public void StartSpawn(Vector3 start, Vector3 end, bool toVehicle) {
		startPosition = start;
		endPosition = end;
		this.toVehicle = toVehicle;
		fetchData = true;
	}
}
