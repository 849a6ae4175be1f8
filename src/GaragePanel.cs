/*
 * Builds the garage screen: a grid with one tile per vehicle model from GameMgr, plus a fixed row
 * of formation slots created once in Awake. Each OnEnable rebuilds the grid, empties the slots,
 * refills them from the saved inFormation flags and recounts the static inFormationNum. Rarity
 * tabs filter the grid, Refresh redraws the grid tiles after a swap, and ShowReplace toggles the
 * replace animation on the slots. Closing the garage marks every car as seen, saves the data, and
 * returns either to the main screen or to a fresh start after a game over.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GaragePanel : UIPanel
{
    public Transform carsParent;
    public CarItem itemTemplate;
    public Transform formation;
    public GameObject btn_Area;

    /// <summary>
    /// Number of filled formation slots. Init recounts it and onFormation adjusts it; because it is
    /// static, it is shared across instances.
    /// </summary>
    static public int inFormationNum = 0;
    CarRarity curTab;

    private List<CarItem> cars;
    private List<CarItem> formations;

    public override void Awake()
    {
        base.Awake();
        Stc.garage = this;
        // The template stays hidden; only its clones are shown.
        itemTemplate.gameObject.SetActive(false);
        formations = new List<CarItem>();

        // Slots are created once and reused for the panel's lifetime; Init only empties them.
        for (int i = 0; i < DataMgr.inFormationCount; i++)
        {
            CarItem item = Instantiate(itemTemplate);
            item.transform.SetParent(formation);
            // SetParent keeps world scale by default, so the local scale is reset to 1 to fit the
            // layout.
            item.GetComponent<RectTransform>().localScale = Vector3.one;
            item.gameObject.SetActive(true);
            // Marks the clone as a formation slot, which changes how CarItem.Refresh and
            // CarItem.Click treat it.
            item.InFormation = true;
            item.Empty();
            formations.Add(item);
        }
    }

    private void OnEnable()
    {
        curTab = CarRarity.None;
        Init();
    }

    private void Init()
    {
        btn_Area.SetActive(false);
        inFormationNum = 0;
        cars = new List<CarItem>();
        foreach (var item in formations)
        {
            item.Empty();
        }

        // Passing true also finds tiles hidden by a rarity tab, so those are destroyed too.
        CarItem[] items = carsParent.GetComponentsInChildren<CarItem>(true);
        foreach (var item in items)
        {
            Destroy(item.gameObject);
        }

        CarItem carItem;
        foreach (var item in MonoSingleton<GameMgr>.instance.cars)
        {
            carItem = Add2List(item);
            cars.Add(carItem);
            // Cars flagged in the saved data fill the first empty slots in model order; once the
            // slots are full, further flagged cars are counted but not placed.
            if (carItem.carData != null && carItem.carData.inFormation)
            {
                Add2Formation(item);
                inFormationNum++;
            }
        }
    }

    private CarItem Add2List(VehicleModel model)
    {
        CarItem item = Instantiate(itemTemplate);
        item.gameObject.SetActive(true);
        item.SetData(model, onFormation);
        item.transform.SetParent(carsParent);
        item.GetComponent<RectTransform>().localScale = Vector3.one;
        // Each new tile goes to the top, then SortChildren moves owned tiles ahead of locked ones.
        item.transform.SetAsFirstSibling();
        SortChildren(carsParent);
        return item;
    }

    private void Add2Formation(VehicleModel model)
    {
        foreach (var item in formations)
        {
            // Fills the first slot marked empty; when every slot is filled, the model is not
            // placed.
            if (item.isEmpty)
            {
                item.SetData(model, onFormation);
                break;
            }
        }
    }

    /// <summary>
    /// Callback passed to every tile through SetData, with three cases. A formation slot clears
    /// itself and the matching grid tile's ready flag. A grid car flagged inFormation is placed in
    /// a slot. Any other grid car is removed from the slot holding the same car name.
    /// </summary>
    void onFormation(CarItem item)
    {
        if (item.InFormation)
        {
            // Keeps the count from dropping below zero when nothing is placed.
            if (inFormationNum < 1)
            {
                return;
            }

            CarItem[] items = carsParent.GetComponentsInChildren<CarItem>();
            foreach (var _item in items)
            {
                if (_item.model.carName == item.model.carName)
                {
                    _item.ready_Flag.SetActive(false);
                    break;
                }
            }
            inFormationNum--;

            item.Empty();
        }
        else if (item.carData != null && item.carData.inFormation)
        {
            Add2Formation(item.model);
            inFormationNum++;
        }
        else
        {
            if (inFormationNum < 1)
            {
                return;
            }
            foreach (var _item in formations)
            {
                if (_item.model.carName == item.model.carName)
                {
                    _item.Empty();
                    break;
                }
            }
            inFormationNum--;
        }
    }

    //排序函数

    private void SortChildren(Transform tran)
    {
        foreach (Transform item in tran)
        {
            var carItem = item.GetComponent<CarItem>();
            if (carItem.carData != null)
            {
                item.SetAsFirstSibling();
            }
        }
    }

    #region 事件
    public void OnTabValChange(Toggle tab)
    {
        Audio.PlayClip(ResMgr.instance.sounds.click);

        if (tab.isOn)
        {
            // Toggle names carry the rarity number after an underscore, so a toggle named Tab_2
            // selects (CarRarity)2. Selecting the current tab again is ignored.
            int rarity = int.Parse(tab.name.Split('_')[1]);
            if (rarity == (int)curTab)
            {
                return;
            }
            curTab = (CarRarity)rarity;
            ChooseItems(curTab);
        }
    }

    private void ChooseItems(CarRarity rarity)
    {
        CarItem[] items = carsParent.GetComponentsInChildren<CarItem>(true);
        foreach (var item in items)
        {
            // CarRarity.None shows every tile; OnEnable also resets the tab to it.
            item.gameObject.SetActive(item.model.rarity == rarity || rarity == CarRarity.None);
        }
    }
    #endregion
    /// <summary>
    /// Redraws grid tiles only; CarItem.Click updates the formation slot itself.
    /// </summary>
    public void Refresh()
    {
        foreach (var item in cars)
        {
            item.Refresh();
        }
    }

    public void CloseGarage()    //点击按钮关闭车库
    {
        Audio.PlayClip(ResMgr.instance.sounds.click);
        // Closing clears every new flag, so a new badge shows only until the garage is closed
        // once.
        foreach (var item in DataMgr.data.cars)
        {
            item.isNew = false;
        }
        // After a game over, closing resets the game to the start state instead of returning to
        // the main screen.
        if (GameMgr.gameState != GameState.GameOver)
        {
            Stc.uiRoot.ShowMain();
        }
        else
        {
            MonoSingleton<GameMgr>.instance.Reset(GameState.Start);
        }
        DataMgr.data.Save();
    }

    public void HelpInterface()   //打开说明页面
    {
        Audio.PlayClip(ResMgr.instance.sounds.click);
        this.gameObject.transform.Find("HelpInterface").gameObject.SetActive(true);
    }

    public void CloseHelpInterface()    //关闭说明页面
    {
        Audio.PlayClip(ResMgr.instance.sounds.click);
        this.gameObject.transform.Find("HelpInterface").gameObject.SetActive(false);
    }

    public void OnBtnAreaClick()
    {
        ShowReplace(false);
    }

    /// <summary>
    /// The backdrop button appears with the animations, so a click outside the slots cancels them
    /// through OnBtnAreaClick.
    /// </summary>
    public void ShowReplace(bool show=true)
    {
        btn_Area.SetActive(show);
        foreach (CarItem item in formations)
        {
            item.replace.gameObject.SetActive(show);
        }
    }
}
