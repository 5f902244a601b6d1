using Base;

using UnityEngine;

public class PlayState : State
{
    private string sceneAssetName = "Downtown_1";
    public static int ID = 652280885;
    public PlayState():base(ID)
	{
	}
	/// <summary>
	/// Loads the driving scene and then spawns the player car with fixed settings.
	/// </summary>
	public override void Enter ()
	{
        Game.UIPanelMgr.ShowPanel(UILoadingPanel.ID);

        // The path is built as "Scene/Area/" plus the scene name, giving "Scene/Area/Downtown_1".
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

            // The car is created only after the scene finishes loading, so it spawns into the new
            // scene.
            CarManager.Instance.CreateCar(setting);

            Game.UIPanelMgr.HidePanel(UILoadingPanel.ID);
        }, null);

    }
	public override void Exit ()
	{
	}
	public override void OnIdle ()
	{
	}
}
