/*
 * Moves an object along a chain of InfiniteRoadway pieces each frame and probes for objects ahead
 * with capsule casts. OnIdle is the per-frame step: while IsStart is set, RigInput clamps and
 * steers the input, Move integrates speed, lateral offset and mileage and places the transform,
 * and DetectSomething casts a region and raises HitSomethingEvent with any hits. Each position is
 * taken from the current roadway's sample point at RoadwayMileage, shifted sideways by
 * RoadwayHorizontal. Crossing either end of a piece moves the object to NextRoadway or
 * LastRoadway. Play computes the lateral limits Move clamps against, and Start must have cached
 * ThisTransform before any update runs.
 */
using System.Collections.Generic;
using System;
using Base;
using UnityEngine;


/// <summary>
/// 动态物体脚本（组件）
/// </summary>
public class DynamicObject : MonoBehaviour
{
    /// <summary>
    /// 脚本唯一ID
    /// </summary>
    public int UID;
    /// <summary>
    /// 类型
    /// </summary>
    public Type CurType = Type.Car;
    /// <summary>
    /// 是否是玩家
    /// </summary>
    public bool IsPlayer = false;
    /// <summary>
    /// 属性
    /// </summary>
    public Attribute CurAttribute = new Attribute();
    /// <summary>
    /// 状态
    /// </summary>
    public Status CurStatus = new Status();
    /// <summary>
    /// 控制
    /// </summary>
    public Input CurInput = new Input();
    /// <summary>
    /// 开启侦测
    /// </summary>
    public bool IsDetectionOn = true;
    /// <summary>
    /// 开启碰撞
    /// </summary>
    public bool IsColliderOn = true;
    /// <summary>
    /// 碰撞区域无效数值
    /// </summary>
    public const float UselessDistance = 10000f;
    /// <summary>
    /// 物体碰撞尺寸
    /// </summary>
    public Bounds ObjBounds;
    /// <summary>
    /// 反转
    /// </summary>
    public bool Reverse = false;
    /// <summary>
    /// 主transform组件
    /// </summary>
    public Transform ThisTransform;
    /// <summary>
    /// 碰撞组件
    /// </summary>
    public Collider ThisCollider;
    /// <summary>
    /// 碰撞transform
    /// </summary>
    private Transform _thisColliderTransform;
    /// <summary>
    /// 是否开始运行
    /// </summary>
    public bool IsStart;
    /// <summary>
    /// 开始计时
    /// </summary>
    private float _playTime;
    /// <summary>
    /// 处于变道状态中
    /// </summary>
    public bool LaneChanging;
    /// <summary>
    /// 左转
    /// </summary>
    private bool _turnLeft = false;
    /// <summary>
    /// 变道目标道路下标
    /// </summary>
    private int _targetLaneIndex;
    /// <summary>
    /// 上一帧玩家点地图相对坐标
    /// </summary>
    protected Vector3 _lastAreaRelativePos = Vector3.zero;
    /// <summary>
    /// 最终玩家点地图相对坐标
    /// </summary>
    protected Vector3 _thisAreaRelativePos = Vector3.zero;
    /// <summary>
    /// 道路中左侧点横向坐标
    /// </summary>
    protected float _horizontalLeft;
    /// <summary>
    /// 道路中右侧点横向坐标
    /// </summary>
    protected float _horizontalRight;
    /// <summary>
    /// 朝向
    /// </summary>
    private Quaternion _curRotation = Quaternion.identity;
    /// <summary>
    /// 碰撞探测点数组
    /// </summary>
    private List<RaycastHit> _hitList = new List<RaycastHit>();
    /// <summary>
    /// 碰撞区域搜索最大距离
    /// </summary>
    private float _detectSqrDistMax = 50f * 50f;

    /// <summary>
    /// 玩家刷新角色点事件
    /// </summary>
    public event Action<LanePoint> PlayerSamplePointUpdateEvent;
    /// <summary>
    /// 玩家跑出虚拟公路事件
    /// </summary>
    public event Action<int, InfiniteRoadway> PlayerOutOfRoadwayEvent;
    /// <summary>
    /// 动态物体探测到物体事件
    /// </summary>
    public event Action<Transform, List<RaycastHit>> HitSomethingEvent;

