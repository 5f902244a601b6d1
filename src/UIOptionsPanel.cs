/*
 * Options panel registered under its own ID. It observes player data but does nothing with it yet.
 * Its Type, CurType and CurSkuType mirror the store panel's fields, and no code here reads them.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Base;

public class UIOptionsPanel : UIPanel
{
    public enum Type
    {
        StorePanel = 1,

        PurchaseDlg = 2
    }

    public static int ID = 700464359;

    public Type CurType = Type.StorePanel;

    public int CurSkuType = 0;

    public UIOptionsPanel()
        : base(ID, "UIOptionsPanel")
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
