/*
 * Drives whole play sessions: StartPlay boots, chooses one-way or two-way traffic, clicks Start,
 * runs ten frames and returns the player's car. Traffic lists the started cars under DP_NPC, and
 * WaitForTraffic runs frames until enough are out. The tests cover gears and engine audio,
 * steering, braking and the handover of road blocks, parkour lane changes, traffic spawning,
 * braking, cancelled lane changes and recycling, collisions, and a second start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

public class PlayTests
{
    static Car StartPlay(bool oneWay = true)
    {
        Transform canvas = Host.Boot();
        // The traffic direction is set before the Start click, so the new session uses it.
        NPCManager.Instance.SpawnSetting.OneWay = oneWay;
        Host.Click(canvas, "UIMainMenuPanel/Bottom/BT_Start");
        Host.Frames(10);
        return CarManager.Instance.GetCar(CarManager.Instance.PlayerUID);
    }

    static void WaitForTraffic(int count)
    {
        // Stops after 300 frames even if fewer cars are out, leaving the caller's assertions to
        // fail.
        for (int i = 0; i < 300 && Traffic().Count < count; i++) Host.Frames(1);
    }

    static List<Car> Traffic()
    {
        return Game.App.DP_NPC.GetComponentsInChildren<Car>().Where(c => c.IsStart).ToList();
    }

    [Fact]
    public void GearAndRevsFollowTheSpeed()
    {
        Host.Boot();
        var setting = new CarSetting { AssetName = "Car/Player/Car_1" };
        setting.Attribute.TopSpeed = 100f;
        Car car = CarManager.Instance.GetCar(CarManager.Instance.CreateCar(setting));
        // At 50 of a top speed of 100, one idle update gives gear 2 and 530 RPM, and five frames
        // later the engine pitch sits at its minimum.
        car.CurStatus.Speed = 50f;
        car.OnIdle();
        Assert.Equal(2, car.CurStatus.Gear);
        Assert.Equal(530f, car.MotorRPM, 1);
        Host.Frames(5);
        var engine = car.TfCar.Find("AudioEngine").GetComponent<AudioSource>();
        Assert.Equal(car.Setting.Audio.EnginePitchMin, engine.pitch);
        car.CurStatus.Speed = 90f;
        // At 90, fifty idle updates reach gear 4, and after one frame the pitch and volume are at
        // their maximums; dropping to 10 returns the gear to 0 in one update.
        for (int i = 0; i < 50; i++) car.OnIdle();
        Assert.Equal(4, car.CurStatus.Gear);
        Host.Frames(1);
        Assert.Equal(car.Setting.Audio.EnginePitchMax, engine.pitch, 2);
        Assert.Equal(car.Setting.Audio.EngineVolumeMax, engine.volume, 2);
        car.CurStatus.Speed = 10f;
        car.OnIdle();
        Assert.Equal(0, car.CurStatus.Gear);
    }

    [Fact]
    public void RacerSteersBrakesAndTheRoadHandsBlocksOver()
    {
        Car car = StartPlay();
        var changed = new List<string>();
        AreaManager.Instance.BlockChangedEvent += b => changed.Add(b.name);
        // After 100 frames the car holds 30 in gear 4 and sits at the origin apart from its
        // sideways offset from the road's centre.
        Host.Frames(100);
        Assert.Equal(30f, car.CurStatus.Speed, 1);
        Assert.Equal(4, car.CurStatus.Gear);
        Assert.Equal(Vector3.zero, car.ThisTransform.position - Vector3.right * car.CurStatus.RoadwayHorizontal);
        // Full left steer for 20 frames moves the car more than 0.1 past lane 1's offset, and then
        // full brake for 20 frames drops the speed below 28.
        CrossPlatformInputManager.SetAxis("Horizontal", -1f);
        Host.Frames(20);
        Assert.True(car.CurStatus.RoadwayHorizontal < InfiniteRoadway.LaneHorizontals[1] - 0.1f);
        CrossPlatformInputManager.SetAxis("Horizontal", 0f);
        CrossPlatformInputManager.SetAxis("Vertical", -1f);
        Host.Frames(20);
        Assert.True(car.CurStatus.Speed < 28f);
        CrossPlatformInputManager.SetAxis("Vertical", 0f);
        // After 1100 frames Block_0_0 has been handed over exactly once, the first block is now
        // Block_0_1, blocks 4 and 5 are linked, the car is on Block_0_2, and the new first block
        // has no previous roadway.
        Host.Frames(1100);
        Assert.Equal(new List<string> { "Block_0_0" }, changed);
        Assert.Equal("Block_0_1", AreaManager.Instance.GetBlock(0).name);
        Assert.Same(AreaManager.Instance.GetBlock(4).Roadway, AreaManager.Instance.GetBlock(5).Roadway.LastRoadway);
        Assert.Equal("Block_0_2", car.CurStatus.Roadway.transform.parent.name);
        Assert.Null(AreaManager.Instance.GetBlock(0).Roadway.LastRoadway);
    }

    [Fact]
    public void ParkourKeysChangeLaneLeftAndRight()
    {
        Car car = StartPlay();
        // Under parkour control, A starts a signalled lane change that ends in lane 2 with the
        // light off, and D brings the car back to lane 1.
        car.Setting.ControlType = CarSetting.CarControlType.ParkourUser;
        Input.PressKey(KeyCode.A);
        Host.Frames(1);
        Assert.True(car.LaneChanging);
        Assert.True(car.Setting.Effect.IsTurnLightLeftPlay);
        Host.Frames(600);
        Assert.False(car.LaneChanging);
        Assert.Equal(2, car.CurStatus.RoadwayLaneIndex);
        Assert.False(car.Setting.Effect.IsTurnLightLeftPlay);
        Input.PressKey(KeyCode.D);
        Host.Frames(600);
        Assert.Equal(1, car.CurStatus.RoadwayLaneIndex);
    }

    [Fact]
    public void OneWayTrafficSpawnsAheadAvoidingTheLastTwoLanesAndBrakesForTrafficAhead()
    {
        Car car = StartPlay();
        WaitForTraffic(3);
        // Sorted by distance ahead of the player, every car drives forward and is ahead, and the
        // nearest three are in three different lanes.
        List<Car> traffic = Traffic().OrderBy(c => car.RequestDistance(c)).ToList();
        Assert.True(traffic.Count >= 3);
        Assert.All(traffic, c => Assert.False(c.Reverse));
        Assert.All(traffic, c => Assert.True(car.RequestDistance(c) > 0f));
        var lanes = traffic.Select(c => InfiniteRoadway.GetLaneIndex(c.CurStatus.RoadwayHorizontal)).ToList();
        Assert.NotEqual(lanes[0], lanes[1]);
        Assert.NotEqual(lanes[1], lanes[2]);
        Assert.NotEqual(lanes[0], lanes[2]);

        // The nearer car is put 20 m behind the next one, in its lane, both faster than the limit.
        Car behind = traffic[0], ahead = traffic[1];
        behind.CurStatus.Speed = ahead.CurStatus.Speed = 20f;
        behind.CurStatus.RoadwayHorizontal = ahead.CurStatus.RoadwayHorizontal;
        // RequestRoadway(-20) gives the roadway and mileage 20 behind ahead, which are written
        // straight into behind's status.
        ahead.RequestRoadway(-20f, out behind.CurStatus.Roadway, out behind.CurStatus.RoadwayMileage);
        Host.Frames(5);
        Assert.Equal(1f, behind.CurInput.Back);
        Assert.True(ahead.CurStatus.Speed <= NPCManager.Instance.SpawnSetting.NpcTrafficSpeedMax);
        Assert.True(behind.CurStatus.Speed < ahead.CurStatus.Speed);

        // Distance back to a car on the previous piece, when that piece is 50 m longer.
        InfiniteRoadway first = car.CurStatus.Roadway, second = first.NextRoadway;
        // The car is 5 into the second piece and behind is 10 before the end of the lengthened
        // first piece, so the distance is -(5 + 10) = -15.
        first.Lane.AddForwardPoint(50f);
        car.CurStatus.Roadway = second;
        car.CurStatus.RoadwayMileage = 5f;
        behind.CurStatus.Roadway = first;
        behind.CurStatus.RoadwayMileage = first.TotalMileage - 10f;
        Assert.Equal(-15f, car.RequestDistance(behind), 3);
    }

    [Fact]
    public void TrafficDropsALaneChangeThatIsBlockedWhileItSignals()
    {
        Car player = StartPlay();
        WaitForTraffic(3);
        // The car farthest ahead is used; its traffic control is read through reflection from the
        // private _controls array, indexed by control type, and a certain lane-change chance with
        // a 0.1 cooldown makes it signal within the wait.
        List<Car> traffic = Traffic().OrderByDescending(c => player.RequestDistance(c)).ToList();
        Car car = traffic[0];
        var control = (CarNPCTrafficControl)((CarControl[])typeof(Car).GetField("_controls", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(car))[(int)CarSetting.CarControlType.NPCTraffic];
        control.ChangeLaneProb = 1f;
        control.ChangeLaneCD = 0.1f;
        control.Reset();
        CarSetting.CarEffect lights = car.Setting.Effect;
        for (int i = 0; i < 300 && !lights.IsTurnLightLeftPlay && !lights.IsTurnLightRightPlay; i++) Host.Frames(1);
        Assert.True(lights.IsTurnLightLeftPlay || lights.IsTurnLightRightPlay);

        // Both neighbouring lanes are taken, by cars driving alongside, before the signal's delay ends.
        control.ChangeLaneCD = 15f;
        int lane = car.CurStatus.RoadwayLaneIndex;
        car.CurStatus.Speed = NPCManager.Instance.SpawnSetting.NpcTrafficSpeedMax;
        for (int i = 1; i < 3; i++)
        {
            // i = 1 blocks the lane on the +1 side and i = 2 the lane on the -1 side; indexes
            // outside 0 to 3 are skipped, so a car in an edge lane has only one neighbour blocked.
            int side = lane + (i == 1 ? 1 : -1);
            if (side < 0 || side > 3) continue;
            Car other = traffic[i];
            other.CurStatus.Roadway = car.CurStatus.Roadway;
            other.CurStatus.RoadwayMileage = car.CurStatus.RoadwayMileage;
            other.CurStatus.Speed = car.CurStatus.Speed;
            other.CurStatus.RoadwayHorizontal = InfiniteRoadway.LaneHorizontals[side];
        }
        // After 60 frames the change has been dropped: no steering, no turn light, and the car is
        // still in its lane.
        Host.Frames(60);
        Assert.False(car.LaneChanging);
        Assert.Equal(0f, car.CurInput.Steer);
        Assert.False(lights.IsTurnLightLeftPlay || lights.IsTurnLightRightPlay);
        Assert.Equal(lane, car.CurStatus.RoadwayLaneIndex);
    }

    [Fact]
    public void TwoWayTrafficSpawnsOncomingCarsInTheirOwnLanes()
    {
        StartPlay(false);
        WaitForTraffic(3);
        List<Car> traffic = Traffic();
        // With two-way traffic some cars drive reversed, reversed cars use only lanes 0 and 1, and
        // forward cars use lanes 2 and 3.
        Assert.Contains(traffic, c => c.Reverse);
        Assert.All(traffic.Where(c => c.Reverse), c => Assert.True(InfiniteRoadway.GetLaneIndex(c.CurStatus.RoadwayHorizontal) < 2));
        Assert.All(traffic.Where(c => !c.Reverse), c => Assert.True(InfiniteRoadway.GetLaneIndex(c.CurStatus.RoadwayHorizontal) >= 2));
    }

    [Fact]
    public void TrafficLeftBehindIsRecycledAndSpawnsAheadAgain()
    {
        Car car = StartPlay();
        var log = new StringWriter();
        TextWriter stdout = Console.Out;
        // Console output is captured so the run can be checked for warnings, and it is restored in
        // finally even when an assertion throws.
        Console.SetOut(log);
        try
        {
            WaitForTraffic(1);
            Car first = Traffic()[0];
            // The first car is followed for up to 1000 frames until it stops, after which it is
            // parked beyond x = 10000.
            for (int i = 0; i < 1000 && first.IsStart; i++) Host.Frames(1);
            Assert.False(first.IsStart);
            Assert.True(first.TfCar.position.x > 10000f);
            Host.Frames(1500);
        }
        finally
        {
            Console.SetOut(stdout);
        }
        // After 1500 more frames there are no warnings, the player has covered over 1000, at least
        // three cars are out again, and each car's two transforms agree in position.
        Assert.DoesNotContain("[Warning]", log.ToString());
        Assert.True(car.CurStatus.RunMileage > 1000f);
        Assert.True(Traffic().Count >= 3);
        Assert.All(Traffic(), c => Assert.Equal(c.ThisTransform.position, c.TfCar.position));
    }

    [Fact]
    public void ThePlayersCarRunningIntoTrafficRaisesOneImpact()
    {
        Car car = StartPlay();
        var hits = new List<Car>();
        car.ImpactCarEvent += hits.Add;
        // Waits up to 3000 frames for the first hit, which must be a car in the player's lane; 30
        // more frames must not raise the event again.
        for (int i = 0; i < 3000 && hits.Count == 0; i++) Host.Frames(1);
        Assert.Single(hits);
        Assert.Equal(car.CurStatus.RoadwayLaneIndex, hits[0].CurStatus.RoadwayLaneIndex);
        Host.Frames(30);
        Assert.Single(hits, hits[0]);
    }

    [Fact]
    public void ASecondStartLeavesOnePlayerCarOnARoadThatFollowsIt()
    {
        Car first = StartPlay();
        Host.Frames(300);
        BlockObject firstBlock = AreaManager.Instance.GetBlock(0);
        // The parent of PanelRoot is the canvas that Click searches; a second start destroys the
        // old car and first block, which Unity's == null check then reports, and clears the
        // traffic.
        Host.Click(Game.UIPanelMgr.PanelRoot.parent, "UIMainMenuPanel/Bottom/BT_Start");
        Assert.True(first == null);
        Assert.True(firstBlock == null);
        Assert.Empty(Traffic());
        Host.Frames(100);
        WaitForTraffic(1);
        Assert.NotEmpty(Traffic());
        Car car = CarManager.Instance.GetCar(CarManager.Instance.PlayerUID);
        // The new player car starts on block 0's roadway at the world origin, traffic spawns
        // again, and the player panel is showing.
        Assert.Same(AreaManager.Instance.GetBlock(0).Roadway, car.CurStatus.Roadway);
        Assert.True(car.CurStatus.Roadway.GetPoint(car.CurStatus.RoadwayMileage).Position.magnitude < 0.01f);
        Assert.True(Game.UIPanelMgr.GetPanel(UIPlayerPanel.ID).IsShowing);
    }
}
