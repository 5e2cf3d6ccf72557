using UnityEngine;

/// <summary>
/// Keeps as many of its AI cars active as the level asks for; the rest stay inactive.
/// </summary>
public class AICarManager : MonoBehaviour {
	public GameObject[] aiCars;
	
	int carCount;
	
	public int aiCarCount {
		get {
			return carCount;
		}
		set {
			carCount = value;
			for(int i = 0; i < aiCars.Length; i++) {
				aiCars[i].SetActive(i < carCount);
			}
		}
	}
}
