/*
 * Spins this object about its local Z axis at -30 degrees per second, independent of frame rate
 * through Time.deltaTime.
 */
using UnityEngine;

[System.Serializable]
public class LoadingScreenRotation : MonoBehaviour
{
	public virtual void  Start (){
	}
	
	public virtual void  Update (){
		Vector3 eulerAngles = gameObject.transform.localEulerAngles;
		eulerAngles.z = gameObject.transform.localEulerAngles.z + Time.deltaTime * -30;
		gameObject.transform.localEulerAngles = eulerAngles;
	}

    public virtual void Main() { }
}
