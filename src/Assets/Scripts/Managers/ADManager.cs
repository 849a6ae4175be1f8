/*
 * Wraps the MoPub Android SDK for banner, interstitial and rewarded video ads behind a
 * scene-persistent singleton, and reports each step to AppsFlyerTool. Awake subscribes the private
 * handlers to MoPubManager's static events, and Start initializes the SDK. The SDK-initialized
 * event then sets isInit and starts the first banner load. Game code polls the Available methods,
 * which start loads on demand, and calls the Show methods with optional callbacks. The load
 * handlers set the availability flags, and the other handlers forward to the stored callbacks.
 * Each format uses only the first ad unit of its array.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Managers
{
  public sealed class ADManager : MonoBehaviour
  {
    /// <summary>
    /// Public and writable, and each Awake overwrites it, so with two instances the later one wins.
    /// It stays null until some ADManager has run Awake.
    /// </summary>
    public static ADManager m_Instance;
    public static ADManager Instance
    {
      get
      {
        return m_Instance;
      }
    }

    /// <summary>
    /// Create, show and request calls use only element [0]; the whole array goes to the plugin
    /// preload in Start.
    /// </summary>
    private readonly string[] _bannerAdUnits = {
      "YOUR_BANNER_AD_UNIT_ID"
    };
    /// <summary>
    /// As with the banner units, index 0 drives every request and show, and the full array is only
    /// preloaded.
    /// </summary>
    private readonly string[] _interstitialAdUnits = {
      "YOUR_INTERSTITIAL_AD_UNIT_ID"
    };
    private readonly string[] _rewardedVideoAdUnits = {
      "YOUR_REWARDED_VIDEO_AD_UNIT_ID"
    };
    private readonly string[] _rewardedRichMediaAdUnits = { };

    /// <summary>
    /// Set by OnMoPubBannerLoaded and cleared by a failed load or a destroy; true means a loaded
    /// banner exists and MoPubBannerShow will display it.
    /// </summary>
    private bool bMopubBannerAvailable = false;
    /// <summary>
    /// True from MoPubBannerCreate until the loaded or failed event or a destroy, so polling during
    /// a load cannot start a second banner.
    /// </summary>
    private bool bMopubBannerLoading = false;
    /// <summary>
    /// Set by MoPubBannerHide and cleared by MoPubBannerShow; OnMoPubBannerLoaded reads it to
    /// decide whether a newly loaded banner goes on screen.
    /// </summary>
    private bool bMopubBannerHidden = false;
    /// <summary>
    /// Interstitial and rewarded video keep only an available flag, with no loading flag like the
    /// banner's.
    /// </summary>
    private bool bMopubInterstitialAvailable = false;
    private bool bMopubRewardedVideoAvailable = false;

    /// <summary>
    /// Set only by OnSdkInitializedEvent; every create and request path returns early while it is
    /// false, so nothing loads before the SDK reports ready.
    /// </summary>
    private bool isInit = false;

    /// <summary>
    /// The Show methods store these callbacks and the matching event handlers invoke them. Nothing
    /// in this class clears them, so a later event fires whatever the last successful Show stored,
    /// and a Show that found no ad keeps the earlier ones.
    /// </summary>
    private CallbackVoid cbBannerClicked;
    private CallbackVoid cbBannerExpanded;
    private CallbackVoid cbBannerCollapsed;
    private CallbackVoid cbInterstitialShown;
    private CallbackVoid cbInterstitialClicked;
    private CallbackVoid cbInterstitialDismissed;
    private CallbackVoid cbInterstitialExpired;
    private CallbackVoid cbRewardedVideoExpired;
    private CallbackVoid cbRewardedVideoShown;
    private CallbackVoid cbRewardedVideoClicked;
    private CallbackVoid cbRewardedVideoReward;
    private CallbackVoid cbRewardedVideoClose;
    private CallbackVoid cbRewardedVideoLeavingApplication;

    private void Awake()
    {
      isInit = false;
      m_Instance = this; // INSTANCE

      // Keeps the manager and its event subscriptions alive across scene loads, so SDK events that
      // arrive after a scene change still reach it.
      DontDestroyOnLoad(gameObject);

      // Subscribing in Awake matters because Unity runs Awake before Start, so the handlers are
      // attached before Start initializes the SDK and the initialized event cannot be missed.
      Debug.Log("Bind MoPub Event.");

      // Bind MoPub Related Events
      MoPubManager.OnSdkInitializedEvent += OnSdkInitializedEvent;

      // Banner Callback
      MoPubManager.OnAdLoadedEvent += OnMoPubBannerLoaded;
      // Banner events go to the banner handlers whatever adUnitId they carry; no handler compares
      // it with the configured unit.
      MoPubManager.OnAdFailedEvent += OnMoPubBannerFailed;
      MoPubManager.OnAdClickedEvent += OnMoPubBannerClicked;
      MoPubManager.OnAdExpandedEvent += OnMoPubBannerExpanded;
      MoPubManager.OnAdCollapsedEvent += OnMoPubBannerCollapsed;

      // Interstital Ad
      MoPubManager.OnInterstitialLoadedEvent += OnMoPubInterstitialLoaded;
      MoPubManager.OnInterstitialFailedEvent += OnMoPubInterstitialFailed;
      MoPubManager.OnInterstitialShownEvent += OnMoPubInterstitialShown;
      MoPubManager.OnInterstitialClickedEvent += OnMoPubInterstitialClicked;
      MoPubManager.OnInterstitialDismissedEvent += OnMoPubInterstitialDismissed;
      MoPubManager.OnInterstitialExpiredEvent += OnMoPubInterstitialExpired;

      // Rewarded Video Events
      MoPubManager.OnRewardedVideoLoadedEvent += OnMoPubRewardedVideoLoaded;
      MoPubManager.OnRewardedVideoFailedEvent += OnMoPubRewardedVideoFailed;
      MoPubManager.OnRewardedVideoExpiredEvent += OnMoPubRewardedVideoExpired;
      MoPubManager.OnRewardedVideoShownEvent += OnMoPubRewardedVideoShown;
      MoPubManager.OnRewardedVideoClickedEvent += OnMoPubRewardedVideoClicked;
      MoPubManager.OnRewardedVideoFailedToPlayEvent += OnMoPubRewardedVideoFailedToPlay;
      MoPubManager.OnRewardedVideoReceivedRewardEvent += OnMoPubRewardedVideoReceivedReward;
      MoPubManager.OnRewardedVideoClosedEvent += OnMoPubRewardedVideoClosed;
      MoPubManager.OnRewardedVideoLeavingApplicationEvent += OnMoPubRewardedVideoLeavingApplication;
    }



    /// <summary>
    /// Runs once, after Awake. The SDK is configured with the first banner unit and the listed
    /// mediated networks, but isInit stays false until OnSdkInitializedEvent fires, so no ad is
    /// requested here.
    /// </summary>
    private void Start()
    {
      Debug.Log("InitMoPub.");

      // Initialize the MoPub SDK. Add as many ad units, and corresponding MediatedNetworks, as you would like to set up.
      MoPubAndroid.InitializeSdk(new MoPubBase.SdkConfiguration
      {
        AdUnitId = _bannerAdUnits[0],
        LogLevel = MoPubBase.LogLevel.MPLogLevelInfo,
        MediatedNetworks = new MoPubBase.MediatedNetwork[]
            {
              new MoPubBase.SupportedNetwork.AdMob(),
              new MoPubBase.SupportedNetwork.AppLovin(),
              new MoPubBase.SupportedNetwork.Facebook(),
              new MoPubBase.SupportedNetwork.IronSource(),
              new MoPubBase.SupportedNetwork.Unity(),
              new MoPubBase.SupportedNetwork.Vungle(),
            },
      });

      //Preload Some Ad, under Android, so we can call them when needed
      Debug.Log("Load MoPub Plugins.");
      // Ad requests themselves come later from MoPubBannerCreate and the Request methods, once
      // isInit is set.
      MoPubAndroid.LoadBannerPluginsForAdUnits(_bannerAdUnits);
      MoPubAndroid.LoadInterstitialPluginsForAdUnits(_interstitialAdUnits);
      MoPubAndroid.LoadRewardedVideoPluginsForAdUnits(_rewardedVideoAdUnits);
      Debug.Log("InitMoPub End.");
    }

    /// <summary>
    /// Returns whether an ad is ready now. With request true and no ad ready, it also starts a load
    /// (a banner only when none is loading), so the caller can poll and a later call may return
    /// true. Always false in the editor.
    /// </summary>
    public bool MopubBannerAvailable(bool request = true)
    {
      if (Application.isEditor)
      {
        return false;
      }

      // For example, after init with nothing loaded, the first call returns false and starts a
      // banner. Calls during the load return false without a new request because MoPubBannerCreate
      // sees the loading flag. Once OnMoPubBannerLoaded runs, the call returns true.
      if (request && !bMopubBannerAvailable && isInit)
      {
        MoPubBannerCreate();
      }

      return bMopubBannerAvailable;
    }

    public bool MopubInterstitialAvailable(bool request = true)
    {
      // As with the banner, the editor always gets false and nothing is requested.
      if (Application.isEditor)
      {
        return false;
      }

      // No loading flag guards this, so while no interstitial is loaded, each call with request
      // true issues another request.
      if (request && !bMopubInterstitialAvailable && isInit)
      {
        MoPubInterstitialRequest();
      }

      return bMopubInterstitialAvailable;
    }

    public bool MopubRewardedVideoAvailable(bool request = true)
    {
      if (Application.isEditor)
      {
        return false;
      }

      // Like the interstitial, every polling call with request true sends a new request until a
      // video has loaded.
      if (request && !bMopubRewardedVideoAvailable && isInit)
      {
        MoPubRewardedVideoRequest();
      }

      return bMopubRewardedVideoAvailable;
    }

    private void OnSdkInitializedEvent(string adUnitId)
    {
      Debug.Log("OnSdkInitializedEvent: " + adUnitId);
      // Only the banner is loaded at init; interstitial and rewarded video wait for a polling call
      // or a Show.
      isInit = true;
      MoPubBannerCreate();
    }

    /// <summary>
    /// This guard prevents creating a second banner while one is loading or already loaded.
    /// </summary>
    private void MoPubBannerCreate()
    {
      // isInit is checked here as well because MoPubBannerDestroy and OnSdkInitializedEvent call
      // this directly, without going through MopubBannerAvailable.
      if (bMopubBannerAvailable || bMopubBannerLoading || !isInit)
      {
        return;
      }

      Debug.Log("CreateMoPubBanner.");
      // Set before CreateBanner so that any call arriving before the loaded or failed event
      // returns at the guard above.
      bMopubBannerLoading = true;
      MoPubAndroid.CreateBanner(_bannerAdUnits[0], MoPubBase.AdPosition.BottomCenter);
      // Each tracked event carries a dictionary with one entry, whose key is the event name and
      // whose value is the ad unit id.
      AppsFlyerTool.Instance.TrackRichEvent("Load_banner", new Dictionary<string, string>()
      {
        {"Load_banner", _bannerAdUnits[0]}
      });
    }

    public void MoPubBannerShow(CallbackVoid callbackClicked = null, CallbackVoid callbackExpanded = null, CallbackVoid callbackCollapsed = null)
    {
      Debug.Log("ShowMoPubBannerAD.1");
      // Cleared even when no banner is available. A banner that loads later is then shown by
      // OnMoPubBannerLoaded with the callbacks stored earlier, not the ones passed to this call.
      bMopubBannerHidden = false;
      if (bMopubBannerAvailable)
      {
        Debug.Log("ShowMoPubBannerAD.2");
        MoPubAndroid.ShowBanner(_bannerAdUnits[0], true);
        // Callbacks are replaced only when a banner was actually shown. They are stored after
        // ShowBanner returns, so an event delivered during that call would see the previous ones.
        cbBannerClicked = callbackClicked;
        cbBannerExpanded = callbackExpanded;
        cbBannerCollapsed = callbackCollapsed;
        AppsFlyerTool.Instance.TrackRichEvent("banner_ads_show", new Dictionary<string, string>()
        {
          {"banner_ads_show", _bannerAdUnits[0]}
        });
      }
    }

    /// <summary>
    /// Hiding also destroys the banner, and that starts loading a new one, which stays hidden until
    /// the next Show.
    /// </summary>
    public void MoPubBannerHide()
    {
      Debug.Log("HideMoPubBannerAD.");
      // Set before the destroy so that the replacement banner started by MoPubBannerDestroy is not
      // shown when it loads.
      bMopubBannerHidden = true;
      MoPubAndroid.ShowBanner(_bannerAdUnits[0], false);
      AppsFlyerTool.Instance.TrackRichEvent("Banner_Hide", new Dictionary<string, string>()
      {
        {"Banner_Hide", _bannerAdUnits[0]}
      });
      MoPubBannerDestroy();
    }

    /// <summary>
    /// Clearing the flags before MoPubBannerCreate is required. While either is set,
    /// MoPubBannerCreate returns early.
    /// </summary>
    public void MoPubBannerDestroy()
    {
      Debug.Log("DestroyMoPubBanner.");
      MoPubAndroid.DestroyBanner(_bannerAdUnits[0]);
      AppsFlyerTool.Instance.TrackRichEvent("Banner_Destroy", new Dictionary<string, string>()
      {
        {"Banner_Destroy", _bannerAdUnits[0]}
      });
      bMopubBannerAvailable = false;
      bMopubBannerLoading = false;
      // Starts a replacement load at once, which does nothing until isInit is true.
      MoPubBannerCreate();
    }

    /// <summary>
    /// A loaded banner is shown at once with the earlier banner callbacks, unless the caller has
    /// hidden it.
    /// </summary>
    private void OnMoPubBannerLoaded(string adUnitId, float height)
    {
      Debug.Log("OnAdLoadedEvent, adUnitId: " + adUnitId + ", height: " + height);
      bMopubBannerAvailable = true;
      // Clearing the loading flag lets a later destroy and create cycle run.
      bMopubBannerLoading = false;
      if (!bMopubBannerHidden)
      {
        // The stored callbacks are passed back in, so MoPubBannerShow reassigns them unchanged and
        // the banner goes on screen.
        MoPubBannerShow(cbBannerClicked, cbBannerExpanded, cbBannerCollapsed);
      }
      AppsFlyerTool.Instance.TrackRichEvent("banner_loaded", new Dictionary<string, string>()
        {
          {"banner_loaded", adUnitId}
        });
    }

    private void OnMoPubBannerFailed(string adUnitId, string errorMsg)
    {
      Debug.Log("OnMoPubBannerFailed, adUnitId: " + adUnitId + ", errorMsg:" + errorMsg);
      AppsFlyerTool.Instance.TrackRichEvent("banner_loadfailed", new Dictionary<string, string>()
        {
          {"banner_loadfailed", adUnitId}
        });
      // Both flags are cleared and nothing retries from here; the next MopubBannerAvailable(true)
      // call or a destroy starts a new load.
      bMopubBannerAvailable = false;
      bMopubBannerLoading = false;
    }

    private void OnMoPubBannerClicked(string adUnitId)
    {
      Debug.Log("OnMoPubBannerClicked, adUnitId: " + adUnitId);
      if (cbBannerClicked != null) cbBannerClicked();
      AppsFlyerTool.Instance.TrackRichEvent("banner_click", new Dictionary<string, string>()
        {
          {"banner_click", adUnitId}
        });
    }

    private void OnMoPubBannerExpanded(string adUnitId)
    {
      Debug.Log("OnMoPubBannerExpanded, adUnitId: " + adUnitId);
      // Forwards to the callback from the last banner Show, or does nothing if none was stored.
      if (cbBannerExpanded != null) cbBannerExpanded();
      AppsFlyerTool.Instance.TrackRichEvent("banner_impression", new Dictionary<string, string>()
        {
          {"banner_impression", adUnitId}
        });
    }

    private void OnMoPubBannerCollapsed(string adUnitId)
    {
      Debug.Log("OnMoPubBannerCollapsed, adUnitId: " + adUnitId);
      if (cbBannerCollapsed != null) cbBannerCollapsed();
      AppsFlyerTool.Instance.TrackRichEvent("Banner_Collapsed", new Dictionary<string, string>()
      {
          {"Banner_Collapsed", adUnitId}
      });
      // After the callback, the banner is destroyed, which starts a replacement;
      // OnMoPubBannerLoaded shows it unless the banner was hidden in the meantime.
      MoPubBannerDestroy();
    }

    private void MoPubInterstitialRequest()
    {
      // Requests made before the SDK reports ready are dropped without any retry; a later polling
      // call or Show tries again.
      if (!isInit)
      {
        return;
      }

      Debug.Log("MoPubInterstitialRequest.");
      MoPubAndroid.RequestInterstitialAd(_interstitialAdUnits[0], string.Empty, string.Empty);
      AppsFlyerTool.Instance.TrackRichEvent("Load_interstitial", new Dictionary<string, string>()
      {
        {"Load_interstitial", _interstitialAdUnits[0]}
      });
    }

    public void MoPubInterstitialShow(CallbackVoid callbackShown = null, CallbackVoid callbackClicked = null, CallbackVoid callbackDismissed = null, CallbackVoid callbackExpired = null)
    {
      Debug.Log("MoPubInterstitialShow.1");
      // Without a loaded ad nothing is shown and the callbacks stay as they were, but the code
      // below still starts a load.
      if (bMopubInterstitialAvailable)
      {
        Debug.Log("MoPubInterstitialShow.2");
        MoPubAndroid.ShowInterstitialAd(_interstitialAdUnits[0]);
        cbInterstitialShown = callbackShown;
        cbInterstitialClicked = callbackClicked;
        cbInterstitialDismissed = callbackDismissed;
        cbInterstitialExpired = callbackExpired;
        AppsFlyerTool.Instance.TrackRichEvent("Interstitial_ads_show", new Dictionary<string, string>()
        {
          {"Interstitial_ads_show", _interstitialAdUnits[0]}
        });
      }
      // Cleared and re-requested whether or not an ad was shown. The shown ad is never offered
      // twice, and a Show with nothing ready only starts a load.
      bMopubInterstitialAvailable = false;
      MoPubInterstitialRequest();
    }

    private void OnMoPubInterstitialLoaded(string adUnitId)
    {
      Debug.Log("OnMoPubInterstitialLoaded, adUnitId: " + adUnitId);
      AppsFlyerTool.Instance.TrackRichEvent("Interstitial_loaded", new Dictionary<string, string>()
        {
          {"Interstitial_loaded", adUnitId}
        });
      // Set only here; a failed load leaves it false.
      bMopubInterstitialAvailable = true;
    }

    private void OnMoPubInterstitialFailed(string adUnitId, string errorCode)
    {
      Debug.Log("OnMoPubInterstitialFailed, adUnitId: " + adUnitId + ", errorCode: " + errorCode);
      AppsFlyerTool.Instance.TrackRichEvent("Interstitial_loadfailed", new Dictionary<string, string>()
        {
          {"Interstitial_loadfailed", adUnitId}
        });
      // No retry from here; the next MopubInterstitialAvailable(true) call or Show issues a new
      // request.
      bMopubInterstitialAvailable = false;
    }

    private void OnMoPubInterstitialShown(string adUnitId)
    {
      Debug.Log("OnMoPubInterstitialShown, adUnitId: " + adUnitId);
      // Uses the callback stored by the last Show that found an ad.
      if (cbInterstitialShown != null) cbInterstitialShown();
      AppsFlyerTool.Instance.TrackRichEvent("Interstitial_impression", new Dictionary<string, string>()
        {
          {"Interstitial_impression", adUnitId}
        });
    }

    private void OnMoPubInterstitialClicked(string adUnitId)
    {
      Debug.Log("OnMoPubInterstitialClicked, adUnitId: " + adUnitId);
      if (cbInterstitialClicked != null) cbInterstitialClicked();
      AppsFlyerTool.Instance.TrackRichEvent("Interstitial_click", new Dictionary<string, string>()
        {
          {"Interstitial_click", adUnitId}
        });
    }

    private void OnMoPubInterstitialDismissed(string adUnitId)
    {
      Debug.Log("OnMoPubInterstitialDismissed, adUnitId: " + adUnitId);
      if (cbInterstitialDismissed != null) cbInterstitialDismissed();
      AppsFlyerTool.Instance.TrackRichEvent("Interstitial_Dismissed", new Dictionary<string, string>()
        {
          {"Interstitial_Dismissed", adUnitId}
        });
    }

    /// <summary>
    /// An expired ad is no longer available, and the next one is requested.
    /// </summary>
    private void OnMoPubInterstitialExpired(string adUnitId)
    {
      Debug.Log("OnMoPubInterstitialExpired, adUnitId: " + adUnitId);
      if (cbInterstitialExpired != null) cbInterstitialExpired();
      AppsFlyerTool.Instance.TrackRichEvent("Interstitial_Expired", new Dictionary<string, string>()
        {
          {"Interstitial_Expired", adUnitId}
        });
      bMopubInterstitialAvailable = false;
      MoPubInterstitialRequest();
    }

    private void MoPubRewardedVideoRequest()
    {
      // Same gating as the interstitial: requests before SDK init are silently dropped.
      if (!isInit)
      {
        return;
      }

      Debug.Log("RequestMoPubRewardedVideo.");
      MoPubAndroid.RequestRewardedVideo(_rewardedVideoAdUnits[0], null, null, null, 99999d, 99999d, null);
      AppsFlyerTool.Instance.TrackRichEvent("Load_RV", new Dictionary<string, string>()
        {
          {"Load_RV", _rewardedVideoAdUnits[0]}
        });
    }

    public void MoPubRewardedVideoShow(CallbackVoid callbackExpired = null, CallbackVoid callbackShown = null, CallbackVoid callbackClicked = null,
      CallbackVoid callbackReward = null, CallbackVoid callbackClose = null, CallbackVoid callbackLeavingApplication = null)
    {
      Debug.Log("ShowMoPubRewardedVideo.1");
      // Callbacks are replaced only when a video is shown, and only after ShowRewardedVideo
      // returns.
      if (bMopubRewardedVideoAvailable)
      {
        Debug.Log("ShowMoPubRewardedVideo.2");
        MoPubAndroid.ShowRewardedVideo(_rewardedVideoAdUnits[0], null);
        cbRewardedVideoExpired = callbackExpired;
        cbRewardedVideoShown = callbackShown;
        cbRewardedVideoClicked = callbackClicked;
        // The reward callback takes no arguments; the label and amount the SDK reports are only
        // logged in OnMoPubRewardedVideoReceivedReward.
        cbRewardedVideoReward = callbackReward;
        cbRewardedVideoClose = callbackClose;
        cbRewardedVideoLeavingApplication = callbackLeavingApplication;
        AppsFlyerTool.Instance.TrackRichEvent("RV_ads_show", new Dictionary<string, string>()
        {
          {"RV_ads_show", _rewardedVideoAdUnits[0]}
        });
      }
      // Cleared and re-requested on every call, so the same video is never offered twice, and a
      // call with nothing loaded only starts a load.
      bMopubRewardedVideoAvailable = false;
      MoPubRewardedVideoRequest();
    }

    private void OnMoPubRewardedVideoLoaded(string adUnitId)
    {
      Debug.Log("OnMoPubRewardedVideoLoaded, adUnitId: " + adUnitId);
      AppsFlyerTool.Instance.TrackRichEvent("RV_loaded", new Dictionary<string, string>()
        {
          {"RV_loaded", adUnitId}
        });
      // The only place the flag becomes true.
      bMopubRewardedVideoAvailable = true;
    }

    private void OnMoPubRewardedVideoFailed(string adUnitId, string errorMsg)
    {
      Debug.Log("OnMoPubRewardedVideoFailed, adUnitId: " + adUnitId + ", errorMsg: " + errorMsg);
      AppsFlyerTool.Instance.TrackRichEvent("RV_loadfailed", new Dictionary<string, string>()
        {
          {"RV_loadfailed", adUnitId}
        });
      // Nothing retries from here; the next polling call with request true or the next Show
      // requests again.
      bMopubRewardedVideoAvailable = false;
    }

    /// <summary>
    /// As with the interstitial, an expired video is no longer available and the next is requested.
    /// </summary>
    private void OnMoPubRewardedVideoExpired(string adUnitId)
    {
      Debug.Log("OnMoPubRewardedVideoExpired, adUnitId: " + adUnitId);
      if (cbRewardedVideoExpired != null) cbRewardedVideoExpired();
      AppsFlyerTool.Instance.TrackRichEvent("RV_Expired", new Dictionary<string, string>()
        {
          {"RV_Expired", adUnitId}
        });
      bMopubRewardedVideoAvailable = false;
      MoPubRewardedVideoRequest();
    }

    private void OnMoPubRewardedVideoShown(string adUnitId)
    {
      Debug.Log("OnMoPubRewardedVideoShown, adUnitId: " + adUnitId);
      if (cbRewardedVideoShown != null) cbRewardedVideoShown();
      AppsFlyerTool.Instance.TrackRichEvent("RV_impression", new Dictionary<string, string>()
        {
          {"RV_impression", adUnitId}
        });
    }

    private void OnMoPubRewardedVideoClicked(string adUnitId)
    {
      Debug.Log("OnMoPubRewardedVideoClicked: " + adUnitId);
      if (cbRewardedVideoClicked != null) cbRewardedVideoClicked();
      AppsFlyerTool.Instance.TrackRichEvent("RV_click", new Dictionary<string, string>()
        {
          {"RV_click", adUnitId}
        });
    }

    private void OnMoPubRewardedVideoFailedToPlay(string adUnitId, string errorMsg)
    {
      // No callback is invoked and no flag changes here. When this follows MoPubRewardedVideoShow,
      // that call already cleared the flag and requested the next video.
      Debug.Log("OnMoPubRewardedVideoFailedToPlay, adUnitId: " + adUnitId + ", errorMsg: " + errorMsg);
      AppsFlyerTool.Instance.TrackRichEvent("RV_FailedToPlay", new Dictionary<string, string>()
        {
          {"RV_FailedToPlay", adUnitId}
        });
    }

    private void OnMoPubRewardedVideoReceivedReward(string adUnitId, string label, float amount)
    {
      Debug.Log("OnMoPubRewardedVideoReceivedReward, adUnitId: " + adUnitId + ", label: " + label + ", amount: " + amount);
      // Runs the stored reward callback each time the SDK reports a reward.
      if (cbRewardedVideoReward != null) cbRewardedVideoReward();
      AppsFlyerTool.Instance.TrackRichEvent("RV_ReceivedReward", new Dictionary<string, string>()
        {
          {"RV_ReceivedReward", adUnitId}
        });
    }

    private void OnMoPubRewardedVideoClosed(string adUnitId)
    {
      Debug.Log("OnMoPubRewardedVideoClosed, adUnitId: " + adUnitId);
      // No new request is made on close, because MoPubRewardedVideoShow already requested the next
      // video.
      if (cbRewardedVideoClose != null) cbRewardedVideoClose();
      AppsFlyerTool.Instance.TrackRichEvent("RV_Closed", new Dictionary<string, string>()
        {
          {"RV_Closed", adUnitId}
        }); 
    }

    private void OnMoPubRewardedVideoLeavingApplication(string adUnitId)
    {
      Debug.Log("OnMoPubRewardedVideoLeavingApplication, adUnitId: " + adUnitId);
      // Forwards to the callback from the last successful rewarded Show.
      if (cbRewardedVideoLeavingApplication != null) cbRewardedVideoLeavingApplication();
      AppsFlyerTool.Instance.TrackRichEvent("RV_LeavingApplication", new Dictionary<string, string>()
        {
          {"RV_LeavingApplication", adUnitId}
        });
    }
  }
}
