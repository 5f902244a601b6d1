/*
 * Loading screen that follows ProgressData: each notification while shown fills the progress image
 * and writes a whole-number percentage. Create looks for the panel object on itself, then by asset
 * name beside the panel root, and only then loads the prefab asynchronously.
 */
using System.Collections.Generic;
using Base;
using UnityEngine;

using UnityEngine.UI;
using System;
public class UILoadingPanel : UIPanel
{
    public static int ID = 652267755;

    public float Progress = 0;
    private Image _imProgress;
    private Text _txProgress;

    public UILoadingPanel() : base(ID, "UILoadingPanel")
    {
    }
    public override List<int> ObserveDataIDs()
    {
        return new List<int>() { ProgressData.ID };
    }
    public override void OnNotified(int dataID)
    {
        if (!IsShowing) return;

        if (dataID == ProgressData.ID)
        {
            ProgressData progressData = (ProgressData)Framework.Model.GetData(dataID);
            _imProgress.fillAmount = progressData.ProgressValue;
            // ProgressValue is a 0–1 fraction; 0.456 becomes 45.6, which f0 formats as 46%.
            _txProgress.text = (progressData.ProgressValue * 100f).ToString("f0") + "%";
        }
    }

    public override void OnAdd()
    {
        // OnAdd needs PanelObj to have both child paths; if either is missing, GetComponent on the
        // null result throws.
        _imProgress = PanelObj.Find("LoadingCircle/IM_Progress").GetComponent<Image>();
        _txProgress = PanelObj.Find("LoadingCircle/TX_Progress").GetComponent<Text>();
    }

    protected override void Create(Action onCompleted)
    {
        _onCompleted = onCompleted;
        if (PanelObj != null)
        {
            AnimatorScript = PanelObj.GetComponent<Animator>();
            if (_onCompleted != null)
            {
                _onCompleted();
            }
        }
        else
        {
            PanelObj = Game.UIPanelMgr.PanelRoot.parent.Find(AssetName);
            if (PanelObj != null)
            {
                AnimatorScript = PanelObj.GetComponent<Animator>();
                if (_onCompleted != null)
                {
                    _onCompleted();
                }
            }
            else
            {
                // This path finishes through OnCreate on the panel recovered from AsyncState,
                // rather than by calling _onCompleted here.
                Core.AssetMgr.LoadResourcesAsync(AssetPriorityLevel.Normal, Game.UIPanelMgr.AssetPrefix + AssetName, (lor) =>
                {
                    var uiSelf = lor.AsyncState as UIPanel;
                    uiSelf.OnCreate(lor.Obj);
                }, this);
            }
        }
    }
}
