/*
 * Panel whose OnAdd wires the return, player, coin and gold buttons to handlers that each only
 * write a debug log line. It keeps the base class's observed data IDs and does nothing on idle
 * ticks.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

/// <summary>
/// 主界面中上方的玩家信息试图，包括 玩家等级，以及信息，银币，以及金币。
/// </summary>
public class UIPlayerPanel : UIPanel
{
    public static int ID = 646607830;


    public UIPlayerPanel() : base(ID, "UIPlayerPanel")
    {

    }

    public override List<int> ObserveDataIDs()
    {
        // Defers to the base class, so the panel observes whatever UIPanel lists by default.
        return base.ObserveDataIDs();
    }

    #region Life Cycle
    public override void OnAdd()
    {
        // Each Find path must exist under the panel object, or the GetComponent call on the null
        // result throws.
        this.PanelObj.Find("BT_Return").GetComponent<Button>().onClick.AddListener(OnBtReturn);
        this.PanelObj.Find("BT_Player").GetComponent<Button>().onClick.AddListener(OnBtPlayer);
        this.PanelObj.Find("BT_Coin").GetComponent<Button>().onClick.AddListener(OnBtCoin);
        this.PanelObj.Find("BT_Gold").GetComponent<Button>().onClick.AddListener(OnBtGold);
    }

    public override void OnIdle()
    {
    }
    #endregion

    #region Event
    void OnBtReturn()
    {
        Debug.Log("UIPlayerPanel.OnBtReturn");
    }

    void OnBtPlayer()
    {
        Debug.Log("UIPlayerPanel.OnBtPlayer");
        
    }

    void OnBtCoin()
    {
        Debug.Log("UIPlayerPanel.OnBtCoin");
    }

    void OnBtGold()
    {
        Debug.Log("UIPlayerPanel.OnBtGold");
    }
    #endregion

}
