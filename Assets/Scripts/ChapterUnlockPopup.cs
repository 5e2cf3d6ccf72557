using UnityEngine;

/// <summary>
/// Receives "OpenChapterUnlockPopup" on the chapters plane: shows the locked pack and the stars it needs, and
/// keeps the chapter menu from swiping until it closes.
/// </summary>
public class ChapterUnlockPopup : MonoBehaviour {
	public ChapterMenuControl chapterMenuControl;
	public GameObject popUp;
	public UILabel packNameLabel;
	public UILabel starsLabel;
	
	void OpenChapterUnlockPopup(int chapterNo) {
		string[] packNames = new string[] { "BEGINNER", "AMATEUR", "PRO", "EXPERT", "VETERAN" };
		NGUITools.SetActive(popUp, true);
		packNameLabel.text = packNames[chapterNo];
		starsLabel.text = string.Format("{0}/{1}", PlayerPrefs.GetInt("TotalStarCount"), ChapterMenuControl.kStarsRequiredToUnlockChapters[chapterNo]);
		chapterMenuControl.IgnoreTouches = true;
	}
	
	void CloseChapterUnlockPopup() {
		NGUITools.SetActive(popUp, false);
		chapterMenuControl.IgnoreTouches = false;
	}
	
	// The buy button leaves for the shop's chapters tab.
	void UnlockPopupBuyButtonClicked() {
		CloseChapterUnlockPopup();
		chapterMenuControl.gameObject.SendMessage("BuyAllChapters");
	}
}
