/*
 * Keeps the parent WayPointSystem disabled until this object first becomes visible to a camera,
 * then enables it for good.
 */
using UnityEngine;

public class WayPointSubject : MonoBehaviour {

	public WayPointSystem parentSystem;

	// Use this for initialization
	void Start () {
		parentSystem.enabled = false;
	}
	
	void OnBecameVisible()
	{
		parentSystem.enabled = true;
	}
}
