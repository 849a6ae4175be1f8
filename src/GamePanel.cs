/*
 * Shows the in-round score, drive count and progress bar, and runs the hold-and-release tutorial
 * overlay. ShowGuide stops the player and the incoming car. Update turns them back on at the first
 * press and starts ShowRelease to change the prompt; on release it parks the car and calls
 * HideGuide. The isGuiding and isPressed flags keep each step from running twice.
 */
using Assets.Scripts.Managers;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GamePanel : UIPanel
{
    public Slider progress;                 //进度条
    public Text txt_Score;                  //显示得分文本
    public Text txt_CarNum;                 //当前行驶次数
    public GameObject guide;                //指导界面

    public Text txt_Press;
    bool isPressed;
    bool isGuiding;
    public override void Awake()
    {
        base.Awake();
        Stc.gamePanel = this;
    }

    private void OnEnable()
    {
        // Each time the panel is shown, the bar snaps to its value and any leftover tutorial is
        // cleared.
        Refresh(true);
    }

    /// <summary>
    /// 刷新游戏界面
    /// </summary>
    /// <param name="reset"></param>
    public void Refresh(bool reset = false)
    {
        // Coroutines cannot start on an inactive object, so refreshes are skipped while the panel
        // is hidden; OnEnable catches up later.
        if (!gameObject.activeSelf)  //没有激活直接退出
            return;
        txt_Score.text = DataMgr.score.ToString();
        txt_CarNum.text = DataMgr.curDrivingCount.ToString();
        if (reset)
        {
            HideGuide();
            // A reset sets the bar at once; otherwise the bar animates from its current value.
            progress.value = DataMgr.score / DataMgr.customsScore;
        }
        else
        {
            StartCoroutine(OnScrollBar());
        }
    }

    IEnumerator OnScrollBar()
    {
        var tarVal = DataMgr.score / DataMgr.customsScore;
        var baseVal = progress.value;
        float t = 0;
        while (t < 1)
        {
            // Lerps from the value held at the start, over about 1.25 seconds because t grows by
            // 0.8 per second.
            progress.value = Mathf.Lerp(baseVal, tarVal, t);
            t += Time.deltaTime * 0.8f;
            yield return null;
        }
    }

    private void Update()
    {
        // isPressed makes this branch run once per tutorial, even though GetMouseButton stays true
        // while the button is held.
        if (!isPressed && isGuiding && Input.GetMouseButton(0))     //isPress为flag
        {
            isPressed = true;
            txt_Press.text = string.Empty;
            Stc.player.enabled = true;
            if (Stc.comingCar != null)
            {
                Stc.comingCar.enabled = true;
            }
            Stc.player.ParkGuide();
            StartCoroutine(ShowRelease());
        }
        // Releasing ends the tutorial; a release can arrive before ShowRelease has finished its
        // delay.
        if (isGuiding && Input.GetMouseButtonUp(0))
        {
            Stc.player.ParkGuideCar();
            HideGuide();
        }
    }

    public void ShowGuide()
    {
        // Stops a second call from disabling the player again while a tutorial is running.
        if (isGuiding)
        {
            return;
        }
        isGuiding = true;
        guide.SetActive(true);
        txt_Press.text = "Hold";
        Stc.player.enabled = false;
        if (Stc.comingCar != null)
        {
            Stc.comingCar.enabled = false;
        }
    }

    IEnumerator ShowRelease()
    {
        guide.GetComponent<Image>().color = new Color(0, 0, 0, 0);
        transform.Find("guide/txt_top").gameObject.SetActive(false);
        // Waits on scaled time. After 0.8 seconds the prompt changes only if a release has not
        // already closed the guide.
        yield return new WaitForSeconds(0.8f);
        if (guide.activeSelf)
        {
            txt_Press.text = "Relase";
            guide.GetComponent<Image>().color = new Color(0, 0, 0, 0.3f);
        }
    }

    /// <summary>
    /// Puts back the overlay tint and top text that ShowRelease turned off, so the next tutorial
    /// starts as it did the first time.
    /// </summary>
    void HideGuide()
    {
        guide.SetActive(false);
        txt_Press.text = "Hold";
        isPressed = false;
        isGuiding = false;
        guide.GetComponent<Image>().color = new Color(0, 0, 0, 0.3f);
        transform.Find("guide/txt_top").gameObject.SetActive(true);
    }
}
