/*
 * Reads the car table once from the cached CSV and turns one car's row into typed values: single
 * numbers, a list of colours, and per-level lists for power, top speed, brake and their costs.
 * GetPlayerCarSetting combines that table with a saved CarArchive, whose indices pick one level
 * from each list, to build a CarSetting. GetNPCCarSetting builds a fixed setting without the
 * table. Init must run before any lookup, since every method reads the static rows it loads, and
 * every row scan begins at the third row.
 */
using Base;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Saved per-car state; the four Index fields pick entries from the config's per-level lists, and
/// GetPlayerCarSetting clamps any index past the end to the last entry.
/// </summary>
[Serializable]
public class CarArchive
{
    public int ValidFromTime = 0;
    public int ValidDuration = 0;

    public int AssetID = 0;
    public List<int> PaintColorHads = new List<int>();
    public int PaintColorIndex = 0;
    public int PowerIndex = 0;
    public int TopSpeedIndex = 0;
    public int BrakeIndex = 0;
}

public class CarArchiveObject
{
    public string AssetName = string.Empty;
    public int AssetID = 0;
    public int PaintColorIndex = 0;
    public int PowerIndex = 0;
    public int TopSpeedIndex = 0;
    public int BrakeIndex = 0;
    public int UID = 0;
}

public static class CarCfg
{
    /// <summary>
    /// Each value is also the column index read from a row, so reordering or inserting members
    /// changes which CSV column every field comes from.
    /// </summary>
    public enum Key
    {
        AssetID = 0,
        AssetName = 1,
        Desc = 2,
        UnlockPlayerLevel = 3,
        UnlockCurrencyType = 4,
        UnlockCurrencyCount = 5,
        BuyCurrencyType = 6,
        BuyCurrencyCount = 7,
        PaintColor = 8,
        PaintColor_CurrencyType = 9,
        PaintColor_CurrencyCount = 10,
        Power = 11,
        Power_CurrencyType = 12,
        Power_CurrencyCount = 13,
        TopSpeed = 14,
        TopSpeed_CurrencyType = 15,
        TopSpeed_CurrencyCount = 16,
        Brake = 17,
        Brake_CurrencyType = 18,
        Brake_CurrencyCount = 19,
    };

    static string ConfigFile = "Config/Car.csv";

    /// <summary>
    /// Rows of cells as loaded by Init; null until Init runs.
    /// </summary>
    static List<List<string>> _content;

    static float AttributeLimit_Power = 10000.0f;
    static float AttributeLimit_TopSpeed = 300.0f;
    static float AttributeLimit_Handling = 0.6f;
    static float AttributeLimit_Brake = 10000.0f;

	public static void Init()
	{
        _content = CSVHelper.ReadCSVCache(ConfigFile);
    }

