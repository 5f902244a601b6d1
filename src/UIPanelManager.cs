/*
 * Owns panels by id and drives their lifecycle: AddPanel registers a panel with the framework's
 * view and creates it, RemovePanel undoes both, and show, hide and idle calls are routed by id.
 * Init must run before any panel is created, since panels are found or parented under PanelRoot.
 */
using Base;
using System.Collections.Generic;
using UnityEngine;

public class UIPanelManager
{
    public Transform PanelRoot = null;
    public string AssetPrefix = "UI/";
    public string AnimatorParam_ShowHide = "Show";

    private Dictionary<int, UIPanel> _panels = new Dictionary<int, UIPanel>();

    public UIPanelManager()
    {
    }

    public void Init()
    {
        // Throws if the scene lacks GUIRoot/Canvas/Panels, because GameObject.Find then returns
        // null.
        PanelRoot = GameObject.Find("GUIRoot/Canvas/Panels").transform;
    }

    public void AddPanel(UIPanel panel)
    {
        // A second panel with an Id that is already present is ignored.
        if (!_panels.ContainsKey(panel.Id))
        {
            Framework.View.RegisterMediator(panel);
            panel.Add();
            _panels[panel.Id] = panel;
        }
    }

    public void RemovePanel(int panelID)
    {
        if(_panels.ContainsKey(panelID))
        {
            UIPanel panel = _panels[panelID];
            panel.Remove();
            Framework.View.UnregisterMediator(panelID);
            _panels.Remove(panelID);
        }
    }

    public void ShowPanel(int panelID)
    {
        if (_panels.ContainsKey(panelID))
        {
            _panels[panelID].Show();
        }
    }

    public void HidePanel(int panelID)
    {
        if (_panels.ContainsKey(panelID))
        {
            _panels[panelID].Hide();
        }
    }

    public UIPanel GetPanel(int panelID)
    {
        if (_panels.ContainsKey(panelID))
        {
            return _panels[panelID];
        }
        return null;
    }

    public void HideAllPanel()
    {
        // Keys are copied so a Hide that adds or removes panels can't break the loop, and the
        // ContainsKey check skips panels removed in the meantime.
        List<int> keys = new List<int>(_panels.Keys);
        for (int i = 0; i < keys.Count; ++i)
        {
            if(_panels.ContainsKey(keys[i]) && _panels[keys[i]].IsShowing)_panels[keys[i]].Hide();
        }
    }

    public void OnIdle()
    {
        List<int> keys = new List<int>(_panels.Keys);
        for (int i = 0; i < keys.Count; ++i)
        {
            if(_panels.ContainsKey(keys[i]) && _panels[keys[i]].IsShowing)_panels[keys[i]].OnIdle();
        }
    }
}
