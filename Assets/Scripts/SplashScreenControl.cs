/*
 * Cycles the banner's material through splashScreens every bannerChangeFrequency seconds, then
 * loads "mainMenu" once mainMenuLoadWaitTime has passed since the level loaded.
 */
using UnityEngine;

public class SplashScreenControl : MonoBehaviour {
	public Material[] splashScreens;
	public GameObject banner;
	
	public float bannerChangeFrequency;
	
	public float mainMenuLoadWaitTime;
	
	float lastBannerChangeTime;
	
	int i;
	// Use this for initialization
	void Start () {
		lastBannerChangeTime = Time.time;
		i = 0;
	}
	
	// Update is called once per frame
	void Update () {
		if(Time.time - lastBannerChangeTime >= bannerChangeFrequency)
		{
			lastBannerChangeTime = Time.time;
			// The index wraps around: with three materials the first change shows index 1, then 2,
			// then 0.
			i = (i + 1) % splashScreens.Length;
			banner.renderer.material = splashScreens[i];
		}
		if(Time.timeSinceLevelLoad > mainMenuLoadWaitTime)
		{
			Application.LoadLevel("mainMenu");
		}
	}
}
