/*
 * Walks its object in a straight line at height 0.1 from a start point to an end point at 0.3
 * units per second using iTween. It plays the child animated sprite while moving and destroys the
 * object on arrival. Positions must be set through SetStartAndEndPositionsAndStartOff, which also
 * starts the tween.
 */
using UnityEngine;

public class TweenObject : MonoBehaviour {
		
		Vector3 startPosition;
		Vector3 endPosition;
	
	// Use this for initialization
	void Start () {
	
	}
	
	public void PlayTween()
	{
		gameObject.GetComponentInChildren<tk2dAnimatedSprite>().Play();
		gameObject.transform.position = startPosition;
		// iTween calls DestroyObject by name on this object when the move completes.
		iTween.MoveTo(this.gameObject,iTween.Hash("position",endPosition,"speed",0.3f, "looktarget",startPosition, "easetype","linear","oncomplete","DestroyObject"));
	}
	
	void DestroyObject()
	{
		Destroy(this.gameObject);
	}
	
	public void SetStartAndEndPositionsAndStartOff(Vector3 start, Vector3 end)
	{
		// Height is forced to 0.1 on both ends, whatever y the caller passes.
		this.startPosition = new Vector3(start.x,0.1f,start.z);
		this.endPosition = new Vector3(end.x,0.1f,end.z);
		PlayTween();
	}
}
