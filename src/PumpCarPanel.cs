/*
 * Runs the car prize draw. OnStart takes three cars from the level's list or from all cars, shows
 * them, picks one as the prize and works out its bonus at the current and next level. Once the
 * intro animation has finished, ClickCar reveals the result, and OnResult shows the confirm button
 * and starts the earnings count-up that Update drives. The panel opens with Time.timeScale at 0,
 * so the animator, particles and timers run on unscaled time. SureBtnClick adds the car to the
 * saved data and leaves the panel.
 */
using Assets.Scripts.Managers;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PumpCarPanel : UIPanel
{
    /// <summary>
    /// Set when the prize came through a rewarded ad. It blocks the extra ad offer and the
    /// interstitial, and SureBtnClick clears it.
    /// </summary>
    public static bool adShow = false;
    public Animator animator;
    public GameObject running;
    public GameObject result;

    public Image[] backgrounds;
    public Image[] cars;
    public Text[] txt_nums;
    public Text[] txt_names;

    public Image result_bg;
    public Image reultCar;
    public Text result_name;
    public Text result_num;

    public Text txt_name;
    public Text txt_level;
    public Text txt_earn;
    public Text txt_speed;
    public GameObject btn_Ad;
    public GameObject btn_Sure;

    public GameObject jiantou;

    VehicleModel curCar;
    bool click;
    ParticleSystem[] particles;
    /// <summary>
    /// Bonus gain still to be counted up on the earnings text; it is 0 for a car not yet owned.
    /// </summary>
    int upVal;               //存放earning的值
    bool showSureBtn;
    bool ShowAdd;
    float timeSpan;
    float bt;
    float lastT;

    public override void Awake()
    {
        base.Awake();
        particles = result.GetComponentsInChildren<ParticleSystem>(true);
    }

    private void OnEnable()
    {
        OnStart();
    }

    private void OnStart()
    {
        running.SetActive(true);
        result.SetActive(false);
        var list = new System.Collections.Generic.List<VehicleModel>();
        VehicleModel[] cars;
        // pumpCars is a comma-separated list of indices into GameMgr.cars, so "0,3" draws from the
        // first and fourth models; an empty value or -1 means all cars.
        if (!string.IsNullOrEmpty(MonoSingleton<SceneMgr>.instance.curEnv.pumpCars) && MonoSingleton<SceneMgr>.instance.curEnv.pumpCars != "-1")   //是否有关卡车辆
        {
            string[] ss = MonoSingleton<SceneMgr>.instance.curEnv.pumpCars.Split(',');
            cars = new VehicleModel[ss.Length];
            for (int i = 0; i < ss.Length; i++)
            {
                cars[i] = MonoSingleton<GameMgr>.instance.cars[int.Parse(ss[i])];
            }
        }
        else
        {
            cars = MonoSingleton<GameMgr>.instance.cars;
        }
        // 获取赛车  //车辆产生
        for (int i = 0; i < 3; i++)
        {
            var car = MonoSingleton<GameMgr>.instance.GetNextCar(cars, false);//随机获取下一位车
            list.Add(car);          //随机获取车加入列表
            backgrounds[i].sprite = Stc.uiRoot.GetCarRaritySprite(car.rarity);
            this.cars[i].sprite = Resources.Load<Sprite>(string.Format("Cars/{0}", car.name));
            txt_nums[i].text = car.parkingBonus.ToString();
            txt_names[i].text = car.carName;
        }
        // The prize is one of the three shown; the integer Random.Range excludes its upper bound,
        // so any of the three indices can come up.
        curCar = list[UnityEngine.Random.Range(0, list.Count)];   //随机获取列表中的汽车

        upVal = 0;
        // For an owned car, earning is the bonus at the current level and upVal is the gain to the
        // next; bonuses of 10 and 14 give earning 10 and upVal 4. For a new car, earning is the
        // level-1 bonus and upVal stays 0.
        int ownedNum = OwnedNum;    //车的级别
        int earning = curCar.GetParkingBonus(ownedNum);  //收入由级别决定，与数据表一致
        ownedNum++;

        if (ownedNum > 1)
        {
            upVal = curCar.GetParkingBonus(ownedNum) - earning;
        }
        else
        {
            earning = curCar.GetParkingBonus(ownedNum);
        }
        result_bg.sprite = Stc.uiRoot.GetCarRaritySprite(curCar.rarity);

        reultCar.sprite = Resources.Load<Sprite>(string.Format("Cars/{0}", curCar.name));
        // The result card shows the final value at once, while txt_earn starts at the old value
        // and counts up.
        result_num.text = (earning + upVal).ToString();    //获取汽车收入数
        txt_earn.text = earning.ToString();                //最终的汽车收入数
        txt_name.text = result_name.text = curCar.carName;   //获取汽车名字
        txt_level.text = ownedNum.ToString();              //获取汽车等级
        txt_speed.text = curCar.speed.ToString();          //获取速度
        click = false;
        btn_Sure.SetActive(false);
        btn_Ad.SetActive(false);
        showSureBtn = false;
        bt = 0;
        ShowAdd = false;
        jiantou.SetActive(false);
    }

    public void Update()
    {
        // Unscaled mode keeps the animator running while time is paused.
        animator.updateMode = AnimatorUpdateMode.UnscaledTime;
        if (particles != null && result.activeSelf)
        {
            foreach (var item in particles)
            {
                // Particles are stepped by hand with unscaled time because their own clock stops
                // when timeScale is 0.
                item.Simulate(Time.unscaledDeltaTime, true,false);
            }
        }

        if (showSureBtn)
        {
            bt += Time.unscaledDeltaTime;
            // When an ad button is shown, the confirm button appears one second after OnResult,
            // leaving the ad button alone until then.
            if (bt > 1)
            {
                showSureBtn = false;
                btn_Sure.SetActive(true);
            }
        }
        //达到上升效果
        if(ShowAdd && (Time.realtimeSinceStartup - lastT) > timeSpan)
        {
            lastT = Time.realtimeSinceStartup;
            int val = int.Parse(txt_earn.text);
            if (upVal>0)
            {
                upVal--;
                val++;
                txt_earn.text = val.ToString();
            }
            else
            {
                ShowAdd = false;
                jiantou.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Saved owned count of the current car, or 0 when it has no record.
    /// </summary>
    int OwnedNum
    {
        get
        {
            int val = 0;
            foreach (var item in DataMgr.data.cars)
            {
                if (curCar.carName == item.name)
                {
                    val = item.ownedNum;
                    break;
                }
            }
            return val;
        }
    }

    public void ClickCar()
    {
        // Clicks are ignored until the current layer-0 animation state has played through once;
        // the click flag then blocks repeats.
        if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
        {
            return;
        }
        if (click)
        {
            return;
        }
        click = true;
        Audio.PlayClip(ResMgr.instance.sounds.getCarPrize);
        running.SetActive(false);
        result.SetActive(true);
        animator.Play("state2");
    }

    public void OnResult()
    {
        CheckAd();
        if (btn_Ad.activeSelf)
        {
            showSureBtn = true;
        }
        else
        {
            btn_Sure.SetActive(true);
        }

        // The tick length comes from the starting value as 0.5 divided by earning, so 20 gives
        // 0.025 seconds per step.
        ShowAdd = upVal > 0;
        if (ShowAdd)
        {
            timeSpan = 0.5f / float.Parse(txt_earn.text);
        }
    }

    private void CheckAd()
    {
        // No second ad is offered after an ad has already granted this draw.
        if (adShow)
        {
            return;
        }
        if (UnityEngine.Random.value < MonoSingleton<SceneMgr>.instance.curEnv.getCarAdChance)
        {
            btn_Ad.SetActive(ADManager.Instance.MopubRewardedVideoAvailable(true));
        }
        else
        {
            btn_Ad.SetActive(false);
        }
    }

    /// <summary>
    /// 点击观看广告
    /// </summary>
    public void ClickAd()
    {
        btn_Ad.SetActive(false);
        if (ADManager.Instance.MopubRewardedVideoAvailable(false))
        {
            ADManager.Instance.MoPubRewardedVideoShow(null, null, null,delegate()
            {
                adShow = true;
                // Turning the object off and on runs OnEnable again, giving a fresh draw with
                // adShow set.
                gameObject.SetActive(false);
                gameObject.SetActive(true);
            },null,null);
        }
    }

    /// <summary>
    /// Coroutine form of the count-up: it spreads upVal steps over about 0.5 seconds of scaled time
    /// and ends with a green caret after the value.
    /// </summary>
    IEnumerator ShowEarnNumAdd()
    {
        var val = int.Parse(txt_earn.text);
        var t = (0.5f / (upVal));
        while (upVal>0)
        {
            upVal--;
            val++;
            txt_earn.text = val.ToString();
            yield return new WaitForSeconds(t);
        }
        txt_earn.text = string.Format("{0} <color='#00ff00'>^</color>", val);
    }

    /// <summary>
    /// 点击确定是对车辆的处理
    /// </summary>
    public void SureBtnClick()
    {
        // The interstitial is shown only after level 1, and only when the prize did not come from
        // an ad.
        if (!adShow && DataMgr.data.curLevel > 1 && ADManager.Instance.MopubInterstitialAvailable(true))
        { 
            ADManager.Instance.MoPubInterstitialShow(null, null, null, null);
        }
        
        btn_Ad.SetActive(false);
        adShow = false;
        Audio.PlayClip(ResMgr.instance.sounds.click);
        bool isGet = false;
        // Getting a car again raises its owned count, which is its level; a first copy is added
        // with a count of 1.
        foreach (var item in DataMgr.data.cars)
        {
            if (curCar.carName == item.name)
            {
                item.ownedNum++;
                isGet = true;
                break;
            }
        }

        if (!isGet)
        {
            DataMgr.data.AddCar(curCar.carName, 1); 
        }
        DataMgr.data.Save();

        // Outside a game over this returns to the main screen; after a game over it opens the
        // garage and resumes time.
        if (GameMgr.gameState != GameState.GameOver)
        {
            Stc.uiRoot.ShowMain();
        }
        else
        {
            UIMgr.Open("GaragePanel", false);
            Time.timeScale = 1;
        }
    }
}
