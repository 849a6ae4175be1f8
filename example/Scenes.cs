/*
 * Builds both scenes and the whole UI in code. Each builder creates its roots inactive, attaches
 * components and fills their fields, then activates the roots in the order of its foreach array,
 * so no component wakes before the objects it refers to are set. Each panel is one object, named
 * after its UIPanel type, under UIRoot. Each button is a Clickable that names a target component
 * and method, which Host.Click checks and Host.Screen prints. Small helpers create plain children,
 * RectTransform children, labels, localized labels, images and buttons.
 */
using Assets.Scripts.Managers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A button's onClick as the scene holds it: the component and the public method it calls, with
/// the button's own object as the argument when passSelf is set (the garage's tab toggles).
/// </summary>
public class Clickable : MonoBehaviour
{
    public MonoBehaviour target;
    public string method;
    /// <summary>
    /// When set, Host.Screen adds the button's own path to its click command, so Host.Click passes
    /// that object's component. A garage tab thereby passes its Toggle, which is switched on first.
    /// </summary>
    public bool passSelf;
}

/// <summary>
/// The two scenes as the editor holds them. Roots are built inactive, given their fields, then
/// activated in the order Unity's loader would wake them.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Scene 0: everything in it keeps itself across loads.
    /// </summary>
    public static void Boot()
    {
        GameObject ctrl = Root("GameCtrl");
        ctrl.AddComponent<GameCtrl>();
        GameObject localization = Root("LocalizationManager");
        localization.AddComponent<LocalizationManager>();
        GameObject ads = Root("ADManager");
        ads.AddComponent<ADManager>();
        // UI() also builds its root inactive, so it can wake in order with the other roots.
        GameObject ui = UI();
        // Activation order: GameCtrl, LocalizationManager, ADManager, then UIRoot.
        foreach (GameObject go in new[] { ctrl, localization, ads, ui })
        {
            go.SetActive(true);
        }
    }

    /// <summary>
    /// Scene 1, loaded by GameCtrl and on every reset.
    /// </summary>
    public static void Street()
    {
        GameObject mgr = Root("GameMgr");
        GameMgr game = mgr.AddComponent<GameMgr>();
        game.cars = Prefabs.cars;
        game.policeCar = Prefabs.police;
        // The three cheapest cars, Hatchback, Taxi and Sedan, are the starting cars.
        game.startingCars = new[] { Prefabs.cars[0], Prefabs.cars[1], Prefabs.cars[2] };
        GameObject scene = Root("SceneMgr");
        scene.AddComponent<SceneMgr>().roadsPoolLen = 8;
        GameObject res = Root("ResMgr");
        ResMgr resMgr = res.AddComponent<ResMgr>();
        resMgr.prefabs = Prefabs.res;
        resMgr.sounds = Prefabs.sounds;
        GameObject cam = Root("Main Camera");
        cam.transform.rotation = Quaternion.Euler(35f, 0f, 0f);
        cam.AddComponent<Camera>();
        GameCamera gameCamera = cam.AddComponent<GameCamera>();
        // The shake curve rises to 1 at 0.2 and falls back to 0 at 1. The finish curve overshoots
        // to 1.05 at 0.8, then settles at 1.
        gameCamera.shakeCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.2f, 1f), new Keyframe(1f, 0f));
        gameCamera.finishCutsceneCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.8f, 1.05f), new Keyframe(1f, 1f));
        // Activation order: GameMgr, SceneMgr, ResMgr, then the camera.
        foreach (GameObject go in new[] { mgr, scene, res, cam })
        {
            go.SetActive(true);
        }
    }

    static GameObject UI()
    {
        GameObject go = Root("UIRoot");
        go.AddComponent<RectTransform>().sizeDelta = new Vector2(720f, 1280f);
        go.AddComponent<Canvas>().scaleFactor = 1.5f;
        UIRoot root = go.AddComponent<UIRoot>();
        Transform t = go.transform;
        root.uiCamera = Child("UICamera", t).AddComponent<Camera>();
        root.tapMask = Img(t, "tapMask").gameObject;
        root.blankAD = Child("BlankAD", t).AddComponent<BlankAD>();
        Child("EventSystem", t).AddComponent<EventSystem>();
        // This camera has no field on UIRoot; it is handed to the pump-car preview through
        // PumpCarPanel.
        Camera preview = Child("PreviewCamera", t).AddComponent<Camera>();
        root.sprites = new UIRoot.Sprites
        {
            btnNormal = new Sprite { name = "btn_normal" },
            btnRare = new Sprite { name = "btn_rare" },
            btnEpic = new Sprite { name = "btn_epic" },
            BtnLegendary = new Sprite { name = "btn_legendary" },
            buttonLocked = new Sprite { name = "btn_locked" },
        };

        // Panels follow five utility children, so MainPanel is child 5 of UIRoot. Index-based
        // paths depend on this order.
        MainPanel(t);
        GamePanel(t);
        GameOverPanel(t);
        GaragePanel(t);
        PumpCarPanel(t, preview);
        OptionsPanel(t);
        // WaitingPanel needs only its label, so it is built here rather than in its own method.
        WaitingPanel waiting = Panel<WaitingPanel>(t, out Transform w);
        waiting.single = false;
        waiting.txt_Waiting = Label(w, "txt_Waiting");
        return go;
    }

    static void MainPanel(Transform ui)
    {
        MainPanel p = Panel<MainPanel>(ui, out Transform t);
        p.txt_LevelName = Label(t, "txt_LevelName");
        p.txt_Level = Label(t, "txt_Level");
        Localized(t, "txt_Target", "target");
        p.txt_Earn = Label(t, "txt_Earn");
        // The start button's label sits inside the button and is localized with the key "start".
        Localized(Button(t, "btn_Start", p, "StartGame").transform, "txt_Start", "start");
        Button(t, "btn_Options", p, "ShowOptions");
        Button(t, "btn_Garage", p, "ShowGarage");
        // Starts hidden. Because a button names ClickAd, Host.Click rejects that method until code
        // shows the button.
        p.btn_Ad = Button(t, "btn_Ad", p, "ClickAd", false);
        Button(t, "btn_Banner", p, "OnClickBanner");
        Button(t, "btn_Interstitial", p, "OnClickInter");
        Button(t, "btn_Video", p, "OnClickRewardVideo");
    }

    static void GamePanel(Transform ui)
    {
        GamePanel p = Panel<GamePanel>(ui, out Transform t);
        p.txt_Score = Label(t, "txt_Score");
        p.txt_CarNum = Label(t, "txt_CarNum");
        p.progress = Ui("progress", t).AddComponent<Slider>();
        Image guide = Img(t, "guide");
        guide.color = new Color(0f, 0f, 0f, 0.3f);
        Localized(guide.transform, "txt_top", "tutorial");
        p.txt_Press = Label(guide.transform, "txt_Press");
        p.guide = guide.gameObject;
        // The tutorial guide, with its press label, starts hidden.
        p.guide.SetActive(false);
    }

    static void GameOverPanel(Transform ui)
    {
        GameOverPanel p = Panel<GameOverPanel>(ui, out Transform t);
        p.winObj = Ui("winObj", t);
        Localized(p.winObj.transform, "txt_Win", "win");
        // The win and lose blocks start hidden, and the four buttons below are created hidden too.
        p.winObj.SetActive(false);
        p.loseObj = Ui("loseObj", t);
        Localized(p.loseObj.transform, "txt_Lose", "lose");
        p.loseObj.SetActive(false);
        p.levelName = Label(t, "levelName");
        p.levelTxt = Label(t, "levelTxt");
        p.earnText = Label(t, "earnText");
        p.scoreText = Label(t, "scoreText");
        p.scrollbar = Ui("scrollbar", t).AddComponent<Slider>();
        p.btn_agin = Button(t, "btn_agin", p, "OnAgainBtnClick", false);
        p.btn_Ad = Button(t, "btn_Ad", p, "ClickAD", false);
        p.btn_GetCar = Button(t, "btn_GetCar", p, "GetCar", false);
        p.btn_Goon = Button(t, "btn_Goon", p, "Continue", false);
    }

    static void GaragePanel(Transform ui)
    {
        GaragePanel p = Panel<GaragePanel>(ui, out Transform t);
        Localized(t, "txt_Title", "garage");
        Transform tabs = Ui("Tabs", t).transform;
        string[] names = { "All", "Common", "Rare", "Epic", "Legendary", "Legendary2" };
        // Six toggles, with only Tab_0 on. With passSelf set, Screen prints, for example, "[click
        // GaragePanel OnTabValChange GaragePanel/Tabs/Tab_2]".
        for (int i = 0; i < names.Length; i++)
        {
            GameObject tab = Ui("Tab_" + i, tabs);
            tab.AddComponent<Toggle>().isOn = i == 0;
            Clickable click = tab.AddComponent<Clickable>();
            click.target = p;
            click.method = "OnTabValChange";
            click.passSelf = true;
            Label(tab.transform, "txt", names[i]);
        }
        p.carsParent = Ui("Cars", t).transform;
        p.formation = Ui("Formation", t).transform;
        p.btn_Area = Button(t, "btn_Area", p, "OnBtnAreaClick", false);
        Button(t, "btn_Help", p, "HelpInterface");
        Button(t, "btn_Close", p, "CloseGarage");
        GameObject help = Ui("HelpInterface", t);
        Localized(help.transform, "txt_Help", "garage_help");
        Button(help.transform, "btn_Back", p, "CloseHelpInterface");
        help.SetActive(false);

        // The car tile is a template: it is hidden and kept as itemTemplate. Tapping a tile calls
        // Click on its own CarItem.
        GameObject tile = Ui("CarItem", t);
        CarItem item = tile.AddComponent<CarItem>();
        item.background = tile.AddComponent<Image>();
        Clickable tap = tile.AddComponent<Clickable>();
        tap.target = item;
        tap.method = "Click";
        Transform c = tile.transform;
        item.img_Car = Img(c, "img_Car");
        item.txt_Name = Label(c, "txt_Name");
        item.txt_ParkingBonus = Label(c, "txt_ParkingBonus");
        item.txt_LevelBonus = Label(c, "txt_LevelBonus");
        item.new_Flag = Label(c, "new_Flag", "NEW").gameObject;
        item.ready_Flag = Label(c, "ready_Flag", "READY").gameObject;
        item.info = Ui("info", c);
        item.txt_Desc = Label(item.info.transform, "txt_Desc");
        item.btn_Formation = Button(item.info.transform, "btn_Formation", item, "OnFormation");
        // The info block, with its formation button, starts hidden.
        item.info.SetActive(false);
        GameObject replace = Ui("replace", c);
        Label(replace.transform, "txt_Replace", "REPLACE");
        item.replace = replace.AddComponent<Animator>();
        replace.SetActive(false);
        // Hidden, so the template itself never shows in Screen.
        tile.SetActive(false);
        p.itemTemplate = item;
    }

    static void PumpCarPanel(Transform ui, Camera previewCamera)
    {
        PumpCarPanel p = Panel<PumpCarPanel>(ui, out Transform t);
        // The draw's clips: the intro, then "state2" (the reveal) whose end calls OnResult.
        p.animator = p.gameObject.AddComponent<Animator>();
        p.animator.defaultState = "state1";
        p.animator.SetStateLength("state1", 1f);
        p.animator.SetStateLength("state2", 1f);
        // The end of state2 triggers OnResult on the panel.
        p.animator.AddStateEvent("state2", "OnResult");
        Localized(t, "txt_Title", "new_car");

        p.running = Ui("running", t);
        // Tapping the running area calls ClickCar.
        Clickable open = p.running.AddComponent<Clickable>();
        open.target = p;
        open.method = "ClickCar";
        p.backgrounds = new Image[3];
        p.cars = new Image[3];
        p.txt_nums = new Text[3];
        p.txt_names = new Text[3];
        // Three cards, each with a background, a car image, a number label and a name label.
        for (int i = 0; i < 3; i++)
        {
            GameObject card = Ui("card" + i, p.running.transform);
            p.backgrounds[i] = card.AddComponent<Image>();
            p.cars[i] = Img(card.transform, "img_Car");
            p.txt_nums[i] = Label(card.transform, "txt_Num");
            p.txt_names[i] = Label(card.transform, "txt_Name");
        }

        p.result = Ui("result", t);
        Transform r = p.result.transform;
        p.result_bg = p.result.AddComponent<Image>();
        p.reultCar = Img(r, "img_Car");
        GameObject preview = Ui("preview", r);
        RectTransform rect = preview.GetComponent<RectTransform>();
        rect.anchoredPosition = new Vector2(0f, 200f);
        // Places the 400 by 300 preview 200 units above the result's centre, drawn by the shared
        // preview camera.
        rect.sizeDelta = new Vector2(400f, 300f);
        preview.AddComponent<UICameraRect>()._camera = previewCamera;
        Child("fx", r).AddComponent<ParticleSystem>();
        p.result_name = Label(r, "result_name");
        p.result_num = Label(r, "result_num");
        p.txt_name = Label(r, "txt_name");
        p.txt_level = Label(r, "txt_level");
        p.txt_earn = Label(r, "txt_earn");
        p.txt_speed = Label(r, "txt_speed");
        p.jiantou = Label(r, "jiantou", "^").gameObject;
        p.btn_Ad = Button(r, "btn_Ad", p, "ClickAd", false);
        p.btn_Sure = Button(r, "btn_Sure", p, "SureBtnClick", false);
        // The result block stays hidden until a draw shows it.
        p.result.SetActive(false);
    }

    static void OptionsPanel(Transform ui)
    {
        OptionsPanel p = Panel<OptionsPanel>(ui, out Transform t);
        Localized(t, "txt_Title", "options");
        Transform sound = Button(t, "btn_Sound", p, "ToggleSound").transform;
        // The sound button holds named on and off icons, which the panel can switch between.
        p.opensound = Img(sound, "sound_on", "icon_sound_on").gameObject;
        p.closd = Img(sound, "sound_off", "icon_sound_off").gameObject;
        Button(t, "btn_Vibration", p, "ToggleVibration");
        Button(t, "btn_Close", p, "CloseOptions");

        GameObject secret = Ui("Secret", t);
        SecretMenu menu = secret.AddComponent<SecretMenu>();
        Clickable tap = secret.AddComponent<Clickable>();
        tap.target = menu;
        // Tapping Secret calls SecretButtonClick. The hidden secretMenu holds the version label.
        tap.method = "SecretButtonClick";
        menu.versionInfo = Prefabs.version;
        menu.secretMenu = Ui("secretMenu", secret.transform);
        menu.versionText = Label(menu.secretMenu.transform, "txt_Version");
        menu.secretMenu.SetActive(false);
    }

    /// <summary>
    /// A scene root, inactive until the scene's objects are all set.
    /// </summary>
    static GameObject Root(string name)
    {
        var go = new GameObject(name);
        // The root has no parent and stays inactive until its builder activates it.
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// A plain object without a RectTransform, used for cameras, systems and prefab parts.
    /// </summary>
    public static GameObject Child(string name, Transform parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        return go;
    }

    static GameObject Ui(string name, Transform parent)
    {
        var go = new GameObject(name);
        // The RectTransform is added before parenting, so the object is a UI element from the
        // start.
        go.AddComponent<RectTransform>();
        go.transform.SetParent(parent);
        return go;
    }

    static T Panel<T>(Transform ui, out Transform t) where T : UIPanel
    {
        // The panel object is named after its type, so Screen headers and paths read, for example,
        // "MainPanel".
        GameObject go = Ui(typeof(T).Name, ui);
        t = go.transform;
        return go.AddComponent<T>();
    }

    public static Text Label(Transform parent, string name, string text = "")
    {
        Text label = Ui(name, parent).AddComponent<Text>();
        // The default text is empty, and Dump skips empty labels until code fills them.
        label.text = text;
        return label;
    }

    static Text Localized(Transform parent, string name, string key)
    {
        Text label = Label(parent, name);
        // The label starts empty and stores only the lookup key in LocalizedText.
        label.gameObject.AddComponent<LocalizedText>().key = key;
        return label;
    }

    static Image Img(Transform parent, string name, string sprite = null)
    {
        Image image = Ui(name, parent).AddComponent<Image>();
        // A sprite is created only when a name is given; otherwise the image has none, and Dump
        // prints no sprite for it.
        if (sprite != null)
        {
            image.sprite = new Sprite { name = sprite };
        }
        return image;
    }

    static GameObject Button(Transform parent, string name, MonoBehaviour target, string method, bool active = true)
    {
        GameObject go = Ui(name, parent);
        Clickable click = go.AddComponent<Clickable>();
        click.target = target;
        click.method = method;
        // Buttons are active by default. Passing false hides them, and Host.Click then rejects
        // their method.
        go.SetActive(active);
        return go;
    }
}
