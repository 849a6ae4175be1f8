// Stand-in for the MoPub ad SDK: the calls ADManager makes. Every ad fills; the SDK answers on the
// next frame (EngineHost.Later), never inside the call, and each call writes a log line.
using UnityEngine;

public static class MoPubAndroid
{
    public static void InitializeSdk(MoPubBase.SdkConfiguration config)
    {
        Debug.Log("MoPub: InitializeSdk " + config.AdUnitId);
        EngineHost.Later(() => MoPubManager.EmitSdkInitialized(config.AdUnitId));
    }

    /// <summary>
    /// Only logs, unlike the real SDK, which loads the mediation plugins for these ad units.
    /// </summary>
    public static void LoadBannerPluginsForAdUnits(string[] adUnitIds)
    {
        Debug.Log("MoPub: LoadBannerPluginsForAdUnits " + string.Join(",", adUnitIds));
    }

    public static void LoadInterstitialPluginsForAdUnits(string[] adUnitIds)
    {
        Debug.Log("MoPub: LoadInterstitialPluginsForAdUnits " + string.Join(",", adUnitIds));
    }

    public static void LoadRewardedVideoPluginsForAdUnits(string[] adUnitIds)
    {
        Debug.Log("MoPub: LoadRewardedVideoPluginsForAdUnits " + string.Join(",", adUnitIds));
    }

    public static void CreateBanner(string adUnitId, MoPubBase.AdPosition position)
    {
        Debug.Log("MoPub: CreateBanner " + adUnitId + " " + position);
        // The stub reports a fixed banner height of 50 for every ad unit, unlike the real SDK,
        // which reports the loaded banner's own height.
        EngineHost.Later(() => MoPubManager.EmitAdLoaded(adUnitId, 50f));
    }

    public static void ShowBanner(string adUnitId, bool shouldShow)
    {
        Debug.Log("MoPub: ShowBanner " + adUnitId + " " + shouldShow);
    }

    public static void DestroyBanner(string adUnitId)
    {
        Debug.Log("MoPub: DestroyBanner " + adUnitId);
    }

    public static void RequestInterstitialAd(string adUnitId, string keywords, string userDataKeywords)
    {
        Debug.Log("MoPub: RequestInterstitialAd " + adUnitId);
        EngineHost.Later(() => MoPubManager.EmitInterstitialLoaded(adUnitId));
    }

    public static void ShowInterstitialAd(string adUnitId)
    {
        Debug.Log("MoPub: ShowInterstitialAd " + adUnitId);
        EngineHost.Later(() => MoPubManager.EmitInterstitialShownAndDismissed(adUnitId));
    }

    public static void RequestRewardedVideo(string adUnitId, object mediationSettings, string keywords, string userDataKeywords,
        double latitude, double longitude, string customerId)
    {
        Debug.Log("MoPub: RequestRewardedVideo " + adUnitId);
        EngineHost.Later(() => MoPubManager.EmitRewardedVideoLoaded(adUnitId));
    }

    public static void ShowRewardedVideo(string adUnitId, string customData)
    {
        Debug.Log("MoPub: ShowRewardedVideo " + adUnitId);
        EngineHost.Later(() => MoPubManager.EmitRewardedVideoPlayed(adUnitId));
    }
}
