/*
 * Garage panel that observes PlayerData. CurType holds its store or purchase mode, starting at
 * StorePanel, and CurSkuType holds a SKU type. Its shown notification and add hooks take no
 * action.
 */
using System.Collections.Generic;

using Base;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIGaragePanel : UIPanel
{
    public static int ID = 700464358;
    public UIGaragePanel.Type CurType = UIGaragePanel.Type.StorePanel;
    public int CurSkuType;
    public enum Type
    {
        StorePanel = 1,
        PurchaseDlg = 2,
    }

    public UIGaragePanel() : base(ID, "UIGaragePanel")
    {
    }
    public override List<int> ObserveDataIDs()
    {
        return new List<int>() { PlayerData.ID };
    }
    public override void OnNotified(int dataID)
    {
        if (!IsShowing) return;

        if (dataID == PlayerData.ID)
        {
           
        }
    }
    public override void OnAdd()
    {
        
    }
}
