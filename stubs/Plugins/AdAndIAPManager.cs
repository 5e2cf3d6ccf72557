// Stand-in for the ads, analytics and billing manager. It prints what it would do (the banner only when it changes);
// billing always answers unpaid, so PurchaseItem and RestorePurchases grant nothing.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AdAndIAPManager : MonoBehaviour
{
	public static AdAndIAPManager manager;
	bool bannerShown;

	void Awake()
	{
		manager = this;
		DontDestroyOnLoad(gameObject);
	}

	public void AddFlurryLog(string log) { print("[analytics] " + log); }
	public void AddFlurryLogWithParameters(string log, Dictionary<string, string> parameters)
	{
		print("[analytics] " + log + " {" + string.Join(", ", parameters.Select(p => p.Key + ": " + p.Value)) + "}");
	}

	public void CreateBannerAd() { print("[ads] banner created"); }
	public void ToggleBannerAd(bool state)
	{
		if (state == bannerShown) return;
		bannerShown = state;
		print("[ads] banner " + (state ? "shown" : "hidden"));
	}
	public void smartToggleBannerAd(bool state) { ToggleBannerAd(state); }
	public void ShowInterstitialAd() { print("[ads] interstitial shown"); }
	public void CheckForRateUsPopUp() { print("[rate us] checked"); }

	public void OpenFaceBookLink() { print("[link] facebook"); }
	public void OpenTwitterLink() { print("[link] twitter"); }
	public void OpenMailButtonClicked() { print("[link] mail"); }
	public void OpenMoreGamesLink() { print("[link] more games"); }
	public void OpenRateUsLink() { print("[link] rate us"); }

	public void PurchaseItem(string item) { print("[billing] purchase " + item + ": not paid, nothing granted"); }
	public void RestorePurchases(GameObject button) { print("[billing] restore: nothing to restore"); }
	public void ShowEtceteraMessage(string title, string message, string button) { print("[message] " + title + " " + message + " [" + button + "]"); }

	public void QuitApplication()
	{
		print("[app] quit");
		Engine.quit = true;
	}
}
