/*
 * Keeps this object above the object tagged PlayerVehicle on X and Z, leaving its height
 * unchanged. Start snaps to the vehicle if it exists; LateUpdate keeps searching until it appears,
 * then follows it inside the min/max bounds. Disable halts following until Start runs again.
 */
using UnityEngine;

[System.Serializable]
public class CameraMovement : MonoBehaviour
{
	private Transform target;
	public float maxX;
	public float minX;
	public float maxZ;
	public float minZ;
	public float movementSpeed = 3;

	private Transform thisTransform;
	private Vector3 lastFramePosition;
	private Vector3 targetPosition;
	private bool disableScript;

	private GameObject tempGO;
	
	//Get player vehicle. If it is null somehow we try to find it in late update. Movement clamped in X and Z axes
	public virtual void  Start (){ 
		thisTransform = gameObject.transform;
		tempGO = GameObject.FindGameObjectWithTag("PlayerVehicle");
		if(tempGO)
			target = tempGO.transform;
					
		if(target != null)
		{
			Vector3 startPosition = thisTransform.position;
			startPosition.x = target.transform.position.x;
			startPosition.z = target.transform.position.z;
			thisTransform.position = startPosition;
		}
		
		disableScript = false;
	}
	
	public virtual void  LateUpdate (){
		if(!disableScript)
		{
			if(target == null)
			{
				tempGO = GameObject.FindGameObjectWithTag("PlayerVehicle");
				if(tempGO)
					target = tempGO.transform;
			}
			else
			{
				targetPosition = new Vector3(target.position.x,thisTransform.position.y,target.position.z);
				
				// A gap over 3 units on either axis snaps straight to the target; smaller gaps
				// close at movementSpeed per second, e.g. speed 3 at 60 fps moves 0.05 units per
				// frame.
				if(Mathf.Abs(thisTransform.position.x-targetPosition.x)>3||Mathf.Abs(thisTransform.position.z-targetPosition.z)>3)
					thisTransform.position = targetPosition;
				else
					thisTransform.position = Vector3.MoveTowards(thisTransform.position,targetPosition,Time.deltaTime*movementSpeed);
				
				// Clamping after moving lets the bounds win, so the camera stops at the edge while
				// the vehicle drives beyond it.
				Vector3 clampedPosition = thisTransform.position;
				clampedPosition.x = Mathf.Clamp(clampedPosition.x, minX, maxX);
				clampedPosition.z = Mathf.Clamp(clampedPosition.z, minZ, maxZ);
				thisTransform.position = clampedPosition;
				
				lastFramePosition = thisTransform.position;
			}
		}
	}
	
	public virtual void  Disable (){
		disableScript = true;
	}

    public virtual void Main(){}
}
