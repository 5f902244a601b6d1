/*
 * xUnit tests that drive the game's startup and main menu through the Host helpers and check the
 * visible result by reading UI objects found by hierarchy path. The game, UI and ad managers are
 * reached as globals, so each test first resets or boots them with Host.Fresh or Host.Boot. Time
 * only passes when a test advances frames with Engine.Frame or Host.Frames, so assertions must
 * come after enough frames for the state under test to appear.
 */
using System.Collections.Generic;
using System.Reflection;
using Base;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class StartupTests
{
    [Fact]
    public void StartShowsTheLoadingBarThenTheMainMenuWithTheShowroomCar()
    {
        Host.Fresh();
        // Built without booting so the loading panel can be sampled frame by frame while it is
        // still showing.
        Transform canvas = Program.BuildScene(false);
        var fills = new List<float>();
        var labels = new List<string>();
        // Progress and label are recorded only on frames where the panel is active, so the asserts
        // need 0.5 and "50%" to appear on some frame and the panel to be hidden after ten frames.
        for (int i = 0; i < 10; i++)
        {
            Engine.Frame();
            Transform loading = canvas.Find("UILoadingPanel");
            if (loading.gameObject.activeSelf) fills.Add(loading.Find("LoadingCircle/IM_Progress").GetComponent<UnityEngine.UI.Image>().fillAmount);
            if (loading.gameObject.activeSelf) labels.Add(loading.Find("LoadingCircle/TX_Progress").GetComponent<UnityEngine.UI.Text>().text);
        }
        Assert.Contains(0.5f, fills);
        Assert.Contains("50%", labels);
        Assert.False(canvas.Find("UILoadingPanel").gameObject.activeSelf);
        Assert.Equal("1", Host.Text(canvas, "UIMainMenuPanel/Top/BT_Player/Level/TX_Value"));
        Assert.Equal("0", Host.Text(canvas, "UIMainMenuPanel/Top/BT_Player/Exp/TX_Value"));
        // Currency text is the amount followed by a sprite tag; silver uses sprite 1 here and gold
        // sprite 2 in the archive test.
        Assert.Equal("0 <sprite=1>", Host.Text(canvas, "UIMainMenuPanel/Top/Currency/Silver/Text"));
        Assert.Equal("START", Host.Text(canvas, "UIMainMenuPanel/Bottom/BT_Start/Text"));
        Assert.Equal("OPTIONS", Host.Text(canvas, "UIMainMenuPanel/Top/BT_Options/Text"));

        // The showroom car checks need these extra frames after the menu appears.
        Host.Frames(5);
        var menu = (MenuState)Game.App.GetState(MenuState.ID);
        Assert.Same(GameObject.Find("Garage/Pivot/RotX/RotY/Scene/DP_Car").transform, menu.CpCar.ThisTransform.parent);
        var paint = menu.CpCar.TfBody.Find("exterior/paint").GetComponent<MeshRenderer>().materials[0].GetColor("_Color");
        Assert.Equal(1f, paint.r);
        Assert.Equal(0f, paint.g);
        Assert.True(menu.CpCar.Setting.Effect.IsFxFrontLightPlay);
        Assert.True(menu.CpCar.EffectMgr.GetComponentsInChildren<Effect>().Length > 0);
    }

    [Fact]
    public void TheGarageShowsOneCarAtATimeAndOnlyWhileInTheMenu()
    {
        Host.Fresh();
        Transform canvas = Program.BuildScene(false);
        Host.Frames(2);
        // Cars are cleared after two frames, and eight more frames must pass before the menu state
        // is read.
        CarManager.Instance.ClearAllCars();
        Host.Frames(8);
        var menu = (MenuState)Game.App.GetState(MenuState.ID);
        CarArchive first;
        Host.Data<PlayerData>(PlayerData.ID).GetCarArchive(1, out first);
        // Switching to asset 2 and back must leave exactly one active child under TfDpCar, which
        // the loop counts.
        menu.SwitchCarModel(new CarArchive { AssetID = 2 }, null);
        Host.Frames(5);
        menu.SwitchCarModel(first, null);
        int shown = 0;
        for (int i = 0; i < menu.TfDpCar.childCount; i++) shown += menu.TfDpCar.GetChild(i).gameObject.activeSelf ? 1 : 0;
        Assert.Equal(1, shown);
        Assert.True(menu.CpCar.gameObject.activeSelf);

        // Start removes the Garage object, and re-entering MenuState then ten frames must recreate
        // it.
        Host.Click(canvas, "UIMainMenuPanel/Bottom/BT_Start");
        Assert.Null(GameObject.Find("Garage"));
        Game.App.ChangeState(MenuState.ID);
        Host.Frames(10);
        Assert.NotNull(GameObject.Find("Garage"));
        // CarArchiveObjList is non-public, so it is read by reflection, and its count must still
        // equal the configured asset IDs after leaving and re-entering the menu.
        var entries = (System.Collections.IList)typeof(MenuState).GetField("CarArchiveObjList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menu);
        Assert.Equal(CarCfg.GetAssetIDs().Count, entries.Count);
    }

    [Fact]
    public void ArchiveIsMadeOnFirstLaunchAndLoadedOnTheNext()
    {
        Host.Boot();
        var player = Host.Data<PlayerData>(PlayerData.ID);
        CarArchive car;
        player.GetCarArchive(1, out car);
        Assert.Equal(new List<int> { 1, 0, 0, 0 }, car.PaintColorHads);
        // Currency 2 is set to 7 and the language is changed, so the second boot can show both as
        // saved values.
        player.ChangeCurrency(2, 7);
        LocalizationCfg.ChangeLanguage(LocalizationCfg.Key.Simplified_Chinese);

        // Booting again with Host.SaveDir loads the archive the first boot wrote, so gold reads "7
        // <sprite=2>" and the start label uses the saved language.
        Transform canvas = Host.Boot(false, Host.SaveDir);
        Assert.Equal("7 <sprite=2>", Host.Text(canvas, "UIMainMenuPanel/Top/Currency/Gold/Text"));
        Assert.Equal("开始", Host.Text(canvas, "UIMainMenuPanel/Bottom/BT_Start/Text"));
    }

    [Fact]
    public void ChangedLanguageRelabelsTheShowingMenu()
    {
        Transform canvas = Host.Boot();
        // The change must relabel the menu already showing, with no reboot, and also be stored in
        // the LocalData archive.
        LocalizationCfg.ChangeLanguage(LocalizationCfg.Key.Traditional_Chinese);
        Assert.Equal("車庫", Host.Text(canvas, "UIMainMenuPanel/Bottom/Menu/BT_Garage/Text"));
        Assert.Equal(LocalizationCfg.Key.Traditional_Chinese, Host.Data<LocalData>(LocalData.ID).Archive.Language);
    }

    [Fact]
    public void MenuButtonsOpenTheStorePagesOptionsAndGarage()
    {
        Transform canvas = Host.Boot();
        var store = (UIStorePanel)Game.UIPanelMgr.GetPanel(UIStorePanel.ID);
        string[] buttons = { "Copper", "Silver", "Gold" };
        // Button index maps straight to SKU type: Copper gives 0, Silver 1, Gold 2.
        for (int i = 0; i < 3; i++)
        {
            Host.Click(canvas, "UIMainMenuPanel/Top/Currency/" + buttons[i]);
            Assert.True(store.IsShowing);
            Assert.Equal(i, store.CurSkuType);
        }
        // The store button opens the store on the silver SKU.
        Host.Click(canvas, "UIMainMenuPanel/Bottom/Menu/BT_Store");
        Assert.Equal((int)CurrencyType.SILVER, store.CurSkuType);
        Host.Click(canvas, "UIMainMenuPanel/Top/BT_Options");
        Assert.True(canvas.Find("Panels/UIOptionsPanel").gameObject.activeSelf);
        Host.Click(canvas, "UIMainMenuPanel/Bottom/Menu/BT_Garage");
        Assert.True(canvas.Find("Panels/UIGaragePanel").gameObject.activeSelf);
    }

    [Fact]
    public void LuaStartRunsMainLuaAndReachesTheMenu()
    {
        // The true argument boots through the Lua start, which must leave a Main component on
        // Startup and still reach the menu.
        Transform canvas = Host.Boot(true);
        Assert.NotNull(GameObject.Find("Startup").GetComponent<Main>());
        Assert.Equal("START", Host.Text(canvas, "UIMainMenuPanel/Bottom/BT_Start/Text"));
    }

    [Fact]
    public void UnityAdsReportsEachResultOnlyAfterInitialisation()
    {
        // Created before Advertisement.Reset and before any boot, the instance is not ready, and
        // its callback is never invoked, so reported stays -1.
        var early = new UnityADS();
        Advertisement.Reset();
        Assert.False(early.IsRewardedVideoAdReady);
        int reported = -1;
        early.PlayRewardedVideoAd(r => reported = r);
        Assert.Equal(-1, reported);

        Host.Boot();
        Assert.NotNull(Core.ADSMgr.GetADS(TestADS.ID));
        Assert.NotNull(Core.ADSMgr.GetADS(AdMobADS.ID));
        var ads = Core.ADSMgr.GetADS(UnityADS.ID);
        var results = new List<int>();
        foreach (var result in new[] { ShowResult.Finished, ShowResult.Failed, ShowResult.Skipped })
        {
            // NextResult picks the stubbed outcome, and Finished, Failed and Skipped are expected
            // to be reported as 0, 1 and 2.
            Advertisement.NextResult = result;
            ads.PlayRewardedVideoAd(results.Add);
        }
        // NextResult is static, so it is set back to Finished to keep the last value here from
        // carrying into other tests.
        Advertisement.NextResult = ShowResult.Finished;
        Assert.Equal(new List<int> { 0, 1, 2 }, results);
    }
}
