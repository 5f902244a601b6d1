/*
 * Exercises the framework's data-to-mediator notifications, the task manager's run order and the
 * asset manager's instant and frame-delayed loads, using two small test doubles. Watcher records
 * every data ID it is told about, and Step logs its name and either finishes at once or stays
 * pending until the test marks its request done. Mediator tests call Framework.Init before
 * registering with Framework.View, and asset tests reset the scene first through Host.Fresh or
 * Host.Boot.
 */
using System.Collections.Generic;
using Base;
using UnityEngine;
using Xunit;

public class BaseTests
{
    /// <summary>
    /// Watches the one data ID given to its constructor and appends each notified ID to Told, so a
    /// test can compare Told with the IDs it expects to arrive.
    /// </summary>
    class Watcher : Mediator
    {
        public List<int> Told = new List<int>();
        readonly int _observed;
        public Watcher(int id, int observed) : base(id) { _observed = observed; }
        public override List<int> ObserveDataIDs() { return new List<int> { _observed }; }
        public override void OnNotified(int dataID) { Told.Add(dataID); }
    }

    /// <summary>
    /// Start appends Name to Log and sets Request.IsDone from Finish, so a Step built with Finish
    /// false blocks the queue until the test sets Request.IsDone itself.
    /// </summary>
    class Step : Task
    {
        public List<string> Log;
        public string Name;
        public bool Finish = true;
        public override void Start() { Log.Add(Name); Request.IsDone = Finish; }
    }

    [Fact]
    public void NotifyReachesOnlyTheMediatorsObservingThatData()
    {
        Framework.Init();
        var progress = new Watcher(1, ProgressData.ID);
        var player = new Watcher(2, PlayerData.ID);
        Framework.View.RegisterMediator(progress);
        Framework.View.RegisterMediator(player);
        // Only progress watches ProgressData.ID, so only its Told gains the ID while player, which
        // watches PlayerData.ID, stays empty.
        new ProgressData().Notify();
        Assert.Equal(new List<int> { ProgressData.ID }, progress.Told);
        Assert.Empty(player.Told);
        // Once mediator 1 is unregistered, a second notify adds nothing and Told keeps its single
        // entry.
        Framework.View.UnregisterMediator(1);
        new ProgressData().Notify();
        Assert.Single(progress.Told);
    }

    [Fact]
    public void TaskManagerRunsEachTaskOnceInOrderAndQueuesTasksAddedWhileRunning()
    {
        var log = new List<string>();
        var mgr = new TaskManager();
        var slow = new Step { Log = log, Name = "a", Finish = false };
        mgr.AddTask(slow);
        // The callback logs its async state "b" and then queues "d" while the manager is already
        // running; the final log puts "d" after "c", behind the tasks queued earlier.
        mgr.AddTask(new CallbackTask(ar => { log.Add((string)ar.AsyncState); mgr.AddTask(new Step { Log = log, Name = "d" }); }, "b"));
        mgr.AddTask(new Step { Log = log, Name = "c" });
        // Update before Start runs nothing.
        mgr.Update();
        Assert.Empty(log);
        mgr.Start();
        // Two updates run only "a", because it has not finished, so the later tasks wait and the
        // current progress reads 0.
        mgr.Update();
        mgr.Update();
        Assert.Equal(new List<string> { "a" }, log);
        Assert.Equal(0f, mgr.GetCurTaskProgress());
        // With "a" marked done, two more updates run "b", "c" and the late "d", and progress reads
        // 1.
        slow.Request.IsDone = true;
        mgr.Update();
        mgr.Update();
        Assert.Equal(new List<string> { "a", "b", "c", "d" }, log);
        Assert.Equal(1f, mgr.GetCurTaskProgress());
    }

    [Fact]
    public void LoadsCallBackInstantlyOrFromALaterUpdateWithProgress()
    {
        Host.Fresh();
        var assets = new AssetManager();
        Object instant = null;
        // Instant priority calls back inside the load call itself, so instant is set before the
        // next line.
        assets.LoadResourcesAsync(AssetPriorityLevel.Instant, "UI/UICommonPanel", r => instant = r.Obj, null);
        Assert.NotNull(instant);

        object state = null;
        // High and Normal loads return requests that stay pending until Update: one Update
        // completes the High load and hands "mine" back as AsyncState, while the Normal load only
        // reports partial progress and needs AssetManager.FramesNormal more updates.
        var high = assets.LoadBundleAsync(AssetPriorityLevel.High, "Config/Car", r => state = r.AsyncState, "mine");
        var normal = assets.LoadResourcesAsync(AssetPriorityLevel.Normal, "Garage", r => { }, null);
        Assert.False(high.IsDone);
        assets.Update();
        Assert.Equal("mine", state);
        Assert.True(high.IsDone);
        Assert.False(normal.IsDone);
        Assert.True(normal.Progress > 0f && normal.Progress < 1f);
        for (int i = 0; i < AssetManager.FramesNormal; i++) assets.Update();
        Assert.True(normal.IsDone);
    }

    [Fact]
    public void AssetTasksRunToTheirEnd()
    {
        Host.Boot();
        var mgr = new TaskManager();
        var names = new List<string>();
        mgr.AddTask(new LoadAssetTask("Config/Store", AssetPriorityLevel.Normal, AssetType.Resource, r => names.Add(r.AssetName + ":" + r.Obj.name), null));
        mgr.AddTask(new LoadAssetTask("Config/Car", AssetPriorityLevel.High, AssetType.Bundle, r => names.Add(r.AssetName + ":" + r.Obj.name), null));
        var preload = new PreloadCarTask("Car/Player/Car_1");
        mgr.AddTask(preload);
        mgr.Start();
        // Core.Update drives the loads and mgr.Update advances the queue; the names list shows the
        // Normal-priority Store load finishing before the High-priority Car load, so the tasks
        // complete in queue order.
        for (int i = 0; i < 20; i++) { Core.Update(); mgr.Update(); }
        Assert.Equal(new List<string> { "Config/Store:Store", "Config/Car:Car" }, names);
        Assert.True(preload.Request.IsDone);
        Assert.Equal(1f, mgr.GetCurTaskProgress());
    }
}
