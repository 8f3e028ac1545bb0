// Stand-in for the AdMob plugin: banner, rect and interstitial views are created, shown and
// hidden, but no ad is ever served: an interstitial request answers with the failure event.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AdMobPlugin
{
	public enum AdSize { Banner, MediumRectangle }

	public static event Action FailedtoReceiveInterstitialAd;
	public static event Action ClosedInterstitialAd;
	public static event Action<string> ReceivedAd;

	// What the game asked for, in order.
	public static readonly List<string> calls = new List<string>();

	public static void CreateInterstitialView(string unitId) { calls.Add("CreateInterstitialView"); }

	public static void RequestInterstitial()
	{
		calls.Add("RequestInterstitial");
		Engine.Post(() => { if (FailedtoReceiveInterstitialAd != null) FailedtoReceiveInterstitialAd(); });
	}

	public static bool IsReadyInterstitial() { return false; }

	public static void ShowInterstitial() { calls.Add("ShowInterstitial"); }

	// A fresh device: nothing asked for and no one listening.
	public static void Reset()
	{
		calls.Clear();
		FailedtoReceiveInterstitialAd = null;
		ClosedInterstitialAd = null;
		ReceivedAd = null;
	}

	public static void CreateBannerView(string unitId, AdSize size, bool top) { calls.Add("CreateBannerView"); }
	public static void ShowBannerView() { calls.Add("ShowBannerView"); }
	public static void HideBannerView() { calls.Add("HideBannerView"); }
	public static void CreateRectView(string unitId, AdSize size, bool top) { calls.Add("CreateRectView"); }
	public static void ShowRectView() { calls.Add("ShowRectView"); }
	public static void HideRectView() { calls.Add("HideRectView"); }
}
