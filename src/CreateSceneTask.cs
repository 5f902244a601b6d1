using System;
using Base;

/// <summary>
/// Loads a scene asset; done when the scene is created.
/// </summary>
public class CreateSceneTask : Task
{
    public string SceneAssetName;
    public Action<string> SceneCreatedEvent;

    public override void Start()
    {
        Request = Core.AssetMgr.LoadSceneAsync(SceneAssetName, false, (sceneName) =>
        {
            if (SceneCreatedEvent != null) SceneCreatedEvent(sceneName);
        }, this);
    }
}
