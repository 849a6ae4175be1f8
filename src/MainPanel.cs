/*
 * Runs the main menu. It shows the level name, level number and target, starts the game, and opens
 * the options and garage panels with time paused. Each time it is shown, it decides whether to
 * offer the rewarded-ad button, whose reward opens the car prize panel marked as ad-granted.
 */
using Assets.Scripts.Managers;
using UnityEngine;
using UnityEngine.UI;

public class MainPanel : UIPanel
{
    static CallbackVoid cc;
    public Text txt_LevelName;
    public Text txt_Level;                     //当前关卡
    public Text txt_Earn;                      //目标任务
    public GameObject btn_Ad;

    public void Refresh()
    {
        txt_LevelName.text = MonoSingleton<SceneMgr>.instance.curEnv.levelName;
        txt_Earn.text = MonoSingleton<SceneMgr>.instance.curEnv.customsScore.ToString();
        txt_Level.text = "Level "+DataMgr.data.curLevel;
    }

    private void OnEnable()
    {
        // The counter grows on every visit, and a button already shown stays shown if a video is
        // ready. Otherwise, before showAdMinCount is reached the button appears only by chance
        // gameStartAdChance; at the threshold the counter resets and the button shows whenever a
        // video is ready. With a threshold of 3, visits 1 and 2 roll, and visit 3 resets the
        // counter to 0.
        DataMgr.enterMainPanelCount++;
        if (btn_Ad.activeSelf)
        {
            btn_Ad.SetActive(ADManager.Instance.MopubRewardedVideoAvailable(true));
        }
        else if(DataMgr.enterMainPanelCount < MonoSingleton<SceneMgr>.instance.curEnv.showAdMinCount)
        {
            btn_Ad.SetActive(Random.value < MonoSingleton<SceneMgr>.instance.curEnv.gameStartAdChance && (ADManager.Instance.MopubRewardedVideoAvailable(true)));
        }
        else
        {
            DataMgr.enterMainPanelCount = 0;
            btn_Ad.SetActive(ADManager.Instance.MopubRewardedVideoAvailable(true));
        }
        Refresh();
    }

    public void ClickAd()
    {
        btn_Ad.SetActive(false);
        ADManager.Instance.MoPubRewardedVideoShow(null, null, null, delegate()
        {
            UIMgr.Open("PumpCarPanel", false);
            // adShow tells PumpCarPanel that this prize came from an ad, which blocks its own ad
            // offer and its interstitial.
            PumpCarPanel.adShow = true;
            // Time stays paused while the prize panel is open.
            Time.timeScale = 0;
        }, null, null);
        
    }

    public void StartGame()     //start按钮设置监听，执行此函数
    {
        Audio.PlayClip(ResMgr.instance.sounds.click);
        AppsFlyerTool.Instance.TrackRichEvent("Click_GO", new System.Collections.Generic.Dictionary<string, string>());
        MonoSingleton<GameMgr>.instance.StartGame();
    }

    public void ShowOptions()
    {
        Audio.PlayClip(ResMgr.instance.sounds.click);
        UIMgr.Open("OptionsPanel", false);
        Time.timeScale = 0;
    }

    public void ShowGarage()
    {
        Audio.PlayClip(ResMgr.instance.sounds.click);
        UIMgr.Open("GaragePanel", false);
        Time.timeScale = 0;
    }

    
    /// <summary>
    /// Direct ad triggers that pass no callbacks.
    /// </summary>
    public void OnClickBanner()
    {
        ADManager.Instance.MoPubBannerShow(null, null, null);
    }
    public void OnClickInter()
    {
        ADManager.Instance.MoPubInterstitialShow(null, null, null, null);
    }
    public void OnClickRewardVideo()
    {
        ADManager.Instance.MoPubRewardedVideoShow(null, null, null, null, null, null);
    }

}
