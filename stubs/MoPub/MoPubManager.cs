// Stand-in for the MoPub ad SDK: the events the SDK raises, which ADManager binds. MoPubAndroid
// raises them through the Emit methods, on a frame after the call that caused them.
using System;

public static class MoPubManager
{
    public static event Action<string> OnSdkInitializedEvent;

    public static event Action<string, float> OnAdLoadedEvent;
    public static event Action<string, string> OnAdFailedEvent;
    public static event Action<string> OnAdClickedEvent;
    public static event Action<string> OnAdExpandedEvent;
    public static event Action<string> OnAdCollapsedEvent;

    public static event Action<string> OnInterstitialLoadedEvent;
    public static event Action<string, string> OnInterstitialFailedEvent;
    public static event Action<string> OnInterstitialShownEvent;
    public static event Action<string> OnInterstitialClickedEvent;
    public static event Action<string> OnInterstitialDismissedEvent;
    public static event Action<string> OnInterstitialExpiredEvent;

    public static event Action<string> OnRewardedVideoLoadedEvent;
    public static event Action<string, string> OnRewardedVideoFailedEvent;
    public static event Action<string> OnRewardedVideoExpiredEvent;
    public static event Action<string> OnRewardedVideoShownEvent;
    public static event Action<string> OnRewardedVideoClickedEvent;
    public static event Action<string, string> OnRewardedVideoFailedToPlayEvent;
    public static event Action<string, string, float> OnRewardedVideoReceivedRewardEvent;
    public static event Action<string> OnRewardedVideoClosedEvent;
    public static event Action<string> OnRewardedVideoLeavingApplicationEvent;

    internal static void EmitSdkInitialized(string adUnitId)
    {
        OnSdkInitializedEvent?.Invoke(adUnitId);
    }

    internal static void EmitAdLoaded(string adUnitId, float height)
    {
        OnAdLoadedEvent?.Invoke(adUnitId, height);
    }

    internal static void EmitInterstitialLoaded(string adUnitId)
    {
        OnInterstitialLoadedEvent?.Invoke(adUnitId);
    }

    internal static void EmitInterstitialShownAndDismissed(string adUnitId)
    {
        // The dismissal follows the show within the same call here, unlike the real SDK, which
        // raises it only when the user closes the interstitial.
        OnInterstitialShownEvent?.Invoke(adUnitId);
        OnInterstitialDismissedEvent?.Invoke(adUnitId);
    }

    internal static void EmitRewardedVideoLoaded(string adUnitId)
    {
        OnRewardedVideoLoadedEvent?.Invoke(adUnitId);
    }

    internal static void EmitRewardedVideoPlayed(string adUnitId)
    {
        OnRewardedVideoShownEvent?.Invoke(adUnitId);
        // Every show here pays a fixed label and amount, unlike the real SDK, which reports the ad
        // unit's configured reward and only for a video watched through.
        OnRewardedVideoReceivedRewardEvent?.Invoke(adUnitId, "Reward", 1f);
        OnRewardedVideoClosedEvent?.Invoke(adUnitId);
    }

    /// <summary>Drops every bound handler when the engine stand-in forgets its objects (EngineHost.Reset).</summary>
    internal static void Clear()
    {
        OnSdkInitializedEvent = null;
        OnAdLoadedEvent = null;
        OnAdFailedEvent = null;
        OnAdClickedEvent = null;
        OnAdExpandedEvent = null;
        OnAdCollapsedEvent = null;
        OnInterstitialLoadedEvent = null;
        OnInterstitialFailedEvent = null;
        OnInterstitialShownEvent = null;
        OnInterstitialClickedEvent = null;
        OnInterstitialDismissedEvent = null;
        OnInterstitialExpiredEvent = null;
        OnRewardedVideoLoadedEvent = null;
        OnRewardedVideoFailedEvent = null;
        OnRewardedVideoExpiredEvent = null;
        OnRewardedVideoShownEvent = null;
        OnRewardedVideoClickedEvent = null;
        OnRewardedVideoFailedToPlayEvent = null;
        OnRewardedVideoReceivedRewardEvent = null;
        OnRewardedVideoClosedEvent = null;
        OnRewardedVideoLeavingApplicationEvent = null;
    }
}
