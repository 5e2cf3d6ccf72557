/*
 * Moves every subject forward at a fixed speed while turning it gradually toward its current
 * waypoint. When a subject comes within wayPointChangeDistance, it advances to the next waypoint.
 * After the last waypoint it returns to index 0, and with pingPong the shared waypoint array is
 * reversed in place, so the route runs backwards for all subjects.
 */
using UnityEngine;

public class WayPointSystem : MonoBehaviour {
	
	public Transform[] wayPointSubjects;
	public Transform[] wayPoints;
	
	public float subjectMovementSpeed;
	public float subjectTurnSpeed;
	public float wayPointChangeDistance;
	public bool pingPong;
	
	/// <summary>
	/// Per-subject target and index, parallel to wayPointSubjects.
	/// </summary>
	Transform[] currentWayPoint;
	
	int[] currentWayPointNumber;
	float sqrWayPointChangeDistance;
	
	Vector3 lookDirection;
	Transform tempTransform;
    
	// Use this for initialization
	void Start () {
		currentWayPointNumber = new int[wayPointSubjects.Length];
		currentWayPoint = new Transform[wayPointSubjects.Length];
		
		for (int i = 0; i < wayPointSubjects.Length; i++)
		{
			currentWayPointNumber[i] = 0;
			currentWayPoint[i] = wayPoints[currentWayPointNumber[i]];
		}
		
		// Squared once so Update can compare squared distances without a square root.
		sqrWayPointChangeDistance = wayPointChangeDistance * wayPointChangeDistance;
	}
	
	// Update is called once per frame
	void Update () {
		for (int i = 0; i < wayPointSubjects.Length; i++)
		{
			Transform wayPointSubject = wayPointSubjects[i];
			
			if(Vector3.SqrMagnitude(wayPointSubject.position - currentWayPoint[i].position) < sqrWayPointChangeDistance)
			{
				currentWayPointNumber[i] ++;
				
				if(currentWayPointNumber[i] >= wayPoints.Length)
				{
					currentWayPointNumber[i] = 0;

					// With A,B,C the array becomes C,B,A and index 0 targets C again; the subject
					// is already near C, so the next frame advances it to B.
					if(pingPong)
					{
						for (int j = 0; j < wayPoints.Length/2; j++)
						{
							tempTransform = wayPoints[j];
							wayPoints[j] = wayPoints[wayPoints.Length - j - 1];
							wayPoints[wayPoints.Length - j  -1] = tempTransform;
						}
					}
				}
				currentWayPoint[i] = wayPoints[currentWayPointNumber[i]];
			}
		
			// Subjects move along their facing rather than straight at the target, so the path
			// curves while they turn.
			wayPointSubject.position += wayPointSubject.forward * subjectMovementSpeed * Time.deltaTime;
			
			lookDirection = currentWayPoint[i].position - wayPointSubject.position; 
			
			// The blend factor is turnSpeed × dt, so a turn speed of 2 at dt 0.02 moves 4% of the
			// way toward facing the target each frame.
			wayPointSubject.rotation = Quaternion.Lerp(wayPointSubject.rotation,Quaternion.LookRotation(lookDirection),subjectTurnSpeed * Time.deltaTime);
		}
	}
	
	/// <summary>
	/// Draws each waypoint's switch radius in the editor.
	/// </summary>
	void OnDrawGizmos()
	{
		for(int i = 0; i < wayPoints.Length; i++)
		{
			Gizmos.DrawWireSphere(wayPoints[i].transform.position,wayPointChangeDistance);
		}
	}
}
