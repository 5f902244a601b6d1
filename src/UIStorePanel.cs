/*
 * Store panel that other panels configure before showing it. CurType holds a Type value,
 * StorePanel by default, and CurSkuType holds a currency type as an int; the main menu sets both,
 * then shows the panel. It observes player data, but its handlers do nothing yet.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Base;

public class UIStorePanel : UIPanel
{
    public enum Type
    {
        StorePanel = 1,

        PurchaseDlg = 2
    }

    public static int ID = 695242836;

    public Type CurType = Type.StorePanel;

    public int CurSkuType = 0;

    public UIStorePanel()
        : base(ID, "UIStorePanel")
    {

    }
    public override List<int> ObserveDataIDs()
    {
        return new List<int>() { PlayerData.ID };
    }

    public override void OnNotified(int dataID)
    {
        // Notifications are skipped while the panel is hidden.
        if (IsShowing == false)
            return;


        if (dataID == PlayerData.ID)
        {
            // Not in use yet
        }

    }

    #region Life Cycle
    public override void OnAdd()
    {

    }


    #endregion
}
