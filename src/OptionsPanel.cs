/*
 * Options screen that toggles sound and vibration, saves the settings and shows the sound icon
 * that matches the current state.
 */
using UnityEngine;

public class OptionsPanel : UIPanel
{
    public GameObject closd;       //按钮选项
    public GameObject opensound;   //音频选项

    private void OnEnable()
    {
        Refresh();
    }

    public void Refresh()  //刷新
    {
        // Refresh also starts or stops the background track, so a toggle takes effect at once.
        if (Audio.enabled)
        {
            opensound.SetActive(true);     //打开音频1
            closd.SetActive(false);        //关闭音频2
            Audio.PlayTrack(ResMgr.instance.sounds.bgMusic,true);
        }
        else
        {
            closd.SetActive(true);        //打开音频2
            opensound.SetActive(false);   //关闭音频1
            Audio.StopAllMusic();                   //关闭音乐
        }
    }

    public void ToggleSound()     //挂在music按钮上，执行音频切换函数
    {
        Audio.PlayClip(ResMgr.instance.sounds.click);
        Audio.enabled = !Audio.enabled;
        Refresh();
        Prefs.SaveGameSettings();
    }

    //震动按钮
    public void ToggleVibration()
    {
        // Refresh here only redraws the sound icons and music.
        Vibration.isEnabled = !Vibration.isEnabled;
        Refresh();
        Prefs.SaveGameSettings();
        Vibration.Vibrate();
    }

    public void CloseOptions()   //点击物体调用此函数
    {
        Audio.PlayClip(ResMgr.instance.sounds.click);
        Stc.uiRoot.ShowMain();
    }


}
