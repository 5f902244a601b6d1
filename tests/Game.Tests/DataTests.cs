/*
 * Checks player currency and car-archive changes, the parsing of car and store config tables,
 * screen resolution per graphics quality and the thousands grouping of the currency widget. Each
 * test boots to the main menu with Host.Boot so configs and Framework.Model data are loaded, then
 * gets PlayerData or LocalData through Host.Data. Currency and car changes are read back through
 * the player's archive and UI text.
 */
using System.Collections.Generic;
using Base;
using UnityEngine;
using Xunit;

public class DataTests
{
    [Fact]
    public void CurrencyIsCheckedChangedAndPaid()
    {
        Host.Boot();
        var player = Host.Data<PlayerData>(PlayerData.ID);
        // The fresh save holds no copper, so after adding 100 a check for 130 fails and reports 30
        // still needed.
        player.ChangeCurrency(0, 100);
        int need;
        Assert.True(player.CheckCurrency(0, 100, out need));
        Assert.False(player.CheckCurrency(0, 130, out need));
        Assert.Equal(30, need);

        var paid = new List<string>();
        // The callback receives success, currency type and count: the first 60 succeeds and
        // reports 0, leaving 40; the second is 20 short; the ADS type, 3, fails and reports its
        // count of 1.
        App.Pay(0, 60, (ok, type, count) => paid.Add(ok + " " + type + " " + count));
        App.Pay(0, 60, (ok, type, count) => paid.Add(ok + " " + type + " " + count));
        App.Pay((int)PlayerArchive.CurrencyType.ADS, 1, (ok, type, count) => paid.Add(ok + " " + type + " " + count));
        Assert.Equal(new List<string> { "True 0 0", "False 0 20", "False 3 1" }, paid);
        Assert.Equal(40, player.Archive.CurrencyCopper);
    }

    [Fact]
    public void CarsAreAddedReplacedSelectedAndRemoved()
    {
        Host.Boot();
        var player = Host.Data<PlayerData>(PlayerData.ID);
        // The first call adds asset 2 and selects it, and the second call with the same AssetID
        // replaces that entry, so the archive holds two cars with asset 1 from the fresh save.
        player.RefleshCar(new CarArchive { AssetID = 2 });
        player.RefleshCar(new CarArchive { AssetID = 2, PowerIndex = 2 });
        Assert.Equal(2, player.Archive.CarArchiveStrings.Count);
        Assert.Equal(2, player.GetSelectedCar().AssetID);
        Assert.Equal(2, player.GetSelectedCar().PowerIndex);
        player.ChangeCarSelection(1);
        Assert.Equal(1, player.GetSelectedCar().AssetID);
        // After removing asset 2 only asset 1 is still found.
        player.RemoveCar(2);
        int index;
        Assert.False(player.HasCar(2, out index));
        Assert.True(player.HasCar(1, out index));
    }

    [Fact]
    public void CarConfigParsesColoursListsAndClampsTheArchiveIndexes()
    {
        Host.Boot();
        // Car 1's PaintColor entry parses into four Colors with channels scaled from 0-255, so 128
        // becomes 128/255; Power parses as ints and TopSpeed as floats.
        var cfg = CarCfg.GetCfg(1);
        var colours = (List<Color>)cfg[(int)CarCfg.Key.PaintColor];
        Assert.Equal(4, colours.Count);
        Assert.Equal(128 / 255f, colours[1].g);
        Assert.Equal(new List<int> { 200, 250, 300 }, cfg[(int)CarCfg.Key.Power]);
        Assert.Equal(new List<float> { 180, 200, 220 }, cfg[(int)CarCfg.Key.TopSpeed]);
        // An unknown ID yields an empty config, and only assets 1 and 2 are configured.
        Assert.Empty(CarCfg.GetCfg(99));
        Assert.Equal(new List<int> { 1, 2 }, CarCfg.GetAssetIDs());

        // Out-of-range indexes read the last entry: paint index 9 of 4 colours gives colour 3, and
        // top-speed index 5 of three values gives 220; power index 1 gives 250. An unknown asset
        // gives null.
        var setting = CarCfg.GetPlayerCarSetting(new CarArchive { AssetID = 1, PaintColorIndex = 9, PowerIndex = 1, TopSpeedIndex = 5, BrakeIndex = 0 });
        Assert.Equal("Car/Player/Car_1", setting.AssetName);
        Assert.Equal(colours[3].r, setting.PaintColor.r);
        Assert.Equal(250f, setting.Attribute.Power);
        Assert.Equal(220f, setting.Attribute.TopSpeed);
        Assert.Equal(8000f, setting.Attribute.Brake);
        Assert.Null(CarCfg.GetPlayerCarSetting(new CarArchive { AssetID = 99 }));
    }

    [Fact]
    public void StoreLookups()
    {
        Host.Boot();
        int count;
        // Currency type 1 with 100 maps to silver_500 with a count of 500, type 0 maps to
        // copper_1000, and type 3 has no SKU and gives an empty string.
        Assert.Equal("silver_500", StoreCfg.GetSkuIDWithStoreCount(1, 100, out count));
        Assert.Equal(500, count);
        Assert.Equal("copper_1000", StoreCfg.GetSkuIDWithStoreCount(0, 0, out count));
        Assert.Equal(string.Empty, StoreCfg.GetSkuIDWithStoreCount(3, 0, out count));
        // Store IDs come back from SKU IDs, with -1 for an unknown SKU; GetInfo returns positional
        // fields and is empty for an unknown ID.
        Assert.Equal(6, StoreCfg.GetStoreIDWithSkuID("gold_50"));
        Assert.Equal(-1, StoreCfg.GetStoreIDWithSkuID("none"));
        var info = StoreCfg.GetInfo(2);
        Assert.Equal(5000, info[3]);
        Assert.Equal(3.99f, info[7]);
        Assert.Empty(StoreCfg.GetInfo(42));
        Assert.Equal(6, StoreCfg.GetIDs().Count);
        Assert.Equal(string.Empty, LocalizationCfg.GetContent(12345));
    }

    [Fact]
    public void ResolutionFollowsTheGraphicsQuality()
    {
        Host.Boot();
        var local = Host.Data<LocalData>(LocalData.ID);
        var sizes = new List<string>();
        for (int quality = 0; quality < 4; quality++)
        {
            // Qualities 0 to 3 give 1024x576, 1280x720, 1920x1080 and 1920x1080, so the top two
            // qualities share a size.
            local.RefleshGraphics(0, quality);
            local.SetResolution();
            sizes.Add(Screen.width + "x" + Screen.height);
        }
        Assert.Equal(new List<string> { "1024x576", "1280x720", "1920x1080", "1920x1080" }, sizes);
    }

    [Fact]
    public void CurrencyWidgetGroupsThousands()
    {
        Transform canvas = Host.Boot();
        var player = Host.Data<PlayerData>(PlayerData.ID);
        var texts = new List<string>();
        foreach (int count in new[] { 999, 1000, 1002003, -5 })
        {
            // Adding the difference from the current copper sets the balance to exactly count, and
            // the widget text updates to match: 1002003 is shown as 1,002,003 and -5 is shown
            // unchanged.
            player.ChangeCurrency(0, count - player.Archive.CurrencyCopper);
            texts.Add(Host.Text(canvas, "UIMainMenuPanel/Top/Currency/Copper/Text"));
        }
        Assert.Equal(new List<string> { "999 <sprite=0>", "1,000 <sprite=0>", "1,002,003 <sprite=0>", "-5 <sprite=0>" }, texts);
    }
}
