/*
 * Builds and runs the area's road in this order: Init clones blocks from the already loaded
 * scenes, Start attaches to the player's car, and StartPass places the pass points. Blocks live in
 * UsingBlocks in road order, and AppendBlock is the single place that links a block, sets its
 * position, adds its mileage and sets visibility. Pass points move between _passPoints, while they
 * are on the road, and a per-type pool, while they are hidden. Restart relinks the same blocks
 * from the origin. UnInit detaches from the car, destroys every block and pass point, and unloads
 * the source scenes.
 */
using System;
using System.Collections.Generic;
using Base;
using UnityEngine;

/// <summary>
/// The endless road: blocks of the area's scenes cloned under the area root and chained end to
/// end. The area moves so that the player stays at the origin, and a block the player leaves
/// behind is moved to the front of the road.
/// </summary>
public class AreaManager
{
    private static AreaManager _instance = null;
    public static AreaManager Instance
    {
        get
        {
            // The single instance is created on first access.
            if (_instance == null)
            {
                _instance = new AreaManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// The layer is looked up once, when the class is first used.
    /// </summary>
    public static int MarkPointLayer = LayerMask.NameToLayer("MarkPoint");

    public int PlayerUID;
    /// <summary>
    /// Unlike the two events below, this is a plain delegate field; it is called after any block
    /// recycling in OnOutOfRoadway.
    /// </summary>
    public Action<int, Roadway> OutOfRoadwayEvent;
    public event Action<BlockObject> BlockChangedEvent;
    public event Action<string, SceneSetting> SceneSettingUpdateEvent;
    public bool EnableRealtimeLightRoot;
    /// <summary>
    /// Blocks kept active ahead of the player, the one it is on included.
    /// </summary>
    public int PreLoadSceneBlockCount = 4;
    /// <summary>
    /// Number of clones made by Init. With 6 clones and 4 preloaded, the last two stay inactive.
    /// </summary>
    public int UsingBlockCountMax = 6;
    /// <summary>
    /// Sum of the chained blocks' roadway mileages; recycling subtracts a block's mileage and
    /// AppendBlock adds it back.
    /// </summary>
    public float TotalMileage;
    public Transform AreaRoot;
    /// <summary>
    /// Road order: index 0 is the block furthest behind, and the last index is the front of the
    /// road.
    /// </summary>
    public List<BlockObject> UsingBlocks = new List<BlockObject>();
    public bool HasCountdown;
    public bool HasCheckPoint;
    public bool HasTerminalPoint;
    public bool TwoWay;

    private List<string> _scenePathList = new List<string>();
    private List<PassCfgInfo> _passCfgList = new List<PassCfgInfo>();
    /// <summary>
    /// Pass points now on the road, mapped to their config.
    /// </summary>
    private Dictionary<GameObject, PassCfgInfo> _passPoints = new Dictionary<GameObject, PassCfgInfo>();
    /// <summary>
    /// Hidden pass points waiting for reuse, one list per point type.
    /// </summary>
    private Dictionary<PassCfgInfo.PointType, List<GameObject>> _passPointPool = new Dictionary<PassCfgInfo.PointType, List<GameObject>>();
    private Car _player;

    public AsyncRequest Init(Transform stageProliferationRoot, List<string> scenePathList, PassModeTemplate template, List<PassCfgInfo> passCfgList, int playerUID, Action<CreateAreaResult> createAreaCompleteCb, object createAreaCompleteCbParam)
    {
        AreaRoot = stageProliferationRoot;
        PlayerUID = playerUID;
        _scenePathList = scenePathList;
        _passCfgList = passCfgList != null ? passCfgList : new List<PassCfgInfo>();
        string parts = template.ToString();
        // The flags come from the template's enum name: a name that starts with "Cd", contains
        // "_Cp" and ends with "_Tp" sets all three.
        HasCountdown = parts.StartsWith("Cd");
        HasCheckPoint = parts.Contains("_Cp");
        HasTerminalPoint = parts.EndsWith("_Tp");

        List<BlockObject> sources = new List<BlockObject>();
        for (int i = 0; i < scenePathList.Count; i++)
        {
            // A scene is found by the last segment of its path, the same name LoadSceneAsync gives
            // it; scenes that are not found add no sources.
            GameObject scene = GameObject.Find(SceneName(scenePathList[i]));
            if (scene != null)
            {
                sources.AddRange(scene.GetComponentsInChildren<BlockObject>());
            }
        }
        while (sources.Count > 0 && UsingBlocks.Count < UsingBlockCountMax)
        {
            // Sources are taken in turn: with 4 sources and a maximum of 6, the clones come from
            // sources 0, 1, 2, 3, 0, 1. The suffix is the clone's index on the road.
            BlockObject source = sources[UsingBlocks.Count % sources.Count];
            BlockObject block = UnityEngine.Object.Instantiate(source.gameObject).GetComponent<BlockObject>();
            block.name = source.name + "_" + UsingBlocks.Count;
            block.transform.SetParent(AreaRoot, false);
            AppendBlock(block);
        }
        Debug.Log(string.Format("[AreaManager] Area created: {0} blocks, {1} m", UsingBlocks.Count, TotalMileage));

        // The work is done synchronously, so the request is already complete.
        AsyncRequest request = new AsyncRequest() { Progress = 1f, IsDone = true };
        if (createAreaCompleteCb != null)
        {
            // ResponseCode is 0 when at least one block was built and 1 otherwise; Id is the first
            // scene path, or empty when there is none.
            createAreaCompleteCb(new CreateAreaResult() { ResponseCode = UsingBlocks.Count > 0 ? 0 : 1, AsyncState = createAreaCompleteCbParam, Id = scenePathList.Count > 0 ? scenePathList[0] : string.Empty });
        }
        return request;
    }

    public void UnInit()
    {
        if (_player != null)
        {
            // Unsubscribing stops the car's updates from moving the area after the teardown.
            _player.PlayerSamplePointUpdateEvent -= OnPlayerSamplePointUpdate;
            _player.PlayerOutOfRoadwayEvent -= OnOutOfRoadway;
            _player = null;
        }
        DestoryAll();
        for (int i = 0; i < _scenePathList.Count; i++)
        {
            UnloadScene(_scenePathList[i]);
        }
    }

    public void DestoryAll()
    {
        // Destroying objects here leaves the dictionary unchanged, so iterating its keys is fine;
        // it is cleared afterwards.
        foreach (GameObject go in _passPoints.Keys)
        {
            UnityEngine.Object.DestroyImmediate(go);
        }
        _passPoints.Clear();
        foreach (List<GameObject> pool in _passPointPool.Values)
        {
            for (int i = 0; i < pool.Count; i++)
            {
                UnityEngine.Object.DestroyImmediate(pool[i]);
            }
        }
        _passPointPool.Clear();
        for (int i = 0; i < UsingBlocks.Count; i++)
        {
            UnityEngine.Object.DestroyImmediate(UsingBlocks[i].gameObject);
        }
        UsingBlocks.Clear();
        TotalMileage = 0f;
    }

    /// <summary>
    /// Follows the player's car: its sample points move the area, its leaving a roadway moves
    /// blocks.
    /// </summary>
    public void Start(LanePoint startPos)
    {
        _player = CarManager.Instance.GetCar(PlayerUID);
        // Removing before adding keeps a second Start from subscribing the handlers twice.
        _player.PlayerSamplePointUpdateEvent -= OnPlayerSamplePointUpdate;
        _player.PlayerSamplePointUpdateEvent += OnPlayerSamplePointUpdate;
        _player.PlayerOutOfRoadwayEvent -= OnOutOfRoadway;
        _player.PlayerOutOfRoadwayEvent += OnOutOfRoadway;
        // Applies the start point at once, so the area is shifted before the first car update.
        OnPlayerSamplePointUpdate(startPos);
    }

    /// <summary>
    /// Puts the pass points of the pass configs on the road, each at its mileage from startPosZ on
    /// that roadway.
    /// </summary>
    public void StartPass(InfiniteRoadway roadway, float startPosZ)
    {
        for (int i = 0; i < _passCfgList.Count; i++)
        {
            PassCfgInfo cfg = _passCfgList[i];
            if (cfg.Type == PassCfgInfo.PointType.NullPoint)
            {
                continue;
            }
            InfiniteRoadway onRoadway = roadway;
            float mileage = startPosZ + cfg.Mileage;
            // Carries the overflow into the next roadways. For example, startPosZ 20 and Mileage
            // 150 on a 100 m roadway give 170, which becomes 70 on the next roadway. The last
            // roadway takes whatever is left, even past its length.
            while (onRoadway != null && mileage > onRoadway.TotalMileage && onRoadway.NextRoadway != null)
            {
                mileage -= onRoadway.TotalMileage;
                onRoadway = onRoadway.NextRoadway;
            }
            GameObject go = TakePassPoint(cfg.Type);
            // A type with no prefab in Resources is skipped.
            if (go == null)
            {
                continue;
            }
            LanePoint point = onRoadway.GetPoint(mileage);
            // The point is parented to the roadway and then given a world pose, so it moves with
            // the area root.
            go.transform.SetParent(onRoadway.transform, true);
            go.transform.position = point.Position;
            go.transform.rotation = point.Rotation;
            go.SetActive(true);
            _passPoints[go] = cfg;
        }
    }

    public void Restart()
    {
        // Copies the keys because ReturnPassPointToPool removes entries while the loop runs.
        List<GameObject> passPoints = new List<GameObject>(_passPoints.Keys);
        for (int i = 0; i < passPoints.Count; i++)
        {
            ReturnPassPointToPool(_passPoints[passPoints[i]].Type, passPoints[i]);
        }
        List<BlockObject> blocks = new List<BlockObject>(UsingBlocks);
        UsingBlocks.Clear();
        TotalMileage = 0f;
        AreaRoot.position = Vector3.zero;
        AreaRoot.rotation = Quaternion.identity;
        // The blocks are relinked in their current order from the root's origin; clearing their
        // links first lets AppendBlock build the chain anew.
        for (int i = 0; i < blocks.Count; i++)
        {
            blocks[i].Roadway.LastRoadway = null;
            blocks[i].Roadway.NextRoadway = null;
            AppendBlock(blocks[i]);
        }
    }

    public void ReturnPassPointToPool(PassCfgInfo.PointType passPointType, GameObject passPointGO)
    {
        _passPoints.Remove(passPointGO);
        // The point is hidden and pooled by its type; a type's list is created on its first
        // return.
        passPointGO.SetActive(false);
        if (!_passPointPool.ContainsKey(passPointType))
        {
            _passPointPool[passPointType] = new List<GameObject>();
        }
        _passPointPool[passPointType].Add(passPointGO);
    }

    /// <summary>
    /// Moves the area so that the player's sample point is at the origin.
    /// </summary>
    public void OnPlayerSamplePointUpdate(LanePoint samplePointData)
    {
        if (AreaRoot != null)
        {
            // Subtracts the sample point's position. A sample point at z 5 moves the root by -5 on
            // z, which brings that point back to the origin.
            AreaRoot.position = AreaRoot.position - samplePointData.Position;
        }
    }

    /// <summary>
    /// Idles the player's car.
    /// </summary>
    public void OnIdle()
    {
        if (_player != null)
        {
            _player.OnIdle();
        }
    }

    public BlockObject GetBlock(int index)
    {
        // Returns null for an index outside the road.
        return index >= 0 && index < UsingBlocks.Count ? UsingBlocks[index] : null;
    }

    /// <summary>
    /// Raises SceneSettingUpdateEvent when the next block's scene setting differs from the
    /// previous one's.
    /// </summary>
    public void UpdateSceneSetting(BlockObject prevBlockObj, BlockObject nextBlockObj)
    {
        if (nextBlockObj == null || nextBlockObj.SceneSetting == null)
        {
            return;
        }
        // A missing previous setting counts as different from any non-null name.
        string prevName = prevBlockObj != null && prevBlockObj.SceneSetting != null ? prevBlockObj.SceneSetting.Name : null;
        if (prevName != nextBlockObj.SceneSetting.Name && SceneSettingUpdateEvent != null)
        {
            SceneSettingUpdateEvent(nextBlockObj.SceneSetting.Name, nextBlockObj.SceneSetting);
        }
    }

    /// <summary>
    /// The player has run off the end of a roadway: the first block, now two behind, goes to the
    /// front of the road; the one just left stays for the cars close behind.
    /// </summary>
    public void OnOutOfRoadway(int roadwayIdx, InfiniteRoadway roadway)
    {
        // Recycles only when there are more than two blocks, the roadway left is the second
        // block's, and the player's mileage has reached that roadway's end.
        if (UsingBlocks.Count > 2 && UsingBlocks[1].Roadway == roadway && _player != null && _player.CurStatus.RoadwayMileage >= roadway.TotalMileage)
        {
            BlockObject left = UsingBlocks[0];
            UsingBlocks.RemoveAt(0);
            // Unlinks the recycled block from the new back block; AppendBlock then links it to the
            // front.
            UsingBlocks[0].Roadway.LastRoadway = null;
            left.Roadway.NextRoadway = null;
            // Subtracts the block's mileage before AppendBlock adds it back, so TotalMileage stays
            // the same.
            TotalMileage -= left.Roadway.TotalMileage;
            AppendBlock(left);
            Debug.Log(string.Format("[AreaManager] OnOutOfRoadway: {0} moved to the front", left.name));
            if (BlockChangedEvent != null)
            {
                BlockChangedEvent(left);
            }
            UpdateSceneSetting(left, UsingBlocks[0]);
        }
        if (OutOfRoadwayEvent != null)
        {
            OutOfRoadwayEvent(roadwayIdx, roadway);
        }
    }

    public void UnloadScene(string scenePath)
    {
        GameObject scene = GameObject.Find(SceneName(scenePath));
        if (scene != null)
        {
            UnityEngine.Object.DestroyImmediate(scene);
        }
    }

    /// <summary>
    /// The pass config of a pass point on the road, or null for any other object.
    /// </summary>
    public PassCfgInfo GetPassCfgInfo(GameObject passPointGO)
    {
        PassCfgInfo cfg;
        // On a miss, TryGetValue leaves cfg at its default.
        _passPoints.TryGetValue(passPointGO, out cfg);
        return cfg;
    }

    /// <summary>
    /// Puts the block at the end of the road and keeps the blocks beyond PreLoadSceneBlockCount
    /// hidden.
    /// </summary>
    private void AppendBlock(BlockObject block)
    {
        if (UsingBlocks.Count > 0)
        {
            InfiniteRoadway last = UsingBlocks[UsingBlocks.Count - 1].Roadway;
            // The new block takes the world pose of the last lane point of the current front
            // block, and the two roadways are linked both ways.
            Transform end = last.Lane.Points[last.Lane.Points.Length - 1].Transform;
            block.transform.position = end.position;
            block.transform.rotation = end.rotation;
            last.NextRoadway = block.Roadway;
            block.Roadway.LastRoadway = last;
        }
        else
        {
            // The first block sits at the area root's origin.
            block.transform.localPosition = Vector3.zero;
            block.transform.localRotation = Quaternion.identity;
        }
        UsingBlocks.Add(block);
        TotalMileage += block.Roadway.TotalMileage;
        for (int i = 0; i < UsingBlocks.Count; i++)
        {
            // Visibility is recomputed for all blocks. With 6 blocks and 4 preloaded, indices 0 to
            // 3 are active. After a recycle, the old index 4 becomes index 3 and turns active.
            UsingBlocks[i].gameObject.SetActive(i < PreLoadSceneBlockCount);
        }
    }

    private GameObject TakePassPoint(PassCfgInfo.PointType type)
    {
        List<GameObject> pool;
        if (_passPointPool.TryGetValue(type, out pool) && pool.Count > 0)
        {
            // Takes the most recently pooled point; it is still inactive until StartPass shows it.
            GameObject pooled = pool[pool.Count - 1];
            pool.RemoveAt(pool.Count - 1);
            return pooled;
        }
        // The prefab path ends in the point type's enum name.
        UnityEngine.Object asset = Resources.Load("Scene/PassPoint/" + type);
        if (asset == null)
        {
            return null;
        }
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(asset);
        go.name = type.ToString();
        Utility.SetLayer(go, MarkPointLayer);
        return go;
    }

    private static string SceneName(string scenePath)
    {
        // Takes the text after the last '/', or the whole path when there is no '/'.
        return scenePath.Substring(scenePath.LastIndexOf('/') + 1);
    }
}
