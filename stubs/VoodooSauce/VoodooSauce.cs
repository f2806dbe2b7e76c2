// Stand-in for the ad, billing and cohort SDK: rewarded videos available, ads logged, purchases always unpaid.
using System;
using UnityEngine;

public static class VoodooSauce
{
	public static string cohort = "";
	public static string GetPlayerCohort() { return cohort; }
	public static bool IsPremium() { return false; }
	/// <summary>
	/// Always true in this stub, so every rewarded-video offer can be shown; the real SDK reports
	/// whether an ad has actually loaded.
	/// </summary>
	public static bool IsRewardedVideoAvailable() { return true; }
	public static void ShowBanner(Action<float> onDisplayed) { HostLog.Write("ad", "ShowBanner"); }
	public static void HideBanner() { HostLog.Write("ad", "HideBanner"); }
	public static void HideCrossPromo() { HostLog.Write("ad", "HideCrossPromo"); }
	public static void OnGameStarted() { HostLog.Write("ad", "OnGameStarted"); }
	public static void TryToShowAppRater() { HostLog.Write("ad", "TryToShowAppRater"); }
}

public class VoodooSauceManager
{
	public static readonly VoodooSauceManager instance = new VoodooSauceManager();
	public const string extraLivesProductId = "extra_lives";
	public bool initializeSucces;
	public bool buying;
	public event Action<string> PurchaseEnded;
	public event Action<string> PurchaseFailed;
	public event Action<string> InitializeFailure;

	public void Init() { initializeSucces = true; }

	public void StartPurchase(string productId)
	{
		HostLog.Write("purchase", productId + " unpaid");
		if (PurchaseFailed != null) PurchaseFailed(productId);
	}
}
