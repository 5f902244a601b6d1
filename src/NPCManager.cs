/*
 * Keeps a pool of NPC cars and places them along an endless roadway ahead of the player while the
 * game idles. Init queues creation tasks whose cars end up parked in a cache. OnIdle then, while
 * started, pulls cars from the cache into forward or reverse lanes, spacing each new car an
 * interval beyond the newest one in its list, and returns cars that fall too far behind or ahead.
 * The active lists and the caches are shared state: RemoveCar resets and parks a car and puts
 * traffic cars back in the traffic cache. Start must run before spawning and before ReStart, since
 * both read the player car it fetches.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Base;

/// <summary>
/// A sampled spot on a lane, returned by the roadway's GetPoint: where a car is placed, which way
/// it heads and how it is rotated.
/// </summary>
[Serializable]
public struct LanePoint
{
    public Vector3 Position;
    public Vector3 Direction;
    public Quaternion Rotation;

    /// <summary>
    /// Only the position is the origin; the direction is forward and the rotation is identity.
    /// </summary>
    public static LanePoint Zero { get { LanePoint point; point.Position = Vector3.zero; point.Direction = Vector3.forward; point.Rotation = Quaternion.identity; return point; } }
}

/// <summary>
/// Used through Instance. RemoveCar and AddNPCCar read Instance rather than this, so they act on
/// the shared object.
/// </summary>
public class NPCManager
{
    /// <summary>
    /// Created on first read of Instance with no arguments; Init still has to run before the
    /// manager spawns anything.
    /// </summary>
    private static NPCManager _instance = null;
    public static NPCManager Instance
    {
        get
        {
            if (null == _instance)
            { 
                _instance = new NPCManager();
            }
            return _instance;
        }
    }
    
    /// <summary>
    /// When set, a non-traffic pick in SpawnNPC comes from the police cache instead of the AI
    /// cache.
    /// </summary>
    public bool IsPolice = false;
    /// <summary>
    /// Set by Init and ReStart and cleared by Reset; nothing in this class reads it.
    /// </summary>
    public bool IsInit;

    // 当前生成NPC车辆的配置
    public NPCSpawnSetting SpawnSetting = new NPCSpawnSetting();

    public float SpawnStartDistance = 100.0f;                             // 在启动后多远地方，生成NPC
    public float SpawnDistance = 200.0f;                                  // 当前NPC与前一NPC的最大生成间隔，超过这个间隔，则不生成
    public float ReverseSpawnDistance = 250.0f;                           // 当前反向NPC与后一NPC的最大生成间隔，超过这个间隔，则不生成
    public float DestroyDistance = 15.0f;                                 // NPC落后玩家车超过这个距离，则销毁

    public float NpcAIPercentage = 0.1f;                                 // Npc中AI的配比
    public float NpcDoublePercentage = 0.1f;                             // Npc中双车的配比
    public float NpcExtProb = 0.5f;                                      // Npc出现特殊车的概率
    public List<float> NpcExtPercentages = new List<float>();

    private float IntervalRandomProb;                                    // NPC间距的浮动偏移百分比
    public int PoolCars = 8;                                            // NPC池中的数量
    public int PoolExtCars = 4;                                         // NPC额外池中的数量
    public float ShowFxCanHitDistance = 100.0f;                          // NPC超过可撞击距离，显示特效的距离

    private float _intervalRandomOffset;                                  // NPC间距的浮动偏移距离
    private float _reverseIntervalRandomOffset;                           // NPC反向间距的浮动偏移距离

    /// <summary>
    /// Parent for every built NPC; Init takes it from Game.App.DP_NPC.
    /// </summary>
    public Transform NpcRoot;

    private Car _playerCar;
    public Texture RefTexture;
    private InfiniteRoadway _lastRoadwayObj;   // 最后生成NPC的车道对象
    private float _lastRoadwayMileage;   // 最后生成NPC的车道里程
    private InfiniteRoadway _reverseLastRoadwayObj;   // 最后生成反向NPC的车道对象
    private float _reverseLastRoadwayMileage;   // 最后生成反向NPC的车道里程
    public string PoliceCarDataName = "NPC_Car_Police";
    /// <summary>
    /// Each entry is the "Car/NPCCar/" prefix plus a name passed to Init; CreateNPC cycles through
    /// the traffic list.
    /// </summary>
    private List<string> TrafficCarDataNames = new List<string>();
    private List<string> AiCarDataNames = new List<string>();
    private List<string> ExtCashCarDataNames = new List<string>();
    private List<string> ExtRacingCarDataNames = new List<string>();
    private List<string> ExtNoHitCarDataNames = new List<string>();
    private Action _onCompleted;
    /// <summary>
    /// Every built car clones this setting before its control type and asset name are set.
    /// </summary>
    private CarSetting _templateSetting;

    /// <summary>
    /// Gates all spawning and recycling in OnIdle; Pause and Continue only flip this flag.
    /// </summary>
    private bool _start;
    /// <summary>
    /// Holds the direction UpdateSetting last asked for; Update_SwitchOneTwoWay acts on it.
    /// </summary>
    private bool _willTwoWay;
    public TaskManager TaskMgr = new TaskManager();
    /// <summary>
    /// Lanes recently used for forward spawns, oldest first; SpawnNPC keeps at most two (one-way)
    /// or one (two-way) so that a new car avoids them.
    /// </summary>
    private List<int> _roadwayLaneIndexMemory = new List<int>();
    private List<int> _reverseRoadwayLaneIndexMemory = new List<int>();
    /// <summary>
    /// Active cars in spawn order. The last entry is the newest and is the reference that SpawnNPC
    /// measures from. The Ext lists hold cars whose control type ranks after AI.
    /// </summary>
    private List<Car> _createdCars = new List<Car>();
    private List<Car> _reverseCreatedCars = new List<Car>();

    private List<Car> _createdExtCars = new List<Car>();
    private List<Car> _reverseCreatedExtCars = new List<Car>();

    /// <summary>
    /// Idle, parked cars ready to be placed; spawns take from these and RemoveCar puts traffic cars
    /// back.
    /// </summary>
    private List<Car> CacheTrafficCars = new List<Car>();
    private List<Car> CacheAICars = new List<Car>();
    private List<Car> CachePoliceCars = new List<Car>();

    /// <summary>
    /// Clears the previous run, stores the prefixed prefab lists, then queues enough traffic-car
    /// builds to fill the traffic share of the pool, followed by a task that calls onCompleted. The
    /// three ext lists are iterated as well, so callers must pass lists for them, even empty ones.
    /// </summary>
    public void Init(CarSetting templateSetting, List<string> trafficCarDataNames, List<string> aiCarDataNames, List<string> extNoHitCarDataNames, List<string> extCashCarDataNames, List<string> extRacingCarDataNames, Action onCompleted)
    {
        Reset();
        if (null != templateSetting && null != trafficCarDataNames && null != aiCarDataNames)
        {
            _templateSetting = templateSetting;
            string carPrefabPath = "Car/NPCCar/";
            TrafficCarDataNames.Clear();
            for (int i = 0; i < trafficCarDataNames.Count; ++i)
            {
                TrafficCarDataNames.Add(carPrefabPath + trafficCarDataNames[i]);
            }
            AiCarDataNames.Clear();
            for (int i = 0; i < aiCarDataNames.Count; ++i)
            {
                AiCarDataNames.Add(carPrefabPath + aiCarDataNames[i]);
            }
            ExtNoHitCarDataNames.Clear();
            for (int i = 0; i < extNoHitCarDataNames.Count; ++i)
            {
                ExtNoHitCarDataNames.Add(carPrefabPath + extNoHitCarDataNames[i]);
            }
            ExtCashCarDataNames.Clear();
            for (int i = 0; i < extCashCarDataNames.Count; ++i)
            {
                ExtCashCarDataNames.Add(carPrefabPath + extCashCarDataNames[i]);
            }
            ExtRacingCarDataNames.Clear();
            for (int i = 0; i < extRacingCarDataNames.Count; ++i)
            {
                ExtRacingCarDataNames.Add(carPrefabPath + extRacingCarDataNames[i]);
            }
            _onCompleted = onCompleted;
            NpcRoot = Game.App.DP_NPC;
            // Example: PoolCars 8 and NpcAIPercentage 0.1 give CeilToInt(0.8) = 1 AI slot and 7
            // traffic slots; only traffic cars are queued here.
            int poolCarsAiCount = Mathf.CeilToInt(PoolCars * NpcAIPercentage);
            int poolCarsTrafficCount = PoolCars - poolCarsAiCount;
            // The bound subtracts cars already in the traffic cache, which Reset keeps, so a later
            // Init queues only the shortfall; the bound is re-read on each pass.
            for (int i = 0; i < (poolCarsTrafficCount - CacheTrafficCars.Count); ++i)
            {
                CreateNPC(CarSetting.CarControlType.NPCTraffic, i);
            }
            // Queued after the creation tasks; TaskMgr.Update, called from OnIdle, drives the
            // queue.
            CallbackTask task = new CallbackTask((ar) => { onCompleted.Invoke(); }, null);
            TaskMgr.AddTask(task);
            TaskMgr.Start();
        }
        else
        {
            Debug.LogError("NPCCarManager.Init Error!");
        }
        IsInit = true;
    }


    /// <summary>
    /// Anchors both spawn positions at the player's current roadway and mileage and clears the
    /// spacing jitter; spawning begins on the next OnIdle.
    /// </summary>
    public void Start()
    {

        _playerCar = CarManager.Instance.GetCar(CarManager.Instance.PlayerUID);
        _lastRoadwayObj = _playerCar.CurStatus.Roadway;
        _lastRoadwayMileage = _playerCar.CurStatus.RoadwayMileage;
        _reverseLastRoadwayObj = _playerCar.CurStatus.Roadway;
        _reverseLastRoadwayMileage = _playerCar.CurStatus.RoadwayMileage;
        _intervalRandomOffset = 0;
        _reverseIntervalRandomOffset = 0;
        _start = true;
    }

    /// <summary>
    /// Returns all active NPCs to the pool and re-anchors at the player, reusing the car stored by
    /// Start instead of fetching it again.
    /// </summary>
    public void ReStart()
    {
        ClearNPC();
        _lastRoadwayObj = _playerCar.CurStatus.Roadway;
        _lastRoadwayMileage = _playerCar.CurStatus.RoadwayMileage;
        _reverseLastRoadwayObj = _playerCar.CurStatus.Roadway;
        _reverseLastRoadwayMileage = _playerCar.CurStatus.RoadwayMileage;
        _intervalRandomOffset = 0;
        _reverseIntervalRandomOffset = 0;
        _start = true;
        IsInit = true;
    }

    /// <summary>
    /// Stops spawning and recycling but leaves active cars where they are; OnIdle still advances
    /// TaskMgr.
    /// </summary>
    public void Pause()
    {
        _start = false;
    }

    /// <summary>
    /// Resumes spawning and recycling with no re-anchoring.
    /// </summary>
    public void Continue()
    {
        _start = true;
    }

    /// <summary>
    /// Resets and parks the car, and returns it to the cache if it is traffic, but leaves it in its
    /// active list; the recycle pass or ClearNPC removes it from there.
    /// </summary>
    public void OnCarOver(Car car)
    {
        RemoveCar(car);
    }

    /// <summary>
    /// The OneWay comparison must come before Clone, which overwrites SpawnSetting. While started,
    /// a change only records the wanted direction in _willTwoWay.
    /// </summary>
    public void UpdateSetting(NPCSpawnSetting setting)
    {
        if (_start && setting.OneWay != SpawnSetting.OneWay)
        {
            SwitchWay(setting.OneWay);
        }
        SpawnSetting.Clone(setting);
    }

    /// <summary>
    /// Drops queued tasks and returns active cars to the pool; the caches are kept, so pooled cars
    /// carry over to the next Init.
    /// </summary>
    public void Reset()
    {
        TaskMgr.ClearTasks();
        ClearNPC();
        _roadwayLaneIndexMemory.Clear();
        _reverseRoadwayLaneIndexMemory.Clear();
        _createdCars.Clear();
        _reverseCreatedCars.Clear();
        _start = false;
        IsInit = false;
    }

    private void SwitchWay(bool oneWay)
    {
        _willTwoWay = !oneWay;
    }

    /// <summary>
    /// Each list is walked from its end so that RemoveAt never shifts an entry not yet visited.
    /// Every car is reset and parked, and traffic cars go back to the cache.
    /// </summary>
    public void ClearNPC()
    {
        int count1 = _createdCars.Count;
        for (int i = count1 - 1; i >= 0; i--)
        {
            Car car = _createdCars[i];
            RemoveCar(car);
            _createdCars.RemoveAt(i);
        }

        int count2 = _reverseCreatedCars.Count;
        for (int i = count2 - 1; i >= 0; i--)
        {
            Car car = _reverseCreatedCars[i];
            RemoveCar(car);
            _reverseCreatedCars.RemoveAt(i);
        }

        int count3 = _createdExtCars.Count;
        for (int i = count3 - 1; i >= 0; i--)
        {
            Car car = _createdExtCars[i];
            RemoveCar(car);
            _createdExtCars.RemoveAt(i);
        }

        int count4 = _reverseCreatedExtCars.Count;
        for (int i = count4 - 1; i >= 0; i--)
        {
            Car car = _reverseCreatedExtCars[i];
            RemoveCar(car);
            _reverseCreatedExtCars.RemoveAt(i);
        }
    }

    /// <summary>
    /// Sorts by enum order. Control types up to and including AI go to the main lists and any later
    /// type to the ext lists; reverse picks the oncoming pair.
    /// </summary>
    public void AddNPC(Car car, bool reverse)
    {
        if (reverse)
        {
            if ((int)car.Setting.ControlType <= (int)CarSetting.CarControlType.AI)
            {
                _reverseCreatedCars.Add(car);
            }
            else
            {
                _reverseCreatedExtCars.Add(car);
            }
        }
        else
        {
            if ((int)car.Setting.ControlType <= (int)CarSetting.CarControlType.AI)
            {
                _createdCars.Add(car);
            }
            else
            {
                _createdExtCars.Add(car);
            }
        }
    }

    /// <summary>
    /// TaskMgr advances on every call, so car builds finish even while paused; the spawn, recycle
    /// and effect steps run only after Start or Continue.
    /// </summary>
    public void OnIdle()
    {
        TaskMgr.Update();
        if (_start)
        {
            Update_SpawnNewNPC();
            Update_RecycleNPC();
            Update_ShowFxCanHit();
        }
    }

    private void Update_ShowFxCanHit()
    {
        ShowFxCanHit(_createdCars, false);
        ShowFxCanHit(_reverseCreatedCars, true);
        ShowFxCanHit(_createdExtCars, false);
        ShowFxCanHit(_reverseCreatedExtCars, true);
    }

    private void ShowFxCanHit(List<Car> carList, bool reverse)
    {
    }

    /// <summary>
    /// Every third frame, removes at most one car per list: the first one found, scanning from the
    /// newest, whose distance is below -DestroyDistance or beyond the spawn range plus Interval.
    /// Example: SpawnDistance 200 and Interval 40 drop a forward car past 240, and DestroyDistance
    /// 15 drops one below -15.
    /// </summary>
    private void Update_RecycleNPC()
    {
        if (Time.frameCount % 3 == 0)
        {
            int count1 = _createdCars.Count;
            if (0 < count1)
            {
                for (int i = count1 - 1; i >= 0; i--)
                {
                    float distance = _playerCar.RequestDistance(_createdCars[i]);
                    if (distance < -DestroyDistance || distance > (SpawnDistance + SpawnSetting.Interval))
                    {
                        Car car = _createdCars[i];
                        RemoveCar(car);
                        _createdCars.RemoveAt(i);
                        break;
                    }
                }
            }

            int count2 = _reverseCreatedCars.Count;
            if (0 < count2)
            {
                for (int i = count2 - 1; i >= 0; i--)
                {
                    float distance = _playerCar.RequestDistance(_reverseCreatedCars[i]);
                    if (distance < -DestroyDistance || distance > (ReverseSpawnDistance + SpawnSetting.Interval))
                    {
                        Car car = _reverseCreatedCars[i];
                        RemoveCar(car);
                        _reverseCreatedCars.RemoveAt(i);
                        break;
                    }
                }
            }

            int count3 = _createdExtCars.Count;
            if (0 < count3)
            {
                for (int i = count3 - 1; i >= 0; i--)
                {
                    float distance = _playerCar.RequestDistance(_createdExtCars[i]);
                    if (distance < -DestroyDistance || distance > (SpawnDistance + SpawnSetting.Interval))
                    {
                        Car car = _createdExtCars[i];
                        RemoveCar(car);
                        _createdExtCars.RemoveAt(i);
                        break;
                    }
                }
            }

            int count4 = _reverseCreatedExtCars.Count;
            if (0 < count4)
            {
                for (int i = count4 - 1; i >= 0; i--)
                {
                    float distance = _playerCar.RequestDistance(_reverseCreatedExtCars[i]);
                    if (distance < -DestroyDistance || distance > (ReverseSpawnDistance + SpawnSetting.Interval))
                    {
                        Car car = _reverseCreatedExtCars[i];
                        RemoveCar(car);
                        _reverseCreatedExtCars.RemoveAt(i);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Places at most one forward car and, when two-way, one reverse car per call.
    /// </summary>
    private void Update_SpawnNewNPC() 
    {
        SpawnNPC();
        if (!SpawnSetting.OneWay)
        {
            ReverseSpawnNPC();
        }
    }
    /// <summary>
    /// X coordinate for parking removed cars. It grows by 20 on each removal, so parked cars sit
    /// apart from each other at y and z of 1000.
    /// </summary>
    float DisIndex = 10000;
    /// <summary>
    /// Only NPCTraffic cars go back to a cache, and Contains keeps a car from being added twice.
    /// Every car is reset, loses collision and is moved to the parking spot. The caller removes it
    /// from its active list.
    /// </summary>
    private void RemoveCar(Car car)
    {
        switch (car.Setting.ControlType)
        {
            case CarSetting.CarControlType.NPCTraffic:
                if (!Instance.CacheTrafficCars.Contains(car))
                {
                    Instance.CacheTrafficCars.Add(car);
                }
                break;
        }
        car.Reset();
        car.ToggleCollision(false);
        DisIndex += 20;
        car.TfCar.position = new Vector3(DisIndex,1000,1000);
    }

    /// <summary>
    /// Moves between one-way and two-way traffic. Going two-way, forward cars in lanes 0 and 1,
    /// which reverse spawns use, are removed when farther than 50 or when their distance is
    /// UselessDistance. Going one-way, reverse cars are removed the same way, and OneWay turns true
    /// once none remain.
    /// </summary>
    private void Update_SwitchOneTwoWay()
    {
        if (_willTwoWay)
        {
            bool hasCarInStraightLane = false;
            int count1 = _createdCars.Count;
            if (0 < count1)
            {
                for (int i = count1 - 1; i >= 0; i--)
                {
                    if (_createdCars[i].CurStatus.RoadwayLaneIndex == 0 ||
                        _createdCars[i].CurStatus.RoadwayLaneIndex == 1)
                    {
                        float distance = _playerCar.RequestDistance(_createdCars[i]);
                        if (distance > 50.0f || distance == DynamicObject.UselessDistance)
                        {
                            Car car = _createdCars[i];
                            RemoveCar(car);
                            _createdCars.RemoveAt(i);
                        }
                        else
                        {
                            hasCarInStraightLane = true;
                        }
                    }
                }
            }
            SpawnSetting.OneWay = !_willTwoWay;
            SpawnNPC();
            if (!SpawnSetting.OneWay)
            {
                ReverseSpawnNPC();
            }

            if (!hasCarInStraightLane)
            {
                SpawnSetting.OneWay = !_willTwoWay;
            }
        }
        else
        {
            int count2 = _reverseCreatedCars.Count;
            if (0 < count2)
            {
                for (int i = count2 - 1; i >= 0; i--)
                {
                    float distance = _playerCar.RequestDistance(_reverseCreatedCars[i]);
                    if (distance > 50.0f || distance == DynamicObject.UselessDistance)
                    {
                        Car car = _reverseCreatedCars[i];
                        RemoveCar(car);
                        _reverseCreatedCars.RemoveAt(i);
                    }
                }
            }

            if (_reverseCreatedCars.Count <= 0)
            {
                SpawnSetting.OneWay = !_willTwoWay;
            }
        }
    }

    /// <summary>
    /// Places one forward car from the pool. With active cars, it measures from the newest: the
    /// target is that car's distance plus Interval plus jitter. Example: newest at 150, Interval 40
    /// and jitter 0 give 190, which is below 200, so the new car goes 40 farther along the road
    /// than that car; at 170 the target of 210 reaches SpawnDistance and nothing spawns. With no
    /// active cars, it anchors SpawnStartDistance ahead of the player.
    /// </summary>
    private void SpawnNPC()
    {
        float distanceRelPlayer = 0;
        float distanceCurNPC;
        if (0 < _createdCars.Count)
        {
            Car car = _createdCars[_createdCars.Count - 1];
            float distance = _playerCar.RequestDistance(car);
            distanceRelPlayer = SpawnSetting.Interval + _intervalRandomOffset;
            distanceCurNPC = distance + distanceRelPlayer;
            if (distanceCurNPC >= SpawnDistance || distanceCurNPC < 0)
            {
                return;
            }
            else
            {
                // Writes the roadway and mileage at that offset into the forward spawn position
                // that AddNPCCar uses below.
                car.RequestRoadway(distanceRelPlayer, out _lastRoadwayObj, out _lastRoadwayMileage);
            }
        }
        else
        {
            _playerCar.RequestRoadway(SpawnStartDistance, out _lastRoadwayObj, out _lastRoadwayMileage);
        }
        int availIndex = -1;

        Car createdCar = null;
        int Index = 0;
        if (IsPolice)
        {
            // One draw over the combined caches. Indices below the traffic count take a traffic
            // car; the rest map into the police or AI cache.
            Index = UnityEngine.Random.Range(0, CacheTrafficCars.Count + CachePoliceCars.Count);
        }
        else
        {
            Index = UnityEngine.Random.Range(0, CacheTrafficCars.Count + CacheAICars.Count);
        }

        // Integer Random.Range excludes its maximum. If both caches are empty, Range(0, 0) returns
        // 0, which is not below a traffic count of 0, so control reaches the police or AI check
        // below and returns with a warning.
        if (Index < CacheTrafficCars.Count)
        {
            if (CacheTrafficCars.Count <= 0)
            {
                Debug.LogWarning("[NPCCarManager.SpawnNPC] CacheCars is 0");
                return;
            }
            createdCar = CacheTrafficCars[Index];
            CacheTrafficCars.RemoveAt(Index);
        }
        else
        {
            // Maps the draw into the second cache: with 5 traffic and 2 AI cars, a draw of 6 gives
            // index 1.
            int index2 = Index - CacheTrafficCars.Count;
            if (IsPolice)
            {
                if (CachePoliceCars.Count <= 0)
                {
                    Debug.LogWarning("[NPCCarManager.SpawnNPC] CachePoliceCars is 0");
                    return;
                }
                createdCar = CachePoliceCars[index2];
                CachePoliceCars.RemoveAt(index2);
            }
            else
            {
                if (CacheAICars.Count <= 0)
                {
                    Debug.LogWarning("[NPCCarManager.SpawnNPC] CacheAICars is 0");
                    return;
                }
                createdCar = CacheAICars[index2];
                CacheAICars.RemoveAt(index2);
            }
        }
        // One-way traffic uses lanes 0 to 3 and remembers the last two lanes used; the new lane
        // must differ from both. Example: memory [1, 3] leaves 0 or 2.
        if (SpawnSetting.OneWay)
        {
            while (_roadwayLaneIndexMemory.Count > 2)
            {
                _roadwayLaneIndexMemory.RemoveAt(0);
            }
            var availIndexList = new List<int>();

            for (int i = 0; i < 4; i++)
            {
                bool isDup = false;
                for (int k = 0; k < _roadwayLaneIndexMemory.Count; k++)
                {
                    if (i == _roadwayLaneIndexMemory[k])
                    {
                        isDup = true;
                        break;
                    }
                }

                if (!isDup)
                {
                    availIndexList.Add(i);
                }
            }
            availIndex = availIndexList[UnityEngine.Random.Range(0, availIndexList.Count)];
            _roadwayLaneIndexMemory.Add(availIndex);

            // Keeps the memory at two entries, so the next pick again excludes the two latest
            // lanes.
            if (_roadwayLaneIndexMemory.Count > 2)
            {
                _roadwayLaneIndexMemory.RemoveAt(0);
            }
        }
        else
        {
            // Two-way traffic keeps forward cars in lanes 2 and 3 and remembers one lane, so once
            // the memory holds 2 or 3 the picks alternate; a leftover 0 or 1 from one-way traffic
            // excludes nothing.
            while (_roadwayLaneIndexMemory.Count > 1)
            {
                _roadwayLaneIndexMemory.RemoveAt(0);
            }

            var availIndexList = new List<int>();
            for (int i = 2; i < 4; i++)
            {
                bool isDup = false;
                for (int k = 0; k < _roadwayLaneIndexMemory.Count; k++)
                {
                    if (i == _roadwayLaneIndexMemory[k])
                    {
                        isDup = true;
                        break;
                    }
                }

                if (!isDup)
                {
                    availIndexList.Add(i);
                }
            }

            availIndex = availIndexList[UnityEngine.Random.Range(0, availIndexList.Count)];
            _roadwayLaneIndexMemory.Add(availIndex);

            if (_roadwayLaneIndexMemory.Count > 1)
            {
                _roadwayLaneIndexMemory.RemoveAt(0);
            }
        }
        AddNPCCar(createdCar, availIndex, false, _lastRoadwayObj, _lastRoadwayMileage);
    }

    /// <summary>
    /// Counterpart of SpawnNPC for oncoming cars, using ReverseInterval and ReverseSpawnDistance.
    /// It skips only when the target exceeds ReverseSpawnDistance, so a target equal to it still
    /// spawns. It draws only from the traffic cache.
    /// </summary>
    private void ReverseSpawnNPC()
    {
        float distanceRelPlayer = 0;
        float distanceCurNPC;
        if (0 < _reverseCreatedCars.Count)
        {
            Car car = _reverseCreatedCars[_reverseCreatedCars.Count - 1];
            float distance = _playerCar.RequestDistance(car);
            distanceRelPlayer = SpawnSetting.ReverseInterval + _reverseIntervalRandomOffset;
            distanceCurNPC = distance + distanceRelPlayer;
            if (distanceCurNPC > ReverseSpawnDistance || distanceCurNPC < 0)
            {
                return;
            }
            else
            {
                car.RequestRoadway(distanceRelPlayer, out _reverseLastRoadwayObj, out _reverseLastRoadwayMileage);
            }
        }
        else
        {
            _playerCar.RequestRoadway(SpawnStartDistance, out _reverseLastRoadwayObj, out _reverseLastRoadwayMileage);
        }
        int availIndex = -1;

        Car createdCar = null;
        if (CacheTrafficCars.Count <= 0)
        {
            Debug.LogWarning("[NPCCarManager.ReverseSpawnNPC] CacheCars is null");
            return;
        }
        int index = UnityEngine.Random.Range(0, CacheTrafficCars.Count);
        createdCar = CacheTrafficCars[index];
        CacheTrafficCars.RemoveAt(index);


        while (_reverseRoadwayLaneIndexMemory.Count > 1)
        {
            _reverseRoadwayLaneIndexMemory.RemoveAt(0);
        }

        var availIndexList = new List<int>();
        // Reverse cars use lanes 0 and 1 and remember one lane, so after the first pick they
        // alternate between the two.
        for (int i = 0; i < 2; i++)
        {
            bool isDup = false;
            for (int k = 0; k < _reverseRoadwayLaneIndexMemory.Count; k++)
            {
                if (i == _reverseRoadwayLaneIndexMemory[k])
                {
                    isDup = true;
                    break;
                }
            }

            if (!isDup)
            {
                availIndexList.Add(i);
            }
        }

        availIndex = availIndexList[UnityEngine.Random.Range(0, availIndexList.Count)];
        _reverseRoadwayLaneIndexMemory.Add(availIndex);

        if (_reverseRoadwayLaneIndexMemory.Count > 1)
        {
            _reverseRoadwayLaneIndexMemory.RemoveAt(0);
        }

        AddNPCCar(createdCar, availIndex, true, _reverseLastRoadwayObj, _reverseLastRoadwayMileage);
    }

    /// <summary>
    /// Queues one car of the template with that control type and a traffic name; once built it is
    /// parked in the cache.
    /// </summary>
    private void CreateNPC(CarSetting.CarControlType controlType, int index)
    {
        CarSetting setting = new CarSetting();
        setting.Clone(_templateSetting);
        setting.ControlType = controlType;
        // Names cycle by index: with 4 names, index 9 takes name 1. An empty list would make the
        // modulo throw.
        setting.AssetName = TrafficCarDataNames[index % TrafficCarDataNames.Count];
        CreateCarTask task = new CreateCarTask();
        task.Setting = setting;
        // Runs once the task has built the car: it is parented under NpcRoot keeping its local
        // offsets, then RemoveCar parks it and, for NPCTraffic, adds it to the cache.
        task.CarCreatedEvent = (uid) =>
        {
            Car car = CarManager.Instance.GetCar(uid);
            car.ThisTransform.SetParent(NpcRoot, false);
            RemoveCar(car);
        };
        TaskMgr.AddTask(task);
    }

    /// <summary>
    /// Puts a pooled car on the given lane at the spawn position, sets its top speed, makes its
    /// collider a trigger, resets its body transform, destroys the Rigidbody on the first child and
    /// starts the car. It returns without effect for a null car or transform.
    /// </summary>
    private void AddNPCCar(Car curCar, int RoadwayLaneIndex, bool reverse, InfiniteRoadway roadway, float roadwayMileage)
    {
        if (null == curCar || null == curCar.ThisTransform)
        {
            return;
        }
        curCar.CurStatus.RoadwayLaneIndex = RoadwayLaneIndex;
        // LaneHorizontals is indexed by lane, so RoadwayLaneIndex must be within its range; the
        // spawners pass only 0 to 3.
        curCar.CurStatus.RoadwayHorizontal = InfiniteRoadway.LaneHorizontals[RoadwayLaneIndex];
        curCar.Reverse = reverse;
        curCar.CurStatus.Roadway = roadway;
        curCar.CurStatus.RoadwayMileage = roadwayMileage;
        LanePoint point = roadway.GetPoint(roadwayMileage);
        curCar.ThisTransform.position = point.Position;
        curCar.ThisTransform.rotation = point.Rotation;
        if (curCar.Setting.ControlType == CarSetting.CarControlType.NPCTraffic)
        {
            curCar.Setting.Attribute.TopSpeed = Instance.SpawnSetting.NpcTrafficSpeedMax;
        }
        // Checked second, so a reverse traffic car ends with ReverseSpeedMax.
        if (curCar.Reverse)
        {
            curCar.Setting.Attribute.TopSpeed = Instance.SpawnSetting.ReverseSpeedMax;
        }
        curCar.CurAttribute.SpeedMax = curCar.Setting.Attribute.TopSpeed;

        if (null != curCar.TfBody)
        {
            Collider collider = curCar.ThisCollider;
            if (null != collider)
            {
                collider.enabled = true;
                collider.isTrigger = true;
            }
            else
            {
                Debug.LogWarning("Can't find BoxCollider !");
            }
        }


        curCar.TfCar.localPosition = Vector3.zero;
        curCar.TfCar.localEulerAngles = Vector3.zero;
        curCar.TfCar.localScale = Vector3.one;
        // Unity's Object.Destroy takes effect at the end of the frame, after Play below has run.
        UnityEngine.Object.Destroy(curCar.ThisTransform.GetChild(0).GetComponent<Rigidbody>());
        curCar.ToggleCollision(true);
        curCar.Play();
        curCar.EffectMgr.ToggleFrontLight(false);
        // Each placement re-rolls the spacing jitter for both directions: with IntervalRandomProb
        // 0.1 and Interval 40, the next forward gap varies by up to ±4.
        float intervalRandom = IntervalRandomProb * SpawnSetting.Interval;
        _intervalRandomOffset = UnityEngine.Random.Range(-intervalRandom, intervalRandom);
        float reverseIntervalRandom = IntervalRandomProb * SpawnSetting.ReverseInterval;
        _reverseIntervalRandomOffset = UnityEngine.Random.Range(-reverseIntervalRandom, reverseIntervalRandom);

        // Registration comes last, so a traffic or AI car becomes the newest entry that the next
        // spawn measures from.
        AddNPC(curCar, reverse);
    }
}
