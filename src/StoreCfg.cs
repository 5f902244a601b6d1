/*
 * Reads the cached store CSV and answers lookups over its rows from the third row on. It can list
 * store ids, build a dictionary for one store, map a SKU id back to its store id, and pick the
 * next SKU above a count for a store type. Init must run first, and the Key values are the column
 * indices.
 */
using Base;
using System.Collections.Generic;
using UnityEngine;

public static class StoreCfg
{
    public enum Key
    {
        StoreID = 0,
        Store_Type,
        Store_Title,
        Store_Count,
        SKU_ID,
        SKU_Type,
        CurrencyType,
        CurrencyCount,
        Sale,
    }

    static string ConfigFile = "Config/Store.csv";

    static List<List<string>> _content;

    public static void Init()
	{
        _content = CSVHelper.ReadCSVCache(ConfigFile);
    }

    public static List<int> GetIDs()
    {
        List<int> storeIDs = new List<int>();
        // Rows whose id cell isn't a number are left out rather than failing.
        for (int i = 2; i < _content.Count; i++)
        {
            int storeID = -1;
            if (int.TryParse(_content[i][(int)Key.StoreID], out storeID))
            {
                storeIDs.Add(storeID);
            }
        }
        return storeIDs;
    }

    /// <summary>
    /// Returns an empty dictionary when no row matches; otherwise every Key is filled, with ints,
    /// strings and a float CurrencyCount.
    /// </summary>
    public static IDictionary<int, object> GetInfo(int id)
    {
        IDictionary<int, object> storeInfo = new Dictionary<int, object>();

        int index = -1;
        for (int i = 2; i < _content.Count; i++)
        {
            var storeId = 0;
            int.TryParse(_content[i][(int)Key.StoreID], out storeId);
            if (id == storeId)
            {
                index = i;
                break;
            }
        }

        if (index >= 0)
        {
            // int.TryParse and float.TryParse write 0 to their out argument on failure, so an
            // unparsable cell yields 0 whatever the variable held before.
            int storeID = -1;
            int.TryParse(_content[index][(int)Key.StoreID], out storeID);
            storeInfo[(int)Key.StoreID] = storeID;
            int storeType = 0;
            int.TryParse(_content[index][(int)Key.Store_Type], out storeType);
            storeInfo[(int)Key.Store_Type] = storeType;
            storeInfo[(int)Key.Store_Title] = _content[index][(int)Key.Store_Title];
            int storeCount = 0;
            int.TryParse(_content[index][(int)Key.Store_Count], out storeCount);
            storeInfo[(int)Key.Store_Count] = storeCount;
            storeInfo[(int)Key.SKU_ID] = _content[index][(int)Key.SKU_ID];
            int skuType = (int)StoreComponent.ProductType.Consumable;
            int.TryParse(_content[index][(int)Key.SKU_Type], out skuType);
            storeInfo[(int)Key.SKU_Type] = skuType;
            int currencyType = 0;
            int.TryParse(_content[index][(int)Key.CurrencyType], out currencyType);
            storeInfo[(int)Key.CurrencyType] = currencyType;
            float currencyCount = 0.0f;
            float.TryParse(_content[index][(int)Key.CurrencyCount], out currencyCount);
            storeInfo[(int)Key.CurrencyCount] = currencyCount;
            int sale = 0;
            int.TryParse(_content[index][(int)Key.Sale], out sale);
            storeInfo[(int)Key.Sale] = sale;
        }

        return storeInfo;
    }

    public static int GetStoreIDWithSkuID(string skuID)
    {
        // Stays -1 when no row's SKU matches; the comparison is exact and case-sensitive.
        int storeID = -1;
        for (int i = 2; i < _content.Count; i++)
        {
            string cfgSkuID = _content[i][(int)Key.SKU_ID];
            if (skuID == cfgSkuID)
            {
                int.TryParse(_content[i][(int)Key.StoreID], out storeID);
                break;
            }
        }
        return storeID;
    }

    public static string GetSkuIDWithStoreCount(int storeType, int storeCount, out int curStoreCount)
    {
        string skuID = string.Empty;
        curStoreCount = 0;
        // Only store types 0, 1 and 2 are searched; any other type returns an empty SKU and count
        // 0.
        if (storeType != 0 && storeType != 1 && storeType != 2)
        {
            return skuID;
        }
        int index = 0;
        // Picks the first row in file order of that type whose count is strictly greater: with
        // type-0 counts 1, 5, 10 and storeCount 5, it returns the row with 10 and sets
        // curStoreCount to 10.
        for (int i = 2; i < _content.Count; i++)
        {
            var cfgType = 0;
            int.TryParse(_content[i][(int)Key.Store_Type], out cfgType);
            var cfgCount = 0;
            int.TryParse(_content[i][(int)Key.Store_Count], out cfgCount);
            if (cfgType == storeType && cfgCount > storeCount)
            {
                index = i;
                break;
            }
        }
        // index stays 0 when no row matched, since real rows start at 2, so the empty SKU and
        // count 0 are returned.
        if (index >= 2)
        {
            skuID = _content[index][(int)Key.SKU_ID];
            curStoreCount = int.Parse(_content[index][(int)Key.Store_Count]);
        }
        return skuID;
    }
}
