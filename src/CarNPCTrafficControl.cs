/*
 * Drives one non-player traffic car each frame by filling in _car.CurInput: throttle, steering for
 * lane changes, and braking when something is ahead. Lane changes run as a timed state machine. A
 * random cooldown counts down, then a random roll decides whether to try. CheckTurnLeft or
 * CheckTurnRight casts a region beside the car: a clear region turns the signal on, and a blocked
 * one sets a new cooldown. After the signal delay the side is checked again, the car is asked to
 * change lane, and steering is held until the car reports the change is over. On two-way roads the
 * car is kept on its own side of the road. CheckFront runs at the end of the frame and overwrites
 * throttle and brake, unless an early return after a failed side check skips it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CastRegion = DynamicObject.CastRegion;

public class CarNPCTrafficControl : CarControl
{
    #region Static Field

    /// <summary>
    /// Layers whose colliders count as blocking for every region cast in this class: the front
    /// brake check and both side checks.
    /// </summary>
    private static string[] PhysicsCastLayerNames = new string[] { "Car", "Obstacle", "Player" };

    #endregion

    #region System Method

    public CarNPCTrafficControl(Car car)
        : base(car)
    {
        _playerCar = CarManager.Instance.GetCar(CarManager.Instance.PlayerUID);

        // The first cooldown is random between 0.3*ChangeLaneCD and ChangeLaneCD, which is 4.5 to
        // 15 seconds with the default of 15, so cars created at the same moment try their first
        // change at different times.
        _changeLaneDeltaTime = UnityEngine.Random.Range(ChangeLaneCD * 0.3f, ChangeLaneCD);
        _startTurnLight = false;
        _startChangeLane = false;
    }
    
    /// <summary>
    /// Restores the same starting lane-change state as the constructor and also tells the car to
    /// stop any lane turn in progress.
    /// </summary>
    public override void Reset()
    {
        base.Reset();

        _changeLaneDeltaTime = UnityEngine.Random.Range(ChangeLaneCD * 0.3f, ChangeLaneCD);
        _startTurnLight = false;
        _startChangeLane = false;
        _car.StopTurnLane();
    }

    #endregion

    #region Virtual Method

    /// <summary>
    /// The throttle set first is only provisional, because CheckFront rewrites Front and Back at
    /// the end of the frame.
    /// </summary>
    public override void Update()
    {
        // Update Input
        _car.CurInput.Front = 1.0f;
        _car.CurInput.Back = 0.0f;

        // Check Change Lane
        // Two Way
        if (AreaManager.Instance.TwoWay)
        {
            // Forward
            if (!_car.Reverse)
            {
                // A forward car on a two-way road may not sit below LaneHorizontals[1]. If it
                // drifts there, it is snapped back and any pending signal or change is cancelled.
                // The reverse branch does the same above LaneHorizontals[2].
                if (_car.CurStatus.RoadwayHorizontal < InfiniteRoadway.LaneHorizontals[1])
                {
                    _car.CurStatus.RoadwayHorizontal = InfiniteRoadway.LaneHorizontals[1];
                    _startTurnLight = false;
                    _startChangeLane = false;
                }
            }
            // Reverse
            else
            {
                if (_car.CurStatus.RoadwayHorizontal > InfiniteRoadway.LaneHorizontals[2])
                {
                    _car.CurStatus.RoadwayHorizontal = InfiniteRoadway.LaneHorizontals[2];
                    _startTurnLight = false;
                    _startChangeLane = false;
                }
            }
        }

        // Handle change lane
        if (_startChangeLane)
        {
            // Steering stays at full -1 (left) or full +1 (right) for the whole change and returns
            // to 0 when no change is active.
            if (_turnLeft)
            {
                _car.CurInput.Steer = -1.0f;
            }
            else
            {
                _car.CurInput.Steer = 1.0f;
            }
        }
        else
        {
            _car.CurInput.Steer = 0.0f;
        }

        // check change lane
        if (_changeLaneDeltaTime <= 0.0f)
        {
            // Runs once the cooldown has run out. The cycle is: signal on, wait ChangeLaneLightCD,
            // request the change, wait until the car's LaneChanging goes false, then set a new
            // cooldown.
            if (_startTurnLight)    // light 亮起
            {
                // This is the signal delay, which is counted down in the else branch below.
                if (_changeLaneLightDeltaTime <= 0.0f)
                {
                    if (_startChangeLane)   // change lane
                    {
                        // The change is over once the car stops reporting LaneChanging. The new
                        // cooldown uses a lower bound of 0.2*ChangeLaneCD, which is 3 to 15
                        // seconds at the defaults.
                        if (!_car.LaneChanging)    // judge finished
                        {
                            _startTurnLight = false;
                            _startChangeLane = false;

                            _changeLaneDeltaTime = UnityEngine.Random.Range(ChangeLaneCD * 0.2f, ChangeLaneCD);
                            _changeLaneLightDeltaTime = ChangeLaneLightCD;
                        }
                    }
                    else   // turn on light, change lane
                    {
                        // The side is checked again before committing because the region may have
                        // filled during the signal delay. A failed check has already set a new
                        // cooldown.
                        if (_turnLeft)
                        {
                            if (CheckTurnLeft())
                            {
                                _car.TurnLeftLane();
                            }
                        }
                        else
                        {
                            if (CheckTurnRight())
                            {
                                _car.TurnRightLane();
                            }
                        }
                        

                        // Set even if the recheck failed; a blocked change then drops its signal
                        // and clears the cooldown the recheck set, so it ends at the next check and
                        // goes back to cooldown.
                        _startChangeLane = true;
                        if (!_car.LaneChanging)
                        {
                            _car.StopTurnLane();
                            _changeLaneDeltaTime = 0.0f;
                        }
                    }
                }
                else
                {
                    // The signal delay is counted down by frame time, so with the default 0.5 the
                    // signal shows for about half a second before the change is requested.
                    _changeLaneLightDeltaTime -= Time.deltaTime;
                }
            }
            else
            {
                // The integer Range excludes its upper bound, so r1 is 0 to 100, which is 101
                // values. With ChangeLaneProb 0.1, only r1 of 0 to 9 passes, which is 10 of 101
                // rolls, or about 9.9% per roll.
                int r1 = UnityEngine.Random.Range(0, 101);
                // change lane
                if (r1 < ChangeLaneProb * 100.0f)
                {
                    // The side is chosen from the lane index. Two-way forward: lane 0 tries left
                    // and lane 1 tries right. Two-way reverse: lane 2 tries right and lane 3 tries
                    // left. One-way: edge lanes 3 and 0 move inward and middle lanes flip a coin.
                    // For any other lane index no check runs, so the roll repeats next frame.
                    if (AreaManager.Instance.TwoWay)
                    {
                        if (!_car.Reverse)
                        {
                            if (_car.CurStatus.RoadwayLaneIndex == 0)
                            {
                                if (!CheckTurnLeft())
                                {
                                    // A failed check has already set a new cooldown. Returning
                                    // here also skips CheckFront for this frame, so Front and Back
                                    // keep the values set at the top of Update.
                                    return;
                                }
                            }
                            else if (_car.CurStatus.RoadwayLaneIndex == 1)
                            {
                                if (!CheckTurnRight())
                                {
                                    return;
                                }
                            }
                        }
                        else
                        {
                            if (_car.CurStatus.RoadwayLaneIndex == 2)
                            {
                                if (!CheckTurnRight())
                                {
                                    return;
                                }
                            }
                            else if (_car.CurStatus.RoadwayLaneIndex == 3)
                            {
                                if (!CheckTurnLeft())
                                {
                                    return;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (_car.CurStatus.RoadwayLaneIndex == 3)
                        {
                            if (!CheckTurnRight())
                            {
                                return;
                            }
                        }
                        else if (_car.CurStatus.RoadwayLaneIndex == 0)
                        {
                            if (!CheckTurnLeft())
                            {
                                return;
                            }
                        }
                        else
                        {
                            // The integer Range(0, 2) gives 0 or 1 with equal odds: 0 tries left
                            // and 1 tries right.
                            int r2 = UnityEngine.Random.Range(0, 2);
                            if (r2 == 0)
                            {
                                if (!CheckTurnLeft())
                                {
                                    return;
                                }
                            }
                            else
                            {
                                if (!CheckTurnRight())
                                {
                                    return;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A failed roll sets the cooldown to zero, so the roll repeats on the next
                    // frame. At about 9.9% per frame, an attempt within 60 frames is close to
                    // certain.
                    _startTurnLight = false;
                    _changeLaneDeltaTime = 0.0f;
                }
            }
        }
        else
        {
            // Only this branch counts the cooldown down, and only while it is above zero.
            _changeLaneDeltaTime -= Time.deltaTime;
        }

        // check front
        CheckFront();
    }

    #endregion

    #region Logic Method

    /// <summary>
    /// Returns true and turns on the left signal only when the cast finds no collider one lane
    /// width to the left. On a hit it sets a new cooldown of 0.2*ChangeLaneCD to ChangeLaneCD and
    /// returns false.
    /// </summary>
    private bool CheckTurnLeft()
    {
        // TwoWay Two Lane Max
        if (!_car.Reverse && _car.CurStatus.RoadwayLaneIndex > 1)
        {
            // A forward car in lane index 2 or higher is refused here without any cast, and the
            // cooldown is left as it is.
            return false;
        }

        // check if can change lane
        CastRegion left;
        // Checks a region one lane width to the left.
        _car.CalcRegionX(-InfiniteRoadway.LaneWidth, out left, 10.0f);
        // Any hit on any of the listed layers blocks the change.
        List<RaycastHit> raycastHitsLeft = _car.DetectRegion(left, PhysicsCastLayerNames);

        if (raycastHitsLeft.Count > 0)
        {
            _changeLaneDeltaTime = UnityEngine.Random.Range(ChangeLaneCD * 0.2f, ChangeLaneCD);
            return false;
        }

        // These flags and the timer below hand the chosen side over to the state machine in
        // Update.
        _startTurnLight = true;
        _turnLeft = true;

        // Light
        _car.EffectMgr.ToggleTurnLight(true, true);
        _car.EffectMgr.ToggleTurnLight(false, false);

        // Starts the signal delay that Update counts down before it requests the lane change.
        _changeLaneLightDeltaTime = ChangeLaneLightCD;

        return true;
    }

    /// <summary>
    /// Same as CheckTurnLeft but casts one lane width to the right, and it has no lane-index guard.
    /// </summary>
    private bool CheckTurnRight()
    {
        CastRegion region;
        _car.CalcRegionX(InfiniteRoadway.LaneWidth, out region, 10.0f);
        List<RaycastHit> raycastHits = _car.DetectRegion(region, PhysicsCastLayerNames);

        if (raycastHits.Count > 0)
        {
            _changeLaneDeltaTime = UnityEngine.Random.Range(ChangeLaneCD * 0.2f, ChangeLaneCD);
            return false;
        }

        _startTurnLight = true;
        _turnLeft = false;
        // Light
        _car.EffectMgr.ToggleTurnLight(true, false);
        _car.EffectMgr.ToggleTurnLight(false, true);

        _changeLaneLightDeltaTime = ChangeLaneLightCD;

        return true;
    }

    /// <summary>
    /// Casts a region 40 ahead. Any hit means full brake (Back 1, Front 0) with the brake light on.
    /// No hit means full throttle with the brake light off.
    /// </summary>
    private void CheckFront()
    {
        // Check Front
        CastRegion front;
        _car.CalcRegionZ(40.0f, out front);
        List<RaycastHit> raycastHits = _car.DetectRegion(front, PhysicsCastLayerNames);

        if (raycastHits.Count > 0)
        {
            _car.CurInput.Front = 0.0f;
            _car.CurInput.Back = 1.0f;

            // brake fx
            _car.EffectMgr.ToggleBrakeLight(true);

            return;
        }
        else
        {
            _car.CurInput.Front = 1.0f;
            _car.CurInput.Back = 0.0f;

            // brake fx
            _car.EffectMgr.ToggleBrakeLight(false);

            return;
        }
    }

    #endregion

    #region Public Field

    /// <summary>
    /// Upper bound, in seconds of Time.deltaTime, of each random cooldown between lane-change
    /// attempts.
    /// </summary>
    public float ChangeLaneCD = 15.0f;
    /// <summary>
    /// Chance per roll. It is scaled by 100 and compared with an integer from 0 to 100.
    /// </summary>
    public float ChangeLaneProb = 0.1f;
    /// <summary>
    /// Seconds the turn signal shows before the change is requested. It is also re-armed after each
    /// finished change.
    /// </summary>
    public float ChangeLaneLightCD = 0.5f;

    #endregion

    #region Private Field

    /// <summary>
    /// Seconds left until the next attempt. At or below zero, the state machine in Update runs.
    /// </summary>
    private float _changeLaneDeltaTime;
    private float _changeLaneLightDeltaTime;

    /// <summary>
    /// Side chosen by the last successful side check. It sets the sign of the steering and which
    /// lane turn is requested.
    /// </summary>
    private bool _turnLeft = true;
    /// <summary>
    /// Set by a successful side check. It is cleared when the change finishes, when the road clamp
    /// fires, or after a failed roll.
    /// </summary>
    private bool _startTurnLight;
    /// <summary>
    /// Stays true from the request until the car stops reporting LaneChanging.
    /// </summary>
    private bool _startChangeLane;

    private Car _playerCar;

    #endregion
}
