using UnityEngine;

/// <summary>
/// Cancels the horizontal stretch of a parent UIStretch so this object keeps its original
/// proportions.
/// </summary>
public class UIStretchScaleInverse : MonoBehaviour {
	
	public UIStretch parentStretch;
	public UIPanel parentPanel;
	
	private int prevScreenWidth;
	private int prevScreenHeight;
	private Vector3 startingScale;
	
	// Use this for initialization
	void Start () {
		prevScreenWidth = 0;
		prevScreenHeight = 0;
	}
	
	// Update is called once per frame
	void Update () {
		
		// only run if screen resolution has changed
		if (Screen.width != prevScreenWidth || Screen.height != prevScreenHeight) {
			
			// set starting scale when run for the first time
			if (prevScreenWidth == 0 && prevScreenHeight == 0) {
				// Captured only on the first pass, so later resizes scale from the original, not
				// compounding.
				startingScale = transform.localScale;
			}
			
			prevScreenWidth = Screen.width;
			prevScreenHeight = Screen.height;
			
			// Delayed so the parent stretch has applied the new size first.
			Invoke("FixScale", 0.03f);
		}
	}
	
	void FixScale () {
	
		Vector3 sizePixels = parentStretch.gameObject.transform.localScale;
		
		float currentAspectRatio = sizePixels.x/sizePixels.y;
		
		// E.g. a parent scaled 1024x768 (ratio 1.333) shrinks x to 0.75 of its starting scale.
		transform.localScale = new Vector3(startingScale.x/currentAspectRatio, startingScale.y, startingScale.z);
		
		parentPanel.Refresh();
	}
}
