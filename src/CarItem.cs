/*
 * Drives one car tile, either in the garage grid or in a formation slot. SetData stores a vehicle
 * model and calls Refresh, which finds the player's saved record by car name and fills the
 * sprites, flags and text from it; Empty turns a tile into a locked blank. Click moves a selected
 * grid car into a formation slot and toggles the info panel. The static curItem is shared by all
 * tiles, so opening one tile's info closes the one opened before it.
 */
using UnityEngine;
using UnityEngine.UI;

public delegate void OnCarItemClick(CarItem item);
public class CarItem : MonoBehaviour
{
    public static OnCarItemClick onCarItemClick;
    /// <summary>
    /// Last tile whose info panel Click opened, or null when none is open. It is shared by all
    /// tiles and is the car placed in a formation slot when a slot is clicked next.
    /// </summary>
    static CarItem curItem;

    public Image background;
    public Text txt_ParkingBonus;
    public Text txt_LevelBonus;
    public Text txt_Name;
    public Text txt_Desc;
    public Image img_Car;
    public GameObject info;
    public GameObject btn_Formation;
    public GameObject ready_Flag;
    public GameObject new_Flag;
    public Animator replace;

    [HideInInspector]
    public bool InFormation;
    [HideInInspector]
    public VehicleModel model;

    private System.Action<CarItem> onFormation;
    private CarData _carData;
    public CarData carData
    {
        get
        {
            return _carData;
        }
    }

    [HideInInspector]
    public bool isEmpty;

    public void Update()
    {
        // Set every frame while the replace animation is shown so it keeps playing when the garage
        // is open with Time.timeScale at 0.
        if (replace.gameObject.activeSelf)
        {
            replace.updateMode = AnimatorUpdateMode.UnscaledTime;
        }
    }

    public void SetData(VehicleModel model, System.Action<CarItem> onFormation)
    {
        isEmpty = false;
        this.model = model;
        this.onFormation = onFormation;
        Refresh();
        // Moves the tile and its children to layer 5, Unity's built-in UI layer.
        CustomHelper.SetLayerRecursively(gameObject, 5);
    }

    public void Refresh()
    {
        // Cleared first, so a model with no saved record leaves carData null and the tile is drawn
        // as locked.
        _carData = null;
        if (model != null)
        {
            foreach (var item in DataMgr.data.cars)
            {
                if (model.carName == item.name)
                {
                    _carData = item;
                    break;
                }
            }
        }

        // The formation button shows only for an owned car in the grid that is not already in the
        // formation.
        btn_Formation.SetActive(carData != null && !InFormation && !carData.inFormation);
        // Owned count serves as the level; it is 0 for a car not owned.
        int level = carData != null ? carData.ownedNum : 0;
        if (carData != null)
        {
            txt_Name.text = model.carName;
            background.sprite = Stc.uiRoot.GetCarRaritySprite(model.rarity);
            img_Car.gameObject.SetActive(true);
            img_Car.sprite = Resources.Load<Sprite>(string.Format("Cars/{0}", model.name));
            // Marks grid tiles whose car already sits in a formation slot.
            ready_Flag.SetActive(carData.inFormation && !InFormation);
            new_Flag.SetActive(carData.isNew);

            txt_ParkingBonus.text = model.GetParkingBonus(level).ToString();
        }
        else
        {
            txt_Name.text = string.Empty;
            background.sprite = Stc.uiRoot.sprites.buttonLocked;
            img_Car.gameObject.SetActive(false);
            ready_Flag.SetActive(false);
            new_Flag.SetActive(false);
            txt_ParkingBonus.text = "?";
        }

        txt_Desc.text = string.Format("Level: <color=#EAD91A>{0}</color>\nSpeed: <color=#EAD91A>{1}</color>km", level, model.speed);
    }

    public void Empty()
    {
        // isEmpty lets Add2Formation find this slot as free; the stored model is left as it is.
        isEmpty = true;

        background.sprite = Stc.uiRoot.sprites.buttonLocked;
        img_Car.gameObject.SetActive(false);
        ready_Flag.SetActive(false);
        new_Flag.SetActive(false);

        txt_ParkingBonus.text = "?";
        txt_Name.text = string.Empty;
        txt_LevelBonus.text = string.Empty;
        info.SetActive(false);
    }

    public void Click()
    {
        Audio.PlayClip(ResMgr.instance.sounds.click);
        Stc.garage.ShowReplace(false);

        // An empty grid tile does nothing, but an empty formation slot can still receive the
        // selected car.
        if (isEmpty && !InFormation)
        {
            return;
        }

        // Clicking a slot while a grid car's info is open swaps that car in. The slot's old car
        // leaves the formation, the selected car joins it, the grid tiles redraw their flags, and
        // this slot takes the selected model.
        if (InFormation && curItem != null && !curItem.InFormation && !curItem.carData.inFormation)
        {
            if (carData != null)
            {
                carData.inFormation = false;
            }
            curItem.carData.inFormation = true;
            Stc.garage.Refresh();
            SetData(curItem.model, null);
        }

        if (carData != null)
        {
            if (carData.isNew)
            {
                carData.isNew = false;
            }
            new_Flag.SetActive(false);
        }

        // Info toggling is skipped for empty or unowned tiles and while the replace animation is
        // shown.
        if (isEmpty || carData == null || replace.gameObject.activeSelf)
        {
            return;
        }

        // A second click on the open tile closes it and clears curItem; otherwise the previous
        // tile's panel closes first.
        if (info.activeSelf)
        {
            info.SetActive(false);
            curItem = null;
        }
        else
        {
            if (curItem != null)
            {
                curItem.info.SetActive(false);
            }
            info.SetActive(true);
            curItem = this;
        }
    }

    /// <summary>
    /// Shows the replace animation on every formation slot together with the backdrop button.
    /// </summary>
    public void OnFormation()
    {
        Audio.PlayClip(ResMgr.instance.sounds.click);
        Stc.garage.ShowReplace();
    }
}
