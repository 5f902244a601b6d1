/*
 * A UI panel that is also a Mediator, whose object is found or loaded on demand under the panel
 * manager's root. Add makes sure the object exists and then runs OnAdd. Show and Hide toggle the
 * animator's show flag or the active state, and subclasses react through the virtual hooks. Show
 * and Hide need PanelObj, which with an asynchronous load is set only once the load callback has
 * run.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Base;

public class UIPanel : Mediator
{
    public bool IsShowing = false;
    public string AssetName = string.Empty;

    protected Transform PanelObj = null;
    protected Animator AnimatorScript = null;
    protected Action _onCompleted = null;

    public UIPanel(int id, string assetName) : base(id)
    {
        AssetName = assetName;
    }

    public override List<int> ObserveDataIDs()
    {
        return base.ObserveDataIDs();
    }

    public void Add()
    {
        if (PanelObj != null)
        {
            OnAdd();
        }
        else
        {
            // OnAdd runs from the completion callback, which on the load path fires later rather
            // than before Add returns.
            Create(()=> 
            {
                OnAdd();
            });
        }
    }

    public void Remove()
    {
        if (PanelObj != null)
        {
            // OnRemove runs before destruction so overrides can still reach the panel's objects.
            OnRemove();
            GameObject.DestroyImmediate(PanelObj.gameObject);
        }
    }

    public void Show()
    {
        if(PanelObj != null)
        {
            if (!PanelObj.gameObject.activeSelf)
            {
                PanelObj.gameObject.SetActive(true);
            }

            if (AnimatorScript != null)
            {
                AnimatorScript.SetBool(Game.UIPanelMgr.AnimatorParam_ShowHide, true);
            }
            IsShowing = true;
            OnShow();
        }
        else
        {
            Debug.LogError("Error !  Panel has not Init " + AssetName);
        }
    }

    public void Hide()
    {
        if(PanelObj!=null)
        {
            // With an Animator, hiding only clears the show flag and leaves the object active;
            // without one the object is deactivated directly.
            if (AnimatorScript != null)
            {
                AnimatorScript.SetBool(Game.UIPanelMgr.AnimatorParam_ShowHide, false);
            }
            else if (PanelObj.gameObject.activeSelf)
            {
                PanelObj.gameObject.SetActive(false);
            }
            IsShowing = false;
            OnHide();
        }
        else
        {
            Debug.LogError("Error !  Panel has not Init " + AssetName);
        }
    }

    public virtual void OnIdle() { }
    public virtual void OnAdd() { }
    public virtual void OnRemove() { }
    public virtual void OnShow() { }
    public virtual void OnHide() { }
    public virtual void OnRefleshLanguage(LocalizationCfg.Key language) { }
    public virtual void OnRefleshAudio(bool mute, float volume) { }

    protected virtual void Create(Action onCompleted)
    {
        // Kept in a field because the asynchronous path calls it later from OnCreate.
        _onCompleted = onCompleted;
        if (PanelObj != null)
        {
            if (_onCompleted != null) _onCompleted();
        }
        else
        {
            // An object already under PanelRoot with the same name is reused instead of loading
            // another copy.
            PanelObj = Game.UIPanelMgr.PanelRoot.Find(AssetName);
            if (PanelObj != null)
            {
                AnimatorScript = PanelObj.GetComponent<Animator>();

                if (_onCompleted != null) _onCompleted();
            }
            else
            {
                // The panel travels as the load's state object and is read back in the callback.
                Core.AssetMgr.LoadResourcesAsync(AssetPriorityLevel.Instant, Game.UIPanelMgr.AssetPrefix + AssetName, (LoadObjectResult lor) =>
                {
                    UIPanel panel = lor.AsyncState as UIPanel;
                    panel.OnCreate(lor.Obj);
                }, this);
            }
        }
    }

    public void OnCreate(UnityEngine.Object obj)
    {
        PanelObj = (UnityEngine.Object.Instantiate(obj) as GameObject).transform;
        // Instantiate names the copy "<name>(Clone)", and cutting the last seven characters turns
        // "Shop(Clone)" back into "Shop", so later Find(AssetName) calls can locate it.
        PanelObj.name = PanelObj.name.Substring(0, PanelObj.name.Length - 7);
        PanelObj.SetParent(Game.UIPanelMgr.PanelRoot);
        PanelObj.localPosition = Vector3.zero;
        PanelObj.localRotation = Quaternion.identity;
        PanelObj.localScale = Vector3.one;
        AnimatorScript = PanelObj.GetComponent<Animator>();
        if (_onCompleted != null) _onCompleted();
    }
}