    /// <summary>
    /// Returns a dictionary keyed by (int)Key whose values are int, string, List&lt;Color&gt;,
    /// List&lt;int&gt; or List&lt;float&gt; depending on the column; when no row matches it returns
    /// an empty dictionary rather than null.
    /// </summary>
    public static IDictionary<int, object> GetCfg(int assetID)
    {
        IDictionary<int, object> carCfg = new Dictionary<int, object>();
        int index = -1;
        // The first two rows are skipped, and a row whose id cell doesn't parse counts as id 0.
        for (int i = 2; i < _content.Count; i++)
        {
            var id = 0;
            int.TryParse(_content[i][(int)Key.AssetID], out id);
            if (assetID == id)
            {
                index = i;
                break;
            }
        }

        // index stays -1 when the scan finds no match, which leaves carCfg empty.
        if (index >= 0)
        {
            // Unlike the search above, int.Parse throws on a malformed cell, so one bad numeric
            // column in the matched row fails the whole lookup.
            carCfg[(int)Key.AssetID] = int.Parse(_content[index][(int)Key.AssetID]);
            carCfg[(int)Key.AssetName] = _content[index][(int)Key.AssetName];
            carCfg[(int)Key.Desc] = _content[index][(int)Key.Desc];
            carCfg[(int)Key.UnlockPlayerLevel] = int.Parse(_content[index][(int)Key.UnlockPlayerLevel]);
            carCfg[(int)Key.UnlockCurrencyType] = int.Parse(_content[index][(int)Key.UnlockCurrencyType]);
            carCfg[(int)Key.UnlockCurrencyCount] = int.Parse(_content[index][(int)Key.UnlockCurrencyCount]);
            carCfg[(int)Key.BuyCurrencyType] = int.Parse(_content[index][(int)Key.BuyCurrencyType]);
            carCfg[(int)Key.BuyCurrencyCount] = int.Parse(_content[index][(int)Key.BuyCurrencyCount]);
            List<Color> paintColor = new List<Color>();
            string paintColorStr = _content[index][(int)Key.PaintColor];
            // Colours are '|'-separated 'r-g-b' triples in 0..255; for example "255-128-0|0-0-255"
            // gives (1, 0.502, 0, 1) and (0, 0, 1, 1), and an empty segment such as one after a
            // trailing '|' is skipped.
            string[] texts = paintColorStr.Split('|');
            for (int i = 0; i < texts.Length; i++)
            {
                string[] rgb;
                if (!string.IsNullOrEmpty(texts[i]))
                {
                    rgb = texts[i].Split('-');
                    paintColor.Add(new Color(int.Parse(rgb[0]) / 255.0f, int.Parse(rgb[1]) / 255.0f, int.Parse(rgb[2]) / 255.0f, 1.0f));
                }
            }
            // Stored as List<Color>, which GetPlayerCarSetting reads back with an 'as' cast, so
            // the stored list types here must stay in step with those casts.
            carCfg[(int)Key.PaintColor] = paintColor;
            carCfg[(int)Key.PaintColor_CurrencyType] = int.Parse(_content[index][(int)Key.PaintColor_CurrencyType]);
			carCfg[(int)Key.PaintColor_CurrencyCount] = int.Parse(_content[index][(int)Key.PaintColor_CurrencyCount]);
			// Each per-level column is a '|'-separated list: "100|150|200" becomes [100, 150,
			// 200], and empty segments are dropped, so "1||2" becomes [1, 2] and later entries
			// move down one position.
			List<int> power = new List<int>();
            string powerStr = _content[index][(int)Key.Power];
            texts = powerStr.Split('|');
            for (int i = 0; i < texts.Length; i++)
            {
                if (!string.IsNullOrEmpty(texts[i]))
                {
                    power.Add(int.Parse(texts[i]));
                }
            }
            carCfg[(int)Key.Power] = power;
            List<int> powerCurrencyType = new List<int>();
            string powerCurStr = _content[index][(int)Key.Power_CurrencyType];
            texts = powerCurStr.Split('|');
            for (int i = 0; i < texts.Length; i++)
            {
                if (!string.IsNullOrEmpty(texts[i]))
                {
                    powerCurrencyType.Add(int.Parse(texts[i]));
                }
            }
            carCfg[(int)Key.Power_CurrencyType] = powerCurrencyType;
            List<int> powerCurrencyCount = new List<int>();
            string powerCurCountStr = _content[index][(int)Key.Power_CurrencyCount];
            texts = powerCurCountStr.Split('|');
            for (int i = 0; i < texts.Length; i++)
            {
                if (!string.IsNullOrEmpty(texts[i]))
                {
                    powerCurrencyCount.Add(int.Parse(texts[i]));
                }
            }
            carCfg[(int)Key.Power_CurrencyCount] = powerCurrencyCount;
            // Top speed is the only per-level list parsed as float, and float.Parse follows the
            // current culture's decimal separator.
            List<float> topSpeed = new List<float>();
            string topSpeedStr = _content[index][(int)Key.TopSpeed];
            texts = topSpeedStr.Split('|');
            for (int i = 0; i < texts.Length; i++)
            {
                if (!string.IsNullOrEmpty(texts[i]))
                {
                    topSpeed.Add(float.Parse(texts[i]));
                }
            }
            carCfg[(int)Key.TopSpeed] = topSpeed;
            List<int> topSpeedCurrencyType = new List<int>();
            string topSpeedCurStr = _content[index][(int)Key.TopSpeed_CurrencyType];
            texts = topSpeedCurStr.Split('|');
            for (int i = 0; i < texts.Length; i++)
            {
                if (!string.IsNullOrEmpty(texts[i]))
                {
                    topSpeedCurrencyType.Add(int.Parse(texts[i]));
                }
            }
            carCfg[(int)Key.TopSpeed_CurrencyType] = topSpeedCurrencyType;
            List<int> topSpeedCurrencyCount = new List<int>();
            string topSpeedCurCountStr = _content[index][(int)Key.TopSpeed_CurrencyCount];
            texts = topSpeedCurCountStr.Split('|');
            for (int i = 0; i < texts.Length; i++)
            {
                if (!string.IsNullOrEmpty(texts[i]))
                {
                    topSpeedCurrencyCount.Add(int.Parse(texts[i]));
                }
            }
            carCfg[(int)Key.TopSpeed_CurrencyCount] = topSpeedCurrencyCount;
            List<int> brake = new List<int>();
            string brakeStr = _content[index][(int)Key.Brake];
            texts = brakeStr.Split('|');
            for (int i = 0; i < texts.Length; i++)
            {
                if (!string.IsNullOrEmpty(texts[i]))
                {
                    brake.Add(int.Parse(texts[i]));
                }
            }
            carCfg[(int)Key.Brake] = brake;
            List<int> brakeCurrencyType = new List<int>();
            string brakeCurStr = _content[index][(int)Key.Brake_CurrencyType];
            texts = brakeCurStr.Split('|');
            for (int i = 0; i < texts.Length; i++)
            {
                if (!string.IsNullOrEmpty(texts[i]))
                {
                    brakeCurrencyType.Add(int.Parse(texts[i]));
                }
            }
            carCfg[(int)Key.Brake_CurrencyType] = brakeCurrencyType;
            List<int> brakeCurrencyCount = new List<int>();
            string brakeCurCountStr = _content[index][(int)Key.Brake_CurrencyCount];
            texts = brakeCurCountStr.Split('|');
            for (int i = 0; i < texts.Length; i++)
            {
                if (!string.IsNullOrEmpty(texts[i]))
                {
                    brakeCurrencyCount.Add(int.Parse(texts[i]));
                }
            }
            carCfg[(int)Key.Brake_CurrencyCount] = brakeCurrencyCount;
        }

        return carCfg;
    }

