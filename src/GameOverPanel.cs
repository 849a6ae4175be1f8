/*
 * Shows the end-of-round screen. OnGameOver compares the round score with the level target,
 * switches between the win and lose layouts, logs an analytics event, decides which ads to offer,
 * fills the texts and animates the progress bar. On a loss, the revive button can play a rewarded
 * video, and the again button may first show an interstitial; both paths lead to Continue, which
 * either revives the player or resets the game. The private showAd flag carries the interstitial
 * decision from OnGameOver to OnAgainBtnClick.
 */
using Assets.Scripts.Managers;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GameOverPanel : UIPanel
{
    public GameObject winObj;                  //胜利UI
    public GameObject loseObj;                 //失败UI
    public GameObject btn_agin;                //重新开始按钮

    public Text levelTxt;                      //当前关卡文本
    public Text earnText;                      //收入文本
    public Text levelName;                     //关卡名称文本
    public Text scoreText;                     //得分文本
    public Slider scrollbar;                   //进度条

    public GameObject btn_Ad;                   //观看视频按钮
    public GameObject btn_GetCar;               //领取赛车
    public GameObject btn_Goon;                 //再来一次

    private bool showAd;
    public override void Awake()
    {
        base.Awake();
        // Registers the panel in Stc so other code can reach it.
        Stc.gameOver = this;
    }

    public void GetCar()
    {
        AppsFlyerTool.Instance.TrackRichEvent("Click_GetCar", new System.Collections.Generic.Dictionary<string, string>());
        Audio.PlayClip(ResMgr.instance.sounds.click);
        UIMgr.Open("PumpCarPanel", false);
        // Pauses the game while the car prize panel is open; its confirm button sets timeScale
        // back to 1 when the state is GameOver.
        Time.timeScale = 0;
    }

    public void Continue()
    {
        Close(true);
        // ClickAD's rewarded video sets hasExtraDrivingCount; with it the player revives instead
        // of the game resetting to the start state.
        if (GameMgr.hasExtraDrivingCount)
        {
            MonoSingleton<GameMgr>.instance.Revive();
        }
        else
        {
            MonoSingleton<GameMgr>.instance.Reset(GameState.Start);
        }
        
    }

    public void OnAgainBtnClick()
    {
        Audio.PlayClip(ResMgr.instance.sounds.click);
        AppsFlyerTool.Instance.TrackRichEvent("Click_Again", new System.Collections.Generic.Dictionary<string, string>());
        // showAd holds the interstitial decision made in OnGameOver. The same handler is passed
        // for both callbacks, so either path continues the game.
        if (showAd && ADManager.Instance.MopubInterstitialAvailable(true))
        {
            ADManager.Instance.MoPubInterstitialShow(null, null, OnMoPubInterstitialFinished, OnMoPubInterstitialFinished);
        }
        else
        {
            Continue();
        }
        // Cleared so a later press without a new game over goes straight to Continue.
        showAd = false;
    }

    void OnMoPubInterstitialFinished()
    {
        Continue();
    }

    public void ClickAD()
    {
        btn_Ad.SetActive(false);
        AppsFlyerTool.Instance.TrackRichEvent("Click_WatchAdRevive", new System.Collections.Generic.Dictionary<string, string>());
        ADManager.Instance.MoPubRewardedVideoShow(null,null,null,delegate()
        {
            // The continue button appears, and the extra drive is granted, only inside the reward
            // callback.
            btn_Goon.SetActive(true);
            GameMgr.hasExtraDrivingCount = true;
        },null,null);

    }

    //游戏结束
    public void OnGameOver()
    {

        btn_Goon.SetActive(false);
        // The round is won when the score reaches the level target; an equal score counts as a
        // win.
        if (DataMgr.score >= DataMgr.customsScore)
        {
            AppsFlyerTool.Instance.TrackRichEvent("Victory", new System.Collections.Generic.Dictionary<string, string>());

            btn_Ad.SetActive(false);                     //不显示视频
            GameMgr.isWin = true;
            winObj.SetActive(true);                     //显示胜利UI
            loseObj.SetActive(false);                    //隐藏失败UI
            btn_agin.SetActive(false);                   //隐藏重新开始按钮
            btn_GetCar.SetActive(true);
            Audio.PlayClip(ResMgr.instance.sounds.win);  //播放胜利音效
        }
        else
        {
            AppsFlyerTool.Instance.TrackRichEvent("Game_over", new System.Collections.Generic.Dictionary<string, string>());

            GameMgr.isWin = false;
            winObj.SetActive(false);
            loseObj.SetActive(true);
            btn_agin.SetActive(true);
            btn_GetCar.SetActive(false);
            Audio.PlayClip(ResMgr.instance.sounds.lose);

            // While curDrivingCount is below drivingCount, the revive ad is offered only if the
            // gap is at least showAdDrivingCount, and then only with probability
            // gameOverAdChance1. For example, 5 minus 2 gives 3, which meets a threshold of 3, so
            // a random roll decides. Otherwise the ad is offered.
            if (DataMgr.curDrivingCount < MonoSingleton<SceneMgr>.instance.curEnv.drivingCount)
            {
                showAd = MonoSingleton<SceneMgr>.instance.curEnv.drivingCount - DataMgr.curDrivingCount >= MonoSingleton<SceneMgr>.instance.curEnv.showAdDrivingCount;
                if (showAd)
                {
                    showAd = Random.value < MonoSingleton<SceneMgr>.instance.curEnv.gameOverAdChance1;
                }
            }
            else
            {
                showAd = true;
            }

            // The revive button also needs a rewarded video to be ready.
            btn_Ad.SetActive(showAd && ADManager.Instance.MopubRewardedVideoAvailable(true));

            // showAd is reused here. When the revive ad was not chosen, it becomes the
            // interstitial decision: true once curDiedCount reaches showAdDieCount, otherwise true
            // by chance gameOverAdChance2. When the revive ad was chosen, even if no video was
            // ready, no interstitial follows.
            if (!showAd) //根据概率显示插屏广告
            {
                showAd = DataMgr.curDiedCount >= MonoSingleton<SceneMgr>.instance.curEnv.showAdDieCount;
                if (!showAd)
                {
                    showAd = Random.value < MonoSingleton<SceneMgr>.instance.curEnv.gameOverAdChance2;
                }
            }
            else
            {
                showAd = false;
            }
        }

        levelName.text = MonoSingleton<SceneMgr>.instance.curEnv.levelName;      // 设置关卡名

        earnText.text ="EARN " + DataMgr.customsScore.ToString();
        levelTxt.text = "LEVEL " + DataMgr.data.curLevel.ToString();
        scoreText.text = DataMgr.score.ToString();
        StartCoroutine(OnScrollBar());
    }

    //进度条滑动
    IEnumerator OnScrollBar()
    {
        // Fills the bar from 0 toward score divided by target in about 1.25 seconds, because t
        // grows by 0.8 per second. The loop stops once t reaches 1, so the last value set is from
        // t just below 1.
        var tarVal = DataMgr.score / DataMgr.customsScore;
        float t = 0;
        while (t < 1)
        {
            scrollbar.value = Mathf.Lerp(0, tarVal, t);
            t += Time.deltaTime * 0.8f;
            yield return null;
        }
    }
}
