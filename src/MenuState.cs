/*
 * Runs the garage menu. Enter fetches the data models and shows the loading and common panels. On
 * a fresh TaskManager it queues a scene-creation task, unless the garage object is already found,
 * followed by a callback task. OnIdle pumps that manager and, while loading, pushes its progress
 * into ProgressData, which the loading panel observes. When the callback task runs, loading ends
 * and the main menu panel replaces the loading panel. Enter also rebuilds CarArchiveObjList from
 * the car config and the player's archives. SwitchCarModel then shows a cached car model by UID or
 * queues a CreateCarTask, whose callback parents the new car and records its UID.
 */
using Base;

using System;
using System.Collections.Generic;

using UnityEngine;

public class MenuState : State
{
	public enum Status
	{
		MainMenu=0,
		Options=1,
        Garage = 2,
        GameModeTemplate = 3,
    }

	public string MenuSceneName = "Garage";

	public static int ID = 652271059;
	public Status CurrentStatus;

    public GameObject ObjSceneGarage;

    public SceneOrbit CpSceneOrbit;
    private CMenuCamera MenuCamera = new CMenuCamera();

    /// <summary>
    /// One entry per configured car; a UID of 0 is treated as no model created yet for that car.
    /// </summary>
    private List<CarArchiveObject> CarArchiveObjList = new List<CarArchiveObject>();
    /// <summary>
    /// Position in CarArchiveObjList of the car shown or being switched to.
    /// </summary>
    private int CarIndex;

    public Car CpCar;
	public Transform TfDpCar;

	/// <summary>
	/// Set from Enter until the callback task completes; OnIdle forwards progress only while it is
	/// set.
	/// </summary>
	bool _loading = false;

	TaskManager _taskMgr;

	ProgressData progressData;
	PlayerData playerData;
	LocalData localData;

	private class CMenuCamera
	{
		public Transform Tf;
	}

	public MenuState():base(ID)
	{
	}

	public override void Enter ()
	{
		progressData = (ProgressData)Framework.Model.GetData(ProgressData.ID);
        
		playerData = (PlayerData)Framework.Model.GetData(PlayerData.ID);
		localData = (LocalData) Framework.Model.GetData(LocalData.ID);

		_loading = true;
		Game.UIPanelMgr.ShowPanel(UILoadingPanel.ID);
        Game.UIPanelMgr.ShowPanel(UICommonPanel.ID);

        // Each Enter replaces the previous manager, so tasks queued by an earlier visit are no
        // longer pumped.
        _taskMgr = new TaskManager();

        // CheckObj(true) looks for an already loaded garage object by name and reactivates it; the
        // scene is created only when none is found.
        CheckObj(true);
        if (ObjSceneGarage == null)
        {
            var task = new CreateSceneTask();
            task.SceneCreatedEvent = MenuState_OnSceneCreated;
            task.SceneAssetName = MenuSceneName;
            _taskMgr.AddTask(task);
        }
        else
        {
            // The scene is already present, so its transforms are wired up at once.
            MenuState_OnSceneCreated(MenuSceneName);
        }
        CarArchive curCarArchive = null;
        playerData.GetCarArchive(playerData.Archive.CurrentCarAssetID, out curCarArchive);

        // When it runs, this task ends loading through MenuState_OnAllCompleted, recovering the
        // state from AsyncState.
        CallbackTask task1 = new CallbackTask ((ar) =>
			{
				MenuState me = (MenuState)ar.AsyncState;
				me.MenuState_OnAllCompleted();
			},this);
		_taskMgr.AddTask (task1);

        _taskMgr.Start();

        // CarArchiveObjList keeps the order of CarCfg.GetAssetIDs, so CarIndex is a position in
        // that order; unowned cars get only an AssetID. It is built anew on every Enter.
        CarArchiveObjList.Clear();
        var assetIDs = CarCfg.GetAssetIDs();
        for (int i = 0; i < assetIDs.Count; i++)
        {
            int assetID = assetIDs[i];
            var cfg = CarCfg.GetCfg(assetID);
            CarArchiveObject carArchiveObj = new CarArchiveObject();

            CarArchive carArchive = null;

            playerData.GetCarArchive(assetID, out carArchive);
            if (carArchive != null)
            {
                carArchiveObj.AssetID = carArchive.AssetID;
                carArchiveObj.PaintColorIndex = carArchive.PaintColorIndex;
                carArchiveObj.PowerIndex = carArchive.PowerIndex;
                carArchiveObj.TopSpeedIndex = carArchive.TopSpeedIndex;
                carArchiveObj.BrakeIndex = carArchive.BrakeIndex;

            }
            else
            {
                carArchiveObj.AssetID = assetID;
            }
            // The Car/ prefix is added to the config name, e.g. Car_1 becomes Car/Car_1.
            carArchiveObj.AssetName = "Car/" + cfg[(int)CarCfg.Key.AssetName];
            CarArchiveObjList.Add(carArchiveObj);
            // If the current car is never matched, CarIndex keeps its previous value.
            if (curCarArchive != null)
            {
                if (carArchiveObj.AssetID == curCarArchive.AssetID)
                {
                    CarIndex = i;
                }
            }
        }
    }
	public override void Exit ()
	{
        // Exit only hides the garage scene; car models and the list stay as they are.
        CheckObj(false);
    }
	public override void OnIdle ()
	{
        _taskMgr.Update();

        if (_loading)
        {
            float progress = _taskMgr.GetCurTaskProgress();
            // Notify fires only on a change, e.g. progress holding at 0.5 over several frames
            // sends one notification.
            if (progressData.ProgressValue != progress)
            {
                progressData.ProgressValue = progress;
                progressData.Notify();
            }
        }
    }

