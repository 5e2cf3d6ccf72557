/*
 * In Awake, before the signals' Start reads them, it staggers each signal's first green by i × 5
 * seconds. It sets the red phase to 15 s for a three-signal junction and 20 s otherwise, then
 * disables itself.
 */
using UnityEngine;

public class TrafficJunction : MonoBehaviour {
		
		public TrafficSignal[] trafficSignals;
		
		// Use this for initialization
		void Awake () {
			for (int i = 0; i < trafficSignals.Length; i++)
			{
				if(trafficSignals.Length == 3)
				{
					trafficSignals[i].delay = i * 5;
					trafficSignals[i].redLightTimer = 15;
				}
				else
				{
					trafficSignals[i].delay = i * 5;
					trafficSignals[i].redLightTimer = 20;
				}
			}
			
			this.enabled = false;
		}
}
