/*
 * Panel registered under the asset name UICommonPanel; it observes no data IDs and its
 * notification and add hooks take no action.
 */
using System.Collections.Generic;
using Base;

public class UICommonPanel : UIPanel
{
    public static int ID = 692791000;
    public UICommonPanel() : base(ID, "UICommonPanel")
    {
    }
    public override List<int> ObserveDataIDs()
    {
        List<int> ids = new List<int>();
        return ids;
    }
    public override void OnNotified(int dataID)
    {
        if (!IsShowing) return;
    }
    public override void OnAdd()
    {
    }
}