    private void OnRefleshGraphic()
    {
    }

    /// <summary>
    /// Kept so the car-created callback can finish a switch that needed a new model.
    /// </summary>
    Action _switchCarModelCallback;

    /// <summary>
    /// 单个车模切换
    /// </summary>
    /// <param name="carArchive"></param>
    public void SwitchCarModel(CarArchive carArchive, Action callback)
    {
        _switchCarModelCallback = callback;

        // A null archive only runs the callback and changes nothing.
        if (carArchive == null)
        {
            if (_switchCarModelCallback != null)
            {
                _switchCarModelCallback();
            }
            return;
        }
        // If the asset ID is not in the list, CarIndex stays on the previous car.
        for (int i = 0; i < CarArchiveObjList.Count; i++)
        {
            if (CarArchiveObjList[i].AssetID == carArchive.AssetID)
            {
                CarIndex = i;
                break;
            }
        }

        // Every model under TfDpCar is hidden before the chosen one is shown or created.
        for (int i = 0; i < TfDpCar.childCount; i++)
        {
            TfDpCar.GetChild(i).gameObject.SetActive(false);
        }

        int uid = CarArchiveObjList[CarIndex].UID;
        Transform tfCar = null;
        // A UID of 0, or a UID whose Car_ child is not found, falls through to creating the model.
        if (uid != 0)
        {
            tfCar = TfDpCar.Find("Car_" + uid);
        }
        if (uid != 0 && tfCar != null)
        {
            tfCar.gameObject.SetActive(true);
            CpCar = tfCar.GetComponent<Car>();
            if (_switchCarModelCallback != null)
            {
                _switchCarModelCallback();
            }
        }
        else
        {
            CreateCarTask task = new CreateCarTask();
            task.CarCreatedEvent = MenuState_OnCarCreated;
            var cfg = CarCfg.GetCfg(carArchive.AssetID);
            // The model is built from the NPC car setting for the config's asset name.
            task.Setting = CarCfg.GetNPCCarSetting((string)cfg[(int)CarCfg.Key.AssetName]);
            _taskMgr.AddTask(task);
        }
    }

    /// <summary>
    /// 当退出切换时激活还原
    /// </summary>
    /// <param name="showGarage"></param>
    private void CheckObj(bool showGarage)
    {
        // The object name is the part after the first slash, e.g. Menu/Garage gives Garage; a name
        // without a slash is used as is.
        int index = MenuSceneName.IndexOf("/");
        string bundleName = MenuSceneName;
        if (index != -1)
        {
            bundleName = MenuSceneName.Substring(index + 1);
        }
        if (ObjSceneGarage != null)
            ObjSceneGarage = GameObject.Find(bundleName);

        if (ObjSceneGarage == null)
            ObjSceneGarage = GameObject.Find(bundleName);

        // The garage object is shown or hidden only when it was found.
        if (ObjSceneGarage != null)
            ObjSceneGarage.SetActive(showGarage);
    }

    void MenuState_OnSceneCreated(string sceneAssetName)
    {
        int index = sceneAssetName.IndexOf("/");
        string bundleName = sceneAssetName;
        if (index != -1)
        {
            bundleName = sceneAssetName.Substring(index + 1);
        }
        // The car anchor sits at a fixed path under the scene object; if that path is missing,
        // .transform throws here.
        TfDpCar = GameObject.Find(bundleName+"/Pivot/RotX/RotY/Scene/DP_Car").transform;

        CpSceneOrbit = GameObject.Find(bundleName).GetComponent<SceneOrbit>();
		MenuCamera.Tf = GameObject.Find (bundleName+"/MenuCamera").transform;
        CheckObj(true);
    }
    void MenuState_OnCarCreated(int uid)
    {
        MenuState me = (MenuState)Game.App.GetState(MenuState.ID);
        Car cpCar = CarManager.Instance.GetCar(uid);

        cpCar.ThisTransform.parent = me.TfDpCar;
        cpCar.ThisTransform.localPosition = Vector3.zero;
        cpCar.ThisTransform.localRotation = Quaternion.identity;
        cpCar.ThisTransform.localScale = Vector3.one;
        int assetId = CarArchiveObjList[me.CarIndex].AssetID;

        var cfg = CarCfg.GetCfg(assetId);
        // The new UID is stored on the list entry whose AssetName matches the car's setting, so
        // SwitchCarModel can reuse that model later.
        for (int i = 0; i < CarArchiveObjList.Count; i++)
        {
            if (CarArchiveObjList[i].AssetName==cpCar.Setting.AssetName)
            {
                CarArchiveObjList[i].UID = uid;
                break;
            }
        }
        if (assetId != (int)cfg[(int)CarCfg.Key.AssetID])
        {
            cpCar.ThisTransform.gameObject.SetActive(false);
        }
        else
        {
            CpCar = cpCar;
        }
        // Finishes a switch that had to wait for a new model.
        if (_switchCarModelCallback != null)
        {
            _switchCarModelCallback();
        }
    }
    void MenuState_OnAllCompleted()
    {
        MenuState me = (MenuState)Game.App.GetState(MenuState.ID);
        OnRefleshGraphic();
        // Stops OnIdle from pushing progress into ProgressData.
        me._loading = false;
        Game.UIPanelMgr.HidePanel(UILoadingPanel.ID);
        Game.UIPanelMgr.ShowPanel(UIMainMenuPanel.ID);
    }
}