    /// <summary>
    /// Lists every car id in file order from the third row on; int.Parse throws if any id cell
    /// isn't a number.
    /// </summary>
    public static List<int> GetAssetIDs()
    {
        List <int> assetIDs = new List<int>();

        for(int i = 2; i < _content.Count; i++)
        {
            int assetID = int.Parse(_content[i][(int)Key.AssetID]);
            assetIDs.Add(assetID);
        }

        return assetIDs;
    }

    public static CarSetting GetPlayerCarSetting(CarArchive carArchive)
    {
        IDictionary<int, object> carCfg = GetCfg(carArchive.AssetID);
        // A missing asset id gives an empty dictionary, which is logged as an error and turned
        // into a null result.
        if (carCfg == null || carCfg.Count == 0)
        {
            Debug.LogError("[GameState:GetUserCarSetting] Can't get carCfg from CarCfg ! (carName : " + carArchive.AssetID + ")");
            return null;
        }
        CarSetting setting = new CarSetting();
        setting.AssetName = "Car/" + carCfg[(int)Key.AssetName];
        var paintColor = carCfg[(int)Key.PaintColor] as List<Color>;
        // An index past the end falls back to the last entry: with three colours and
        // PaintColorIndex 5, 2 < 5 so colour 2 is used, and the same rule applies to power, top
        // speed and brake below.
        if (paintColor.Count - 1 < carArchive.PaintColorIndex)
        {
            setting.PaintColor = paintColor[paintColor.Count - 1];
        }
        else
        {
            setting.PaintColor = paintColor[carArchive.PaintColorIndex];
        }
        // Handling and the effect asset names aren't set here, so they stay as CarSetting's
        // constructor leaves them.
        var power = carCfg[(int)Key.Power] as List<int>;
        if (power.Count - 1 < carArchive.PowerIndex)
        {
            setting.Attribute.Power = power[power.Count - 1];
        }
        else
        {
            setting.Attribute.Power = power[carArchive.PowerIndex];
        }
        var topSpeed = carCfg[(int)Key.TopSpeed] as List<float>;
        if (topSpeed.Count - 1 < carArchive.TopSpeedIndex)
        {
            setting.Attribute.TopSpeed = topSpeed[topSpeed.Count - 1];
        }
        else
        {
            setting.Attribute.TopSpeed = topSpeed[carArchive.TopSpeedIndex];
        }
        var brake = carCfg[(int)Key.Brake] as List<int>;
        if (brake.Count - 1 < carArchive.BrakeIndex)
        {
            setting.Attribute.Brake = brake[brake.Count - 1];
        }
        else
        {
            setting.Attribute.Brake = brake[carArchive.BrakeIndex];
        }
        return setting;
    }

    /// <summary>
    /// NPC cars ignore the config table and get fixed attributes, with the rear-light and skidmark
    /// effect names set to empty strings.
    /// </summary>
    public static CarSetting GetNPCCarSetting(string carAssetName)
    {
        CarSetting setting = new CarSetting();
        setting.AssetName = "Car/" + carAssetName;
        setting.Attribute.Power = 250f;
        setting.Attribute.TopSpeed = 22f;
        setting.Attribute.Handling = 20f;
        setting.Attribute.Brake = 10000f;
        setting.Effect.FxFrontLightAssetName = "FxLightWhite";
        setting.Effect.FxRearLightAssetName = string.Empty;
        setting.Effect.FxBrakeLightAssetName = "FxLightRed";
        setting.Effect.FxTurnLightAssetName = "FxLightYellow";
        setting.Effect.FxTyreSkidmarkAssetName = string.Empty;
        return setting;
    }
}