    /// <summary>
    /// 动态物体脚本挂载监听
    /// </summary>
    public virtual void OnIdle()
    {
        // Any exception is logged as a warning and swallowed, so one failing frame does not stop
        // later calls.
        try
        {
            if (!IsStart)
            {
                return;
            }

            // The position from the previous frame is kept here before Move overwrites
            // _thisAreaRelativePos. The pair then holds a one-frame displacement that CalcRegionZ
            // and CalcRegionX turn into a cast direction.
            _lastAreaRelativePos = _thisAreaRelativePos;
            CurStatus.RunElapsedTime += Time.deltaTime;
            RigInput();
            Move();
            DetectSomething();

            //local log		
            if (!IsPlayer && AreaManager.Instance.TwoWay)
            {
                // In two-way mode, non-player traffic that is not reversed is expected in lane 0
                // or 1, and reversed traffic in lane 2 or above. Any other lane is only logged.
                if (!Reverse)
                {
                    if (CurStatus.RoadwayLaneIndex > 1)
                    {
                        Debug.LogError(string.Format("{0} Wrong Target Lane : {1}",name,CurStatus.RoadwayLaneIndex));
                    }
                }
                else
                {
                    if (CurStatus.RoadwayLaneIndex < 2)
                    {
                        Debug.LogError(string.Format("{0} Wrong Target Lane : {1}", name, CurStatus.RoadwayLaneIndex));
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogWarning("[DynamicObject.OnIdle] Error \t " + ex);
        }
    }

    /// <summary>
    /// 以物体自身坐标系为基础，在z轴上计算预侦测点
    /// </summary>
    /// <returns></returns>
    public bool CalcPlayerRegionZ(float zOffset, out CastRegion region)
    {
        // Builds a cast along the transform's own forward axis, independent of map-space motion,
        // so it works for the player, whose map position is never stored. The start edge runs
        // across the object's width at its back face (ObjBounds.center is added as an offset) and
        // is fixed at height 0.5. The debug lines only draw the cast.
        region = new CastRegion();

        Vector3 pos = ThisTransform.position;
        region.point1 = ObjBounds.center + pos + ThisTransform.right * -ObjBounds.size.x * 0.5f - ThisTransform.forward * ObjBounds.size.z * 0.5f;
        region.point1.y = 0.5f;
        region.point2 = ObjBounds.center + pos + ThisTransform.right * ObjBounds.size.x * 0.5f - ThisTransform.forward * ObjBounds.size.z * 0.5f;
        region.point2.y = 0.5f;
        region.direction = ThisTransform.forward;

        float height = ObjBounds.size.z;
        region.maxDistance = height;

        // A positive offset only lengthens the cast forward. A negative one also moves the start
        // edge back by the same amount. For example, with size.z 4 and zOffset -2, the edge starts
        // 2 behind the back face and the cast runs 6.
        if (zOffset > 0)
        {
            region.maxDistance += Mathf.Abs(zOffset);
        }
        else if (zOffset < 0)
        {
            region.maxDistance += Mathf.Abs(zOffset);
            region.point1 -= region.direction * Mathf.Abs(zOffset);
            region.point2 -= region.direction * Mathf.Abs(zOffset);
        }

        Vector3 point1End = region.point1 + region.direction * region.maxDistance;
        point1End.y = 0.5f;
        Vector3 point2End = region.point2 + region.direction * region.maxDistance;
        point2End.y = 0.5f;
        Debug.DrawLine(region.point1, region.point2, Color.yellow, 0f, false);
        Debug.DrawLine(point1End, point2End, Color.white, 0f, false);
        Debug.DrawLine(region.point1, point1End, Color.red, 0f, false);
        Debug.DrawLine(region.point2, point2End, Color.green, 0f, false);

        _lastAreaRelativePos = _thisAreaRelativePos;

        return true;
    }

    public bool CalcPlayerRegionX(float xOffset, out CastRegion region, float zRatio)
    {
        // Builds a sideways cast from the object's own transform. The start edge lies on one side
        // face, half the width from the position, and spans zRatio of the object's length centred
        // on it. With size.z 4 and zRatio 0.5 it runs from 1 behind to 1 ahead. The cast then
        // extends |xOffset| outward.
        region = new CastRegion();

        // zRatio is clamped to 0..1. A ratio of 0 would give a zero-length edge, so the method
        // reports no region.
        zRatio = Mathf.Clamp01(zRatio);
        if (zRatio == 0f)
        {
            return false;
        }

        Vector3 pos = ThisTransform.position;
        // The sign of xOffset picks the side. The ±90° turn about ThisTransform.up flips when
        // Reverse is set, because a reversed object is rotated 180° in Move.
        if (xOffset < 0f)
        {
            Vector3 forward = ThisTransform.forward;
            float degree = Reverse ? 90 : -90;
            region.direction = (Quaternion.AngleAxis(degree, ThisTransform.up) * Quaternion.LookRotation(forward) * forward).normalized;
            region.point1 = pos + region.direction * ObjBounds.size.x * 0.5f - forward * ObjBounds.size.z * 0.5f * zRatio;
            region.point1.y = 0.5f;
            region.point2 = pos + region.direction * ObjBounds.size.x * 0.5f + forward * ObjBounds.size.z * 0.5f * zRatio;
            region.point2.y = 0.5f;
        }
        else
        {
            Vector3 forward = ThisTransform.forward;
            float degree = Reverse ? -90 : 90;
            region.direction = (Quaternion.AngleAxis(degree, ThisTransform.up) * Quaternion.LookRotation(forward) * forward).normalized;
            region.point1 = pos + region.direction * ObjBounds.size.x * 0.5f - forward * ObjBounds.size.z * 0.5f * zRatio;
            region.point1.y = 0.5f;
            region.point2 = pos + region.direction * ObjBounds.size.x * 0.5f + forward * ObjBounds.size.z * 0.5f * zRatio;
            region.point2.y = 0.5f;
        }

        region.maxDistance = Mathf.Abs(xOffset);
        Vector3 point1End = region.point1 + region.direction * region.maxDistance;
        point1End.y = 0.5f;
        Vector3 point2End = region.point2 + region.direction * region.maxDistance;
        point2End.y = 0.5f;
        Debug.DrawLine(region.point1, region.point2, Color.yellow, 0f, false);
        Debug.DrawLine(point1End, point2End, Color.white, 0f, false);
        Debug.DrawLine(region.point1, point1End, Color.red, 0f, false);
        Debug.DrawLine(region.point2, point2End, Color.green, 0f, false);

        return true;
    }

    /// <summary>
    /// 以地图坐标系为基础，在z轴上计算预侦测点
    /// </summary>
    /// <param name="zOffset"></param>
    /// <param name="region"></param>
    /// <returns></returns>
    public bool CalcRegionZ(float zOffset, out CastRegion region)
    {
        // Builds a cast from map-space motion, for non-player objects. Each rejection returns
        // false. Where the stored pair is unusable, last is set to this, so the next frame starts
        // from a fresh pair.
        region = new CastRegion();
        // A zero relative position means Move has not yet stored a map position for this object.
        if (_thisAreaRelativePos == Vector3.zero)
        {
            _lastAreaRelativePos = _thisAreaRelativePos;
            return false;
        }
        // With no movement since the last frame there is no direction to cast along.
        if (_lastAreaRelativePos == _thisAreaRelativePos)
        {
            return false;
        }
        // Jumps above 50 units (sqr 2500) are skipped, such as a 60-unit jump giving 3600.
        // Otherwise they would give a cast spanning the jump.
        if ((_lastAreaRelativePos - _thisAreaRelativePos).sqrMagnitude > _detectSqrDistMax)
        {
            _lastAreaRelativePos = _thisAreaRelativePos;
            return false;
        }
        Vector3 lastPos = AreaManager.Instance.AreaRoot.TransformPoint(_lastAreaRelativePos);
        Vector3 thisPos = AreaManager.Instance.AreaRoot.TransformPoint(_thisAreaRelativePos);
        // dir is the unnormalized one-frame displacement in world space. The ±dir * size.z offsets
        // of the start points therefore scale with how far the object moved that frame.
        Vector3 dir = thisPos - lastPos;

        // A negative zOffset casts backward (180° turn) from points placed ahead of lastPos.
        // Otherwise the cast runs along the motion from points placed behind it. The edge spans
        // the width using a sideways vector whose turn sign flips with Reverse.
        if (zOffset < 0)
        {
            region.direction = (Quaternion.AngleAxis(180, ThisTransform.up) * Quaternion.LookRotation(dir) * dir).normalized;
            float degree = Reverse ? -90 : 90;
            Vector3 internalRight = (Quaternion.AngleAxis(degree, ThisTransform.up) * Quaternion.LookRotation(dir) * dir).normalized;
            region.point1 = lastPos + internalRight * ObjBounds.size.x * 0.5f + dir * ObjBounds.size.z;
            region.point1.y = 0.5f;
            region.point2 = lastPos - internalRight * ObjBounds.size.x * 0.5f + dir * ObjBounds.size.z;
            region.point2.y = 0.5f;
        }
        else
        {
            region.direction = Quaternion.LookRotation(dir) * dir;
            float degree = Reverse ? -90 : 90;
            Vector3 internalRight = (Quaternion.AngleAxis(degree, ThisTransform.up) * Quaternion.LookRotation(dir) * dir).normalized;
            region.point1 = lastPos + internalRight * ObjBounds.size.x * 0.5f - dir * ObjBounds.size.z;
            region.point1.y = 0.5f;
            region.point2 = lastPos - internalRight * ObjBounds.size.x * 0.5f - dir * ObjBounds.size.z;
            region.point2.y = 0.5f;
        }

        // The cast length is the offset plus three body lengths. With zOffset 0 and size.z 4, that
        // is 12.
        region.maxDistance = Mathf.Abs(zOffset) + ObjBounds.size.z * 3;
        Vector3 point1End = region.point1 + region.direction * region.maxDistance;
        point1End.y = 0.5f;
        Vector3 point2End = region.point2 + region.direction * region.maxDistance;
        point2End.y = 0.5f;
        Debug.DrawLine(region.point1, region.point2, Color.yellow, 0f, false);
        Debug.DrawLine(point1End, point2End, Color.white, 0f, false);
        Debug.DrawLine(region.point1, point1End, Color.red, 0f, false);
        Debug.DrawLine(region.point2, point2End, Color.green, 0f, false);

        return true;
    }

    /// <summary>
    /// 以地图坐标系为基础，在x轴上计算预侦测点
    /// </summary>
    /// <param name="xOffset"></param>
    /// <param name="region"></param>
    /// <returns></returns>
    public bool CalcRegionX(float xOffset, out CastRegion region, float zRatio = 1f)
    {
        // Same sideways cast as CalcPlayerRegionX, but oriented by map-space motion. zRatio
        // defaults to 1 and is not clamped here, so values above 1 lengthen the edge.
        region = new CastRegion();
        if (zRatio == 0f)
        {
            return false;
        }

        // Shares CalcRegionZ's rejection rules: no stored position, no movement, or a jump over 50
        // units.
        if (_thisAreaRelativePos == Vector3.zero)
        {
            _lastAreaRelativePos = _thisAreaRelativePos;
            return false;
        }
        if (_lastAreaRelativePos == _thisAreaRelativePos)
        {
            return false;
        }
        if ((_lastAreaRelativePos - _thisAreaRelativePos).sqrMagnitude > _detectSqrDistMax)
        {
            _lastAreaRelativePos = _thisAreaRelativePos;
            return false;
        }
        Vector3 lastPos = AreaManager.Instance.AreaRoot.TransformPoint(_lastAreaRelativePos);
        Vector3 thisPos = AreaManager.Instance.AreaRoot.TransformPoint(_thisAreaRelativePos);
        if (xOffset < 0f)
        {
            Vector3 dir = thisPos - lastPos;
            float degree = Reverse ? 90 : -90;
            region.direction = (Quaternion.AngleAxis(degree, ThisTransform.up) * Quaternion.LookRotation(dir) * dir).normalized;
            // Unlike CalcPlayerRegionX, the edge runs from lastPos to thisPos and is extended at
            // each end by half the length times zRatio along the unnormalized displacement.
            region.point1 = lastPos + region.direction * ObjBounds.size.x * 0.5f - dir * ObjBounds.size.z * 0.5f * zRatio;
            region.point1.y = 0.5f;
            region.point2 = thisPos + region.direction * ObjBounds.size.x * 0.5f + dir * ObjBounds.size.z * 0.5f * zRatio;
            region.point2.y = 0.5f;
        }
        else
        {
            Vector3 dir = thisPos - lastPos;
            float degree = Reverse ? -90 : 90;
            region.direction = (Quaternion.AngleAxis(degree, ThisTransform.up) * Quaternion.LookRotation(dir) * dir).normalized;
            region.point1 = lastPos + region.direction * ObjBounds.size.x * 0.5f - dir * ObjBounds.size.z * 0.5f * zRatio;
            region.point1.y = 0.5f;
            region.point2 = thisPos + region.direction * ObjBounds.size.x * 0.5f + dir * ObjBounds.size.z * 0.5f * zRatio;
            region.point2.y = 0.5f;
        }

        region.maxDistance = Mathf.Abs(xOffset);
        Vector3 point1End = region.point1 + region.direction * region.maxDistance;
        point1End.y = 0.5f;
        Vector3 point2End = region.point2 + region.direction * region.maxDistance;
        point2End.y = 0.5f;
        Debug.DrawLine(region.point1, region.point2, Color.yellow, 0f, false);
        Debug.DrawLine(point1End, point2End, Color.white, 0f, false);
        Debug.DrawLine(region.point1, point1End, Color.red, 0f, false);
        Debug.DrawLine(region.point2, point2End, Color.green, 0f, false);

        return true;
    }

    public List<RaycastHit> DetectRegion(CastRegion region, string[] physicsCastLayerNames)
    {
        // The collider's transform is cached on first use so the object's own hits can be filtered
        // out.
        if (_thisColliderTransform == null)
        {
            _thisColliderTransform = ThisCollider.transform;
        }
        // The same list instance is cleared and refilled on every call. A caller that needs hits
        // across calls must copy them.
        _hitList.Clear();
        // Uses a 0.1-radius capsule between the two edge points, swept along the direction for
        // maxDistance, against only the named layers.
        RaycastHit[] hits = Physics.CapsuleCastAll(region.point1, region.point2, 0.1f, region.direction, region.maxDistance, LayerMask.GetMask(physicsCastLayerNames));
        for (int i = 0; i < hits.Length; i++)
        {
            if (hits[i].transform == _thisColliderTransform)
            {
                continue;
            }
            _hitList.Add(hits[i]);
        }
        return _hitList;
    }

    /// <summary>
    /// 探测
    /// </summary>
    protected void DetectSomething()
    {
        // Casting is skipped when detection is off or nobody subscribes, because hits would have
        // no receiver.
        if (!IsDetectionOn || HitSomethingEvent == null)
        {
            return;
        }

        if (_thisColliderTransform == null)
        {
            _thisColliderTransform = ThisCollider.transform;
        }

        CastRegion region;
        // Players cast from their transform. Other objects cast from map-space motion, which
        // yields nothing until two distinct positions within 50 units exist.
        if (IsPlayer)
        {
            if (!CalcPlayerRegionZ(0, out region))
            {
                return;
            }
        }
        else if (!CalcRegionZ(0, out region))
        {
            return;
        }

        // The returned list is the same _hitList read below and passed to subscribers.
        DetectRegion(region, PhysicsCastLayerNames);
        if (_hitList.Count > 0)
        {
            HitSomethingEvent(ThisTransform, _hitList);
        }
    }

    #region logic
    /// <summary>
    /// Caches the transform that CalcPlayerRegion*, CalcRegion* and Move read. Subclasses that
    /// override Start should call this.
    /// </summary>
    protected virtual void Start()
    {
        ThisTransform = transform;
    }

    /// <summary>
    /// 控制微调
    /// </summary>
    private void RigInput()
    {
        // Front and Back are limited to 0..1 and Steer to -1..1 before Move uses them.
        CurInput.Front = Mathf.Clamp01(CurInput.Front);
        CurInput.Back = Mathf.Clamp01(CurInput.Back);
        CurInput.Steer = Mathf.Clamp(CurInput.Steer, -1f, 1f);

        // During a lane change, any steering input is replaced by full steer toward the target
        // lane's horizontal position, with a 0.1 dead zone. At 0.1 or closer, steer becomes 0.
        if (LaneChanging)
        {
            // LaneHorizontals is indexed by _targetLaneIndex. TurnLeftLane and TurnRightLane keep
            // that index within the array bounds.
            float targetHorizontal = InfiniteRoadway.LaneHorizontals[_targetLaneIndex];
            if (CurStatus.RoadwayHorizontal - targetHorizontal > 0.1f)
            {
                CurInput.Steer = -1;
            }
            else if (targetHorizontal - CurStatus.RoadwayHorizontal > 0.1f)
            {
                CurInput.Steer = 1;
            }
            else
            {
                CurInput.Steer = 0;
            }
        }
    }

    /// <summary>
    /// 移动
    /// </summary>
    private void Move()
    {
        //挡位
        float gearSpeedCoeff = CurStatus.Gear > 0 ? 1f - CurStatus.Gear * 0.1f : 1f;
        //计算加速度
        CurStatus.Acceleration = CurAttribute.Acceleration * CurInput.Front * gearSpeedCoeff - CurAttribute.Deceleration * CurInput.Back;
        //加速度
        CurStatus.Speed += CurStatus.Acceleration * Time.deltaTime;
        //当前速度
        CurStatus.Speed = Mathf.Clamp(CurStatus.Speed, CurAttribute.SpeedMin, CurAttribute.SpeedMax);

        CurStatus.DeltaSpeed = CurStatus.Acceleration;
        // DeltaSpeed reports the acceleration, but is zeroed within 0.01 of either speed limit,
        // because speed can no longer change there. It is then limited to -1..1.
        if (CurStatus.Speed - CurAttribute.SpeedMin < 0.01f || CurAttribute.SpeedMax - CurStatus.Speed < 0.01f)
        {
            CurStatus.DeltaSpeed = 0;
        }
        CurStatus.DeltaSpeed = Mathf.Clamp(CurStatus.DeltaSpeed, -1f, 1f);

        //横向偏移

        CurStatus.RoadwayHorizontal += InfiniteRoadway.LaneWidth / CurAttribute.Handling * (CurInput.Steer * CurInput.SteerSensitivity) * Time.deltaTime;
        // A lane change ends once the offset reaches within 0.1 of the target, judged on the side
        // set by _turnLeft. Reverse mirrors which side counts as left. OnTurnLaneEnd is then
        // called.
        if (LaneChanging)
        {
            //关闭跟随式变道
            float targetHorizontal = InfiniteRoadway.LaneHorizontals[_targetLaneIndex];
            if (!Reverse)
            {
                if ((_turnLeft && CurStatus.RoadwayHorizontal - targetHorizontal <= 0.1f) || (!_turnLeft && targetHorizontal - CurStatus.RoadwayHorizontal <= 0.1f))
                {
                    LaneChanging = false;
                    CurInput.Steer = 0;
                    OnTurnLaneEnd();
                }
            }
            else
            {
                if ((_turnLeft && targetHorizontal - CurStatus.RoadwayHorizontal <= 0.1f) || (!_turnLeft && CurStatus.RoadwayHorizontal - targetHorizontal <= 0.1f))
                {
                    LaneChanging = false;
                    CurInput.Steer = 0;
                    OnTurnLaneEnd();
                }
            }
        }
        else
        {
            // Outside lane changes, the offset is held between _horizontalRight and
            // _horizontalLeft, as computed in Play. During a change it is left unclamped.
            CurStatus.RoadwayHorizontal = Mathf.Clamp(CurStatus.RoadwayHorizontal, _horizontalRight, _horizontalLeft);
        }

        // The lane index is derived from the lateral offset each frame rather than stored from the
        // lane change.
        CurStatus.RoadwayLaneIndex = InfiniteRoadway.GetLaneIndex(CurStatus.RoadwayHorizontal);

        //纵向
        float roadwayMileageOffset = CurStatus.Speed * Time.deltaTime;

        // Reversed objects run toward decreasing mileage, so RunMileage goes negative for them.
        if (!Reverse)
        {
            CurStatus.RunMileage += roadwayMileageOffset;
            CurStatus.RoadwayMileage += roadwayMileageOffset;
        }
        else
        {
            CurStatus.RunMileage -= roadwayMileageOffset;
            CurStatus.RoadwayMileage -= roadwayMileageOffset;
        }

        //跑出公路
        if (CurStatus.RoadwayMileage >= CurStatus.Roadway.TotalMileage)
        {
            if (IsPlayer)
            {
                PlayerOutOfRoadwayEvent(UID, CurStatus.Roadway);
            }
            CurStatus.RoadwayMileage -= CurStatus.Roadway.TotalMileage;
            CurStatus.Roadway = CurStatus.Roadway.NextRoadway;
        }
        else if (CurStatus.RoadwayMileage < 0)
        {
            if (IsPlayer)
            {
                PlayerOutOfRoadwayEvent(UID, CurStatus.Roadway);
            }
            if (CurStatus.Roadway.LastRoadway != null)
            {
                CurStatus.RoadwayMileage += CurStatus.Roadway.LastRoadway.TotalMileage;
                CurStatus.Roadway = CurStatus.Roadway.LastRoadway;
            }
        }

        LanePoint point = CurStatus.Roadway.GetPoint(CurStatus.RoadwayMileage);
        Vector3 targetPos = Vector3.zero;
        Quaternion targetRot = Quaternion.identity;
        // The player's position uses only the rotated lateral offset, not point.Position. The
        // sample point is handed to PlayerSamplePointUpdateEvent subscribers instead. Other
        // objects use the full world position and also store it relative to AreaRoot for the
        // map-space casts.
        if (IsPlayer)
        {
            targetPos = point.Rotation * Vector3.right * CurStatus.RoadwayHorizontal;
            targetRot = point.Rotation;
            PlayerSamplePointUpdateEvent(point);
        }
        else
        {
            targetPos = point.Position + point.Rotation * Vector3.right * CurStatus.RoadwayHorizontal;
            targetRot = point.Rotation;
            _thisAreaRelativePos = AreaManager.Instance.AreaRoot.InverseTransformPoint(targetPos);
        }
        ThisTransform.position = targetPos;
        // Each frame the heading moves 2% of the way toward the sample rotation, so turns are
        // eased. A reversed object is then turned 180° about its own up axis.
        _curRotation = Quaternion.Slerp(_curRotation, targetRot, 0.02f);
        ThisTransform.rotation = _curRotation;
        if (Reverse)
        {
            ThisTransform.Rotate(0f, 180f, 0f, Space.Self);
        }
    }
    #endregion

    #region control

    /// <summary>
    /// 开始运行
    /// </summary>
    public virtual void Play()
    {
        // Resets the run counters and sets the lane target to the current lane, so RigInput does
        // not steer toward a stale lane.
        IsStart = true;
        _playTime = Time.realtimeSinceStartup;
        CurStatus.RunMileage = 0f;
        CurStatus.RunElapsedTime = 0f;
        ThisCollider.enabled = IsColliderOn;
        _targetLaneIndex = CurStatus.RoadwayLaneIndex;

        float objWidth = ObjBounds.size.x;
        // The lateral limits keep the object's sides inside the outermost lanes. With LaneWidth 4
        // and width 2, the margin is 1, so the limits are LaneHorizontals[0] + 1 and the last
        // entry − 1.
        float sideMargin = (InfiniteRoadway.LaneWidth - objWidth) / 2f;
        _horizontalLeft = InfiniteRoadway.LaneHorizontals[0] + sideMargin;
        _horizontalRight = InfiniteRoadway.LaneHorizontals[InfiniteRoadway.LaneHorizontals.Length - 1] - sideMargin;

        // The callback receives this object as its state and sets IsStart again once WaitForFrames
        // invokes it.
        Base.Utility.WaitForFrames(1, ar =>
        {
            DynamicObject obj = (DynamicObject)ar.AsyncState;
            obj.IsStart = true;
        }, this);
    }

    /// <summary>
    /// 暂停
    /// </summary>
    public virtual void Pause()
    {
        // Pausing only clears IsStart. Speed, lane and input are kept, so OnIdle simply stops
        // advancing.
        IsStart = false;
    }

    /// <summary>
    /// 继续
    /// </summary>
    public virtual void Continue()
    {
        // Resuming clears input and any lane change but keeps Speed. With zero Front and Back,
        // acceleration is 0, so the object holds its speed until input changes.
        IsStart = true;
        _playTime = Time.realtimeSinceStartup;
        ThisCollider.enabled = IsColliderOn;
        _targetLaneIndex = CurStatus.RoadwayLaneIndex;
        LaneChanging = false;
        CurInput.Front = 0f;
        CurInput.Back = 0f;
        CurInput.Steer = 0f;
    }

    /// <summary>
    /// 重置
    /// </summary>
    public virtual void Reset()
    {
        // Status.Reset clears speed, mileages, offset and roadway but not Gear or
        // RoadwayLaneIndex. Gear is cleared here, and RoadwayLaneIndex is left as is.
        IsStart = false;
        _playTime = 0f;
        CurStatus.Reset();
        LaneChanging = false;
        CurInput.Front = 0f;
        CurInput.Back = 0f;
        CurInput.Steer = 0f;
        CurStatus.Gear = 0;
    }

    /// <summary>
    /// Stores the flag so Play and Continue reapply it. The collider is also switched at once when
    /// present.
    /// </summary>
    public virtual void ToggleCollision(bool on)
    {
        IsColliderOn = on;
        if (ThisCollider != null)
        {
            ThisCollider.enabled = on;
        }
    }

    /// <summary>
    /// Takes effect on the next DetectSomething call, which checks this flag first.
    /// </summary>
    public void ToggleDetection(bool on)
    {
        IsDetectionOn = on;
    }

    /// <summary>
    /// 变为向左变道
    /// </summary>
    public virtual void TurnLeftLane()
    {
        int targetLaneIndex;
        // Counting from a pending target lets repeated calls chain. An object changing from lane 1
        // to 2 targets lane 3 on a second call.
        int laneIndex = LaneChanging ? _targetLaneIndex : CurStatus.RoadwayLaneIndex;
        // Left means a higher lane index for forward traffic and a lower one for reversed traffic.
        if (!Reverse)
        {
            targetLaneIndex = laneIndex + 1;
        }
        else
        {
            targetLaneIndex = laneIndex - 1;
        }

        // A target outside LaneHorizontals is ignored, leaving any current change untouched.
        if (targetLaneIndex < 0 || targetLaneIndex >= InfiniteRoadway.LaneHorizontals.Length)
        {
            return;
        }

        _targetLaneIndex = targetLaneIndex;
        LaneChanging = true;
        _turnLeft = true;
    }

    /// <summary>
    /// 设置变道方向为右边
    /// </summary>
    public virtual void TurnRightLane()
    {
        // Mirrors TurnLeftLane: right means a lower index for forward traffic and a higher one for
        // reversed traffic. A target outside LaneHorizontals is ignored.
        int targetLaneIndex;
        int laneIndex = LaneChanging ? _targetLaneIndex : CurStatus.RoadwayLaneIndex;
        if (!Reverse)
        {
            targetLaneIndex = laneIndex - 1;
        }
        else
        {
            targetLaneIndex = laneIndex + 1;
        }

        if (targetLaneIndex < 0 || targetLaneIndex >= InfiniteRoadway.LaneHorizontals.Length)
        {
            return;
        }

        _targetLaneIndex = targetLaneIndex;
        LaneChanging = true;
        _turnLeft = false;
    }

    /// <summary>
    /// 停止变道
    /// </summary>
    public virtual void StopTurnLane()
    {
        // With LaneChanging cleared, Move clamps the offset again and RigInput stops overriding
        // Steer. The object stays wherever the change left it.
        LaneChanging = false;
        _turnLeft = false;
        _targetLaneIndex = CurStatus.RoadwayLaneIndex;
    }

    /// <summary>
    /// 变道结束回调
    /// </summary>
    public virtual void OnTurnLaneEnd()
    {

    }

    /// <summary>
    /// 获取预测的可到达公路
    /// </summary>
    public void RequestRoadway(float distance, out InfiniteRoadway roadway, out float roadwayMileage)
    {
        // Maps a signed distance from the current mileage to a roadway piece and a mileage on it,
        // looking at most one piece ahead or behind. If the target lies beyond that, or the
        // neighbour is missing, roadway stays null and mileage 0.
        roadway = null;
        roadwayMileage = 0f;

        if (distance < 0f)
        {
            // Backward within the piece gives mileage + distance. Past its start, the result
            // continues on the previous piece. With mileage 10, distance -25 and a previous piece
            // of 100, that is 85.
            if (distance >= -CurStatus.RoadwayMileage)
            {
                roadway = CurStatus.Roadway;
                roadwayMileage = CurStatus.RoadwayMileage + distance;
            }
            else if (CurStatus.Roadway.LastRoadway != null)
            {
                roadway = CurStatus.Roadway.LastRoadway;
                roadwayMileage = CurStatus.RoadwayMileage + distance + roadway.TotalMileage;
            }
        }
        else if (distance > 0f)
        {
            // Forward within the piece gives mileage + distance. Past its end, the result
            // continues on the next piece. With TotalMileage 100, mileage 90 and distance 30, that
            // is 20 on NextRoadway.
            if (distance <= (CurStatus.Roadway.TotalMileage - CurStatus.RoadwayMileage))
            {
                roadway = CurStatus.Roadway;
                roadwayMileage = CurStatus.RoadwayMileage + distance;
            }
            else if (CurStatus.Roadway.NextRoadway != null)
            {
                roadway = CurStatus.Roadway.NextRoadway;
                roadwayMileage = distance - (CurStatus.Roadway.TotalMileage - CurStatus.RoadwayMileage);
            }
        }
        else
        {
            roadway = CurStatus.Roadway;
            roadwayMileage = CurStatus.RoadwayMileage;
        }
    }

    public float RequestDistance(DynamicObject dynamicObj)
    {
        // Returns the signed mileage gap to another object, positive when it is ahead. When either
        // object has no roadway, or they are not on the same or adjacent pieces, the result is
        // UselessDistance (10000).
        float dis = UselessDistance;
        if (dynamicObj != null && dynamicObj.CurStatus.Roadway != null && CurStatus.Roadway != null)
        {
            //如果预侦测在本公路上
            if (dynamicObj.CurStatus.Roadway == CurStatus.Roadway)
            {
                dis = dynamicObj.CurStatus.RoadwayMileage - CurStatus.RoadwayMileage;
            }
            //如果预侦测在下一公路上
            else if (dynamicObj.CurStatus.Roadway == CurStatus.Roadway.NextRoadway)
            {
                // With this piece 100 long, this object at 90 and the other at 5 on the next
                // piece, the gap is 5 + 10 = 15.
                dis = dynamicObj.CurStatus.RoadwayMileage + (CurStatus.Roadway.TotalMileage - CurStatus.RoadwayMileage);
            }
            //如果预侦测在上一公路上
            else if (dynamicObj.CurStatus.Roadway == CurStatus.Roadway.LastRoadway)
            {
                // For example, if the previous piece is 100 long and the other is at 90 on it while
                // this one is at 5, the result is -(100 - 90 + 5) = -15.
                dis = -(dynamicObj.CurStatus.Roadway.TotalMileage - dynamicObj.CurStatus.RoadwayMileage + CurStatus.RoadwayMileage);
            }
        }
        return dis;
    }
    #endregion

    /// <summary>
    /// Tuning values that Move reads each frame, per second of Time.deltaTime.
    /// </summary>
    [Serializable]
    public class Attribute
    {
        public float Acceleration;
        public float Deceleration;
        public float SpeedMax;
        /// <summary>
        /// Divides the lateral rate in Move: the offset changes by LaneWidth / Handling per second
        /// at full steer. With LaneWidth 4 and Handling 2, it moves 2 units per second.
        /// </summary>
        public float Handling;

        /// <summary>
        /// Move clamps Speed to at least this value, so even full Back cannot bring a running
        /// object below 10 by default.
        /// </summary>
        public float SpeedMin = 10;
    }
    /// <summary>
    /// Per-run state that Move updates each frame and that RequestRoadway and RequestDistance read.
    /// </summary>
    [Serializable]
    public class Status
    {
        public float Acceleration;
        /// <summary>
        /// Each gear above 0 cuts forward acceleration by 10%. Gear 3 gives a factor of 0.7, and 0
        /// or below gives 1.
        /// </summary>
        public int Gear;
        public float Speed;

        public float RunMileage;
        public float RunElapsedTime;

        public float DeltaSpeed;

        /// <summary>
        /// Together with RoadwayMileage, this locates the object on the roadway chain. Move
        /// advances it to NextRoadway or LastRoadway.
        /// </summary>
        public InfiniteRoadway Roadway;
        public float RoadwayMileage;
        public float RoadwayHorizontal;
        /// <summary>
        /// Recomputed from RoadwayHorizontal by InfiniteRoadway.GetLaneIndex on every Move.
        /// </summary>
        public int RoadwayLaneIndex;

        public void Reset()
        {
            Acceleration = 0f;
            Speed = 0f;
            RunMileage = 0f;
            RunElapsedTime = 0f;
            Roadway = null;
            RoadwayMileage = 0f;
            RoadwayHorizontal = 0;
        }
    }
    /// <summary>
    /// Driving input set by callers and clamped by RigInput on each update.
    /// </summary>
    [Serializable]
    public class Input
    {
        public float Front;
        public float Back;
        public float Steer;
        /// <summary>
        /// Multiplies Steer in Move. Unlike Steer, it is not clamped.
        /// </summary>
        public float SteerSensitivity = 1;
    }

    /// <summary>
    /// Describes a capsule sweep for DetectRegion: the two end points, the sweep direction and its
    /// length.
    /// </summary>
    public struct CastRegion
    {
        public Vector3 point1;
        public Vector3 point2;
        public Vector3 direction;
        public float maxDistance;
    }

    /// <summary>
    /// 物体类型
    /// </summary>
    public enum Type
    {
        /// <summary>
        /// Only Car is assigned in this class, as CurType's default. No shown code reads CurType.
        /// </summary>
        Player,
        Car,
        Coin
    }

    /// <summary>
    /// 碰撞侦测层名
    /// </summary>
    public static string[] PhysicsCastLayerNames = new string[]
    {
        "MarkPoint",
        "Car",
        "Player",
        "Obstacle",
        "Environment"
    };
}
