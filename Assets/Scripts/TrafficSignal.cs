/*
 * Cycles a light through red, green after delay seconds, yellow 3 s later, red 1 s later, and
 * green again after redLightTimer, each step scheduling the next with Invoke. For signal 1 of a
 * three-signal junction: green at 5 s, yellow at 8, red at 9, green at 24.
 */
using UnityEngine;

public class TrafficSignal : MonoBehaviour {
		tk2dSprite trafficLight;
		[HideInInspector]
		public int delay;
		[HideInInspector]
		public int redLightTimer;
	
	// Use this for initialization
	void Start () {
			this.enabled = true;
			trafficLight = this.gameObject.GetComponent<tk2dSprite>();
			trafficLight.SetSprite("Red");
			UpdateTrafficLight();
			Invoke("SetGreenLight",delay);
	}
		
		void SetGreenLight()
		{
			trafficLight.SetSprite("Green");
			UpdateTrafficLight();
			Invoke("SetYellowLight",3);
		}
		
		void SetYellowLight()
		{
			trafficLight.SetSprite("Yellow");
			UpdateTrafficLight();
			Invoke("SetRedLight",1);
		}
	
		void SetRedLight()
		{
			trafficLight.SetSprite("Red");
			UpdateTrafficLight();
			Invoke("SetGreenLight",redLightTimer);
		}
		
		void UpdateTrafficLight()
		{
			// Sprite id 0 puts the object on layer 0, and any other id puts it on layer 13.
			if(trafficLight.spriteId == 0)
			{
				trafficLight.gameObject.layer = 0;
			}
			else
			{
				trafficLight.gameObject.layer = 13;
			}
		}
}
