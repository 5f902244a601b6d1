/*
 * Drives the main menu. OnAdd looks up the level, experience, currency and label elements under
 * the panel object and wires its buttons. OnShow fetches the menu state, the store panel, and the
 * player and car data on first show, then loads the player's current car into the showroom. Player
 * data notifications refresh the level, experience and the three currency widgets, and language
 * changes relabel the buttons. The currency buttons reopen the store on a chosen currency, and
 * Start hides all panels and switches the app to the play state.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Base;
using TMPro;

public class UIMainMenuPanel : UIPanel
{
    /// <summary>
    /// Identifier handed to the base constructor, the same kind of ID this panel uses to reach the
    /// store, options and garage panels through the panel manager.
    /// </summary>
    public static int ID = 652268048;

    /// <summary>
    /// Filled in OnAdd from the SpriteList component on the panel object.
    /// </summary>
    public SpriteList SpriteList_Currency = null;

    Text _txPlayerLv = null;

    Text _txPlayerExpValue = null;

    /// <summary>
    /// Exp value -> should sync exp max value since it has multiple level types(bars)
    /// </summary>
    Image _imPlayerExpValue = null;

    /// <summary>
    /// Root of the garage, store and start buttons, shown or hidden by ToggleBottom.
    /// </summary>
    GameObject _objBottom = null;

    Text _txLocOptions = null;
    Text _txLocGarage = null;
    Text _txLocStore = null;
    Text _txLocBtStart = null;
    /// <summary>
    /// Cached on the first OnShow. ToggleBottom(true) and the car preview dereference it, so OnShow
    /// must have run first.
    /// </summary>
    MenuState menuState = null;
    /// <summary>
    /// Cached on the first OnShow. The currency and store button handlers dereference it.
    /// </summary>
    UIStorePanel storePanel = null;

    PlayerData playerData = null;

    CarData carData = null;

    /// <summary>
    /// One widget per currency, each bound in OnAdd to its node under Top/Currency.
    /// </summary>
    UICurrencyWidget _cwCopper = new UICurrencyWidget();

    UICurrencyWidget _cwSilver = new UICurrencyWidget();

    UICurrencyWidget _cwGold = new UICurrencyWidget();

    public UIMainMenuPanel()
        : base(ID, "UIMainMenuPanel")
    {

    }

    /// <summary>
    /// SetActive is called only when the state actually changes. Showing also puts the menu state
    /// back to MainMenu, while hiding leaves the status as it is.
    /// </summary>
    public void ToggleBottom(bool show)
    {
        if (this._objBottom.activeSelf != show)
        {
            this._objBottom.SetActive(show);
        }

        if (show)
        {
            this.menuState.CurrentStatus = MenuState.Status.MainMenu;
        }
    }
    #region Life Cycle

    /// <summary>
    /// Children are found by fixed hierarchy paths. If a path is missing, Find returns null and the
    /// following GetComponent call throws, so renaming objects in the panel hierarchy means
    /// updating these strings.
    /// </summary>
    public override void OnAdd()
    {
        SpriteList_Currency = this.PanelObj.GetComponent<SpriteList>();

        this._txPlayerLv = this.PanelObj.Find("Top/BT_Player/Level/TX_Value").GetComponent<Text>();
        this._imPlayerExpValue = this.PanelObj.Find("Top/BT_Player/Exp/IM_Value").GetComponent<Image>();
        this._txPlayerExpValue = this.PanelObj.Find("Top/BT_Player/Exp/TX_Value").GetComponent<Text>();
        // Each widget looks for a Text child under its node. If there is none, its label stays
        // null.
        this._cwCopper.Init(this.PanelObj.Find("Top/Currency/Copper"));
        this._cwSilver.Init(this.PanelObj.Find("Top/Currency/Silver"));
        this._cwGold.Init(this.PanelObj.Find("Top/Currency/Gold"));

        this._objBottom = this.PanelObj.Find("Bottom").gameObject;

        this._txLocOptions = this.PanelObj.Find("Top/BT_Options/Text").GetComponent<Text>();
        this._txLocGarage = this.PanelObj.Find("Bottom/Menu/BT_Garage/Text").GetComponent<Text>();
        this._txLocStore = this.PanelObj.Find("Bottom/Menu/BT_Store/Text").GetComponent<Text>();
        this._txLocBtStart = this.PanelObj.Find("Bottom/BT_Start/Text").GetComponent<Text>();

        // Each currency node is also a button that opens the store on that currency.
        this.PanelObj.Find("Top/BT_Player").GetComponent<Button>().onClick.AddListener(UIMainMenuPanel_OnBtPlayer);
        this.PanelObj.Find("Top/Currency/Copper").GetComponent<Button>().onClick.AddListener(UIMainMenuPanel_OnBtAddCopper);
        this.PanelObj.Find("Top/Currency/Silver").GetComponent<Button>().onClick.AddListener(UIMainMenuPanel_OnBtAddSilver);
        this.PanelObj.Find("Top/Currency/Gold").GetComponent<Button>().onClick.AddListener(UIMainMenuPanel_OnBtAddGold);
        this.PanelObj.Find("Bottom/BT_Start").GetComponent<Button>().onClick.AddListener(UIMainMenuPanel_OnBtStart);
        this.PanelObj.Find("Top/BT_Options").GetComponent<Button>().onClick.AddListener(UIMainMenuPanel_OnBtOptions);
        this.PanelObj.Find("Bottom/Menu/BT_Garage").GetComponent<Button>().onClick.AddListener(UIMainMenuPanel_OnBtGarage);
        // The store button shares the silver handler, so it opens the store with silver selected.
        this.PanelObj.Find("Bottom/Menu/BT_Store").GetComponent<Button>().onClick.AddListener(UIMainMenuPanel_OnBtAddSilver); // Mock
    }

    /// <summary>
    /// The references are looked up only while still null, so later shows reuse them. The as-casts
    /// yield null if the returned object is of another type.
    /// </summary>
    public override void OnShow()
    {
        if (this.menuState == null)
        {
            this.menuState = Game.App.GetState(MenuState.ID) as MenuState;
        }
        if (this.storePanel == null)
        {
            this.storePanel = Game.UIPanelMgr.GetPanel(UIStorePanel.ID) as UIStorePanel;
        }

        if (this.playerData == null)
        {
            this.playerData = Framework.Model.GetData(PlayerData.ID) as PlayerData;
        }

        if (this.carData == null)
        {
            this.carData = Framework.Model.GetData(CarData.ID) as CarData;
        }

        this.RefleshLanguage();
        CarArchive carArchive = null;
        // Loads the player's current car into carData, which the config lookup and the model
        // switch below both read.
        playerData.GetCarArchive(playerData.Archive.CurrentCarAssetID, out carArchive);

        this.carData.RefleshCar(carArchive);

        // Read before the switch and captured by the callback, which takes its paint color list.
        var cfg = CarCfg.GetCfg(this.carData.Archive.AssetID);

        // The callback works on menuState.CpCar, recoloring it and setting its lights for the car
        // just passed in.
        this.menuState.SwitchCarModel(this.carData.Archive, () =>
        {
            // Correct last paint color index if not exists
            if (this.carData.Archive.PaintColorHads[this.carData.Archive.PaintColorIndex] == 0)
            {
                // The first owned color is taken. If no color is flagged 1, the index stays as it
                // is. For example, flags [0,0,1] with index 1 give index 2.
                for (int i = 0; i < this.carData.Archive.PaintColorHads.Count; ++i)
                {
                    if (this.carData.Archive.PaintColorHads[i] == 1)
                    {
                        this.carData.Archive.PaintColorIndex = i;
                        break;
                    }
                }
            }

            // The PaintColor slot is read as the paint color list and indexed like PaintColorHads.
            List<Color> colors = cfg[(int)CarCfg.Key.PaintColor] as List<Color>;
            // PaintColorIndex, possibly corrected above, must fall inside the config's color list.
            var currentColor = colors[this.carData.Archive.PaintColorIndex];

            this.menuState.CpCar.ChangeColor(currentColor);

            // CarEffectManager 展览车里有，同时有初始化TrailRender，但是没有初始化 Car Light，所以咱们目前的做法是如果拥该车的话就开灯。
            if (this.menuState.CpCar.EffectMgr != null)
            {
                int index = -1;
                // Lights are on for an owned car and off otherwise. The out index is not used.
                if (this.playerData.HasCar(this.carData.Archive.AssetID, out index))
                {
                    this.menuState.CpCar.EffectMgr.ToggleFrontLight(true);
                    this.menuState.CpCar.EffectMgr.ToggleBrakeLight(true);
                }
                else
                {
                    this.menuState.CpCar.EffectMgr.ToggleFrontLight(false);
                    this.menuState.CpCar.EffectMgr.ToggleBrakeLight(false);
                }
            }

        });

        // Runs the player-data branch directly, so the level, experience and currencies show at
        // once without waiting for a data change.
        this.OnNotified(PlayerData.ID);
        // Selects orbit camera slot 0, then shows the bottom menu, which also resets the menu
        // status to MainMenu.
        this.menuState.CpSceneOrbit.SwitchDPCamera(0);
        this.ToggleBottom(true);
    }

    #endregion

    /// <summary>
    /// Both IDs are handled in OnNotified.
    /// </summary>
    public override List<int> ObserveDataIDs()
    {
        return new List<int>() { LocalData.ID, PlayerData.ID };
    }

    public override void OnNotified(int dataID)
    {
        // Notifications are ignored while the panel is hidden. OnShow calls this directly to catch
        // up.
        if (IsShowing == false)
            return;

        if (dataID == LocalData.ID)
        {
            LocalData localData = Framework.Model.GetData(LocalData.ID) as LocalData;
            // Only the language and audio subtypes react here. Any other subtype falls through
            // without effect.
            switch (localData.NotifyOptionsSubType)
            {
                case LocalData.OptionsSubType.Language:
                    RefleshLanguage();
                    break;
                case LocalData.OptionsSubType.AudioTotal:
                case LocalData.OptionsSubType.AudioSFX:
                    RefleshAudio();
                    break;

            }
        }
        else if (dataID == PlayerData.ID)
        {
            // Reads the player data afresh from the model rather than using the cached field.
            PlayerData playerData = Framework.Model.GetData(PlayerData.ID) as PlayerData;

            this._txPlayerLv.text = playerData.Archive.Lv.ToString();

            this._txPlayerExpValue.text = playerData.Archive.Exp.ToString();
            // The bar fill is set to a fixed 0.30 regardless of the experience value.
            this._imPlayerExpValue.fillAmount = 0.30f;

            // Each widget receives its currency enum as the sprite index for its text.
            this._cwCopper.Reflesh((int)CurrencyType.COPPER, playerData.Archive.CurrencyCopper);

            this._cwSilver.Reflesh((int)CurrencyType.SILVER, playerData.Archive.CurrencySilver);

            this._cwGold.Reflesh((int)CurrencyType.GOLD, playerData.Archive.CurrencyGold);
        }
    }


    private void RefleshLanguage()
    {
        // Localization keys for the options, garage, store and start labels.
        this._txLocOptions.text = LocalizationCfg.GetContent(5000);
        this._txLocGarage.text = LocalizationCfg.GetContent(3000);
        this._txLocStore.text = LocalizationCfg.GetContent(4000);
        this._txLocBtStart.text = LocalizationCfg.GetContent(2004);
    }

    private void RefleshAudio()
    {
    }


    #region UIEvent
    private void UIMainMenuPanel_OnBtPlayer()
    {

    }

    /// <summary>
    /// Hides the store first if it is open, then sets it to the store type with copper selected and
    /// shows it again, so an already visible store is re-shown with the new currency.
    /// </summary>
    private void UIMainMenuPanel_OnBtAddCopper()
    {
        if (this.storePanel.IsShowing)
        {
            Game.UIPanelMgr.HidePanel(UIStorePanel.ID);
        }

        this.storePanel.CurType = UIStorePanel.Type.StorePanel;
        this.storePanel.CurSkuType = (int)CurrencyType.COPPER;

        Game.UIPanelMgr.ShowPanel(UIStorePanel.ID);

    }
    /// <summary>
    /// Same flow as copper, with silver selected.
    /// </summary>
    private void UIMainMenuPanel_OnBtAddSilver()
    {
        if (this.storePanel.IsShowing)
        {
            Game.UIPanelMgr.HidePanel(UIStorePanel.ID);
        }

        this.storePanel.CurType = UIStorePanel.Type.StorePanel;
        this.storePanel.CurSkuType = (int)CurrencyType.SILVER;

        Game.UIPanelMgr.ShowPanel(UIStorePanel.ID);

    }
    /// <summary>
    /// Same flow as copper, with gold selected.
    /// </summary>
    private void UIMainMenuPanel_OnBtAddGold()
    {
        if (this.storePanel.IsShowing)
        {
            Game.UIPanelMgr.HidePanel(UIStorePanel.ID);
        }

        this.storePanel.CurType = UIStorePanel.Type.StorePanel;
        this.storePanel.CurSkuType = (int)CurrencyType.GOLD;

        Game.UIPanelMgr.ShowPanel(UIStorePanel.ID);

    }
    private void UIMainMenuPanel_OnBtOptions()
    {
        Game.UIPanelMgr.ShowPanel(UIOptionsPanel.ID);
    }
    private void UIMainMenuPanel_OnBtGarage()
    {
        Game.UIPanelMgr.ShowPanel(UIGaragePanel.ID);
    }
    /// <summary>
    /// Hides every panel, this one included, before the app changes to the play state.
    /// </summary>
    private void UIMainMenuPanel_OnBtStart()
    {
        Game.UIPanelMgr.HideAllPanel();

        Game.App.ChangeState(PlayState.ID);
    }

    #endregion


}
