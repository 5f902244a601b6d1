/*
 * Runs a driving session in one area scene. Enter shows the loading panel and loads the scene.
 * When the load finishes, it shows the player and main menu panels and creates a player car from a
 * fixed setting. It then initialises AreaManager with that scene and car. AreaManager calls back
 * into OnAreaCreated, which starts the car and the area, impact and NPC managers; OnIdle then
 * ticks each of them every frame.
 */
using Base;

using System.Collections.Generic;
using UnityEngine;

public class PlayState : State
{
    private string sceneAssetName = "Downtown_1";
    public static int ID = 652280885;
    public PlayState():base(ID)
	{
	}
	public override void Enter ()
	{
        Game.UIPanelMgr.ShowPanel(UILoadingPanel.ID);

        // The path is Scene/Area/ plus the name, e.g. Scene/Area/Downtown_1; the callback receives
        // the loaded level name.
        Core.AssetMgr.LoadSceneAsync("Scene/Area/" + sceneAssetName, false, (levelName) =>
        {
            Game.UIPanelMgr.HidePanel(UILoadingPanel.ID);
            Game.UIPanelMgr.ShowPanel(UIPlayerPanel.ID);
            Game.UIPanelMgr.ShowPanel(UIMainMenuPanel.ID);
            Debug.Log("LoadSceneAsync oncompleted");

            CarSetting setting = new CarSetting();
            setting.AssetName = "Car/Player/Car_1";
            setting.Attribute.Mass = 1500;
            setting.Attribute.TopSpeed = 30;
            setting.Attribute.Handling = 10;
            setting.ControlType = CarSetting.CarControlType.RacerUser;
            setting.IsPlayer = true;

            // PlayerUID must be set before AreaManager.Init, which receives it.
            CarManager.Instance.PlayerUID = CarManager.Instance.CreateCar(setting);

            Game.UIPanelMgr.HidePanel(UILoadingPanel.ID);

            AreaManager.Instance.Init(Game.App.StartupObj.Find("DP_Area/Root"), new List<string>() { "Scene/Area/" + levelName },
                PassModeTemplate.NCd_NCp_NTp, new List<PassCfgInfo>(), CarManager.Instance.PlayerUID, OnAreaCreated, null);
        }, null);

    }

    /// <summary>
    /// Puts the player's car on the first block's roadway and starts it, the area, impacts and
    /// traffic.
    /// </summary>
    void OnAreaCreated(CreateAreaResult result)
    {
        Car player = CarManager.Instance.GetCar(CarManager.Instance.PlayerUID);
        player.CurStatus.Roadway = AreaManager.Instance.GetBlock(0).Roadway;
        // The lane index and the horizontal offset both use index 1 of
        // InfiniteRoadway.LaneHorizontals, so they stay in step.
        player.CurStatus.RoadwayHorizontal = InfiniteRoadway.LaneHorizontals[1];
        player.CurStatus.RoadwayLaneIndex = 1;
        player.CanControl = true;
        player.Play();
        AreaManager.Instance.Start(player.CurStatus.Roadway.GetPoint(0f));
        ImpactManager.Instance.Start();
        // NPCManager starts only once its Init calls back.
        NPCManager.Instance.Init(CarCfg.GetNPCCarSetting(string.Empty), NPCCarNames, new List<string>(), new List<string>(),
            new List<string>(), new List<string>(), () => { NPCManager.Instance.Start(); });
    }

    /// <summary>
    /// The traffic cars under Car/NPCCar/.
    /// </summary>
    static readonly List<string> NPCCarNames = new List<string>() { "NPCCar_1", "NPCCar_2" };
	/// <summary>
	/// Takes down the run Enter set going: the traffic goes back to its cache, the road and its
	/// scene are unloaded and the player's car is destroyed.
	/// </summary>
	public override void Exit ()
	{
        NPCManager.Instance.Reset();
        AreaManager.Instance.UnInit();
        CarManager.Instance.DestroyCar(CarManager.Instance.PlayerUID);
        Game.UIPanelMgr.HidePanel(UIPlayerPanel.ID);
	}
	public override void OnIdle ()
	{
        // Each manager is ticked once per frame in this fixed order.
        AreaManager.Instance.OnIdle();
        CarManager.Instance.OnIdle();
        NPCManager.Instance.OnIdle();
        ImpactManager.Instance.OnIdle();
	}
}
