using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests
{
    static Car StartPlay(bool oneWay = true)
    {
        Transform canvas = Host.Boot();
        NPCManager.Instance.SpawnSetting.OneWay = oneWay;
        Host.Click(canvas, "UIMainMenuPanel/Bottom/BT_Start");
        Host.Frames(10);
        return CarManager.Instance.GetCar(CarManager.Instance.PlayerUID);
    }

    static void WaitForTraffic(int count)
    {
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
        car.CurStatus.Speed = 50f;
        car.OnIdle();
        Assert.Equal(2, car.CurStatus.Gear);
        Assert.Equal(530f, car.MotorRPM, 1);
        car.CurStatus.Speed = 90f;
        car.OnIdle();
        Assert.Equal(4, car.CurStatus.Gear);
        car.CurStatus.Speed = 10f;
        car.OnIdle();
        Assert.Equal(0, car.CurStatus.Gear);
    }

    [Fact]
    public void RacerDrivesAndTheRoadHandsBlocksOver()
    {
        Car car = StartPlay();
        var changed = new List<string>();
        AreaManager.Instance.BlockChangedEvent += b => changed.Add(b.name);
        UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.SetAxis("Vertical", 0f);
        Host.Frames(100);
        Assert.Equal(30f, car.CurStatus.Speed, 1);
        Assert.Equal(4, car.CurStatus.Gear);
        Assert.Equal(Vector3.zero, car.ThisTransform.position - Vector3.right * car.CurStatus.RoadwayHorizontal);
        Host.Frames(300);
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
    public void OneWayTrafficSpawnsAheadAvoidingTheLastTwoLanes()
    {
        Car car = StartPlay();
        WaitForTraffic(3);
        List<Car> traffic = Traffic();
        Assert.True(traffic.Count >= 3);
        Assert.All(traffic, c => Assert.False(c.Reverse));
        Assert.All(traffic, c => Assert.True(car.RequestDistance(c) > 0f));
        var lanes = traffic.Select(c => InfiniteRoadway.GetLaneIndex(c.CurStatus.RoadwayHorizontal)).ToList();
        Assert.NotEqual(lanes[0], lanes[1]);
        Assert.NotEqual(lanes[1], lanes[2]);
        Assert.NotEqual(lanes[0], lanes[2]);
    }

    [Fact]
    public void TwoWayTrafficSpawnsOncomingCarsInTheirOwnLanes()
    {
        StartPlay(false);
        WaitForTraffic(3);
        List<Car> traffic = Traffic();
        Assert.Contains(traffic, c => c.Reverse);
        Assert.All(traffic.Where(c => c.Reverse), c => Assert.True(InfiniteRoadway.GetLaneIndex(c.CurStatus.RoadwayHorizontal) < 2));
        Assert.All(traffic.Where(c => !c.Reverse), c => Assert.True(InfiniteRoadway.GetLaneIndex(c.CurStatus.RoadwayHorizontal) >= 2));
    }

    [Fact]
    public void TrafficLeftBehindIsRecycled()
    {
        Car car = StartPlay();
        WaitForTraffic(1);
        Car first = Traffic()[0];
        for (int i = 0; i < 1000 && first.IsStart; i++) Host.Frames(1);
        Assert.False(first.IsStart);
        Assert.True(first.TfCar.position.x > 10000f, first.TfCar.position.ToString() + first.ThisTransform.position);
        Assert.True(car.CurStatus.RunMileage > 100f);
    }

    [Fact]
    public void AnImpactIsRaisedOnceAndRemovedWhenTheCarsPart()
    {
        Host.Boot();
        var a = CarManager.Instance.GetCar(CarManager.Instance.CreateCar(new CarSetting { AssetName = "Car/NPCCar/NPCCar_1" }));
        var b = CarManager.Instance.GetCar(CarManager.Instance.CreateCar(new CarSetting { AssetName = "Car/NPCCar/NPCCar_2" }));
        var hits = new List<Car>();
        a.ImpactCarEvent += hits.Add;
        ImpactManager.Instance.Start();
        var hit = new RaycastHit { collider = b.ThisCollider };
        ImpactManager.Instance.Add(a.ThisTransform, hit);
        ImpactManager.Instance.Add(a.ThisTransform, hit);
        ImpactManager.Instance.OnIdle();
        ImpactManager.Instance.OnIdle();
        Assert.Equal(new List<Car> { b }, hits);

        b.ThisTransform.position = new Vector3(0, 0, 50);
        ImpactManager.Instance.OnIdle();
        ImpactManager.Instance.OnIdle();
        ImpactManager.Instance.Add(a.ThisTransform, hit);
        ImpactManager.Instance.OnIdle();
        Assert.Equal(2, hits.Count);
    }
}
