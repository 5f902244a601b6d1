/*
 * Keeps player account data in a PlayerArchive: experience and level, three currency balances, and
 * owned cars held as a list of serialized byte arrays. The methods that change data return at once
 * when Archive is null. Otherwise they update the archive, call Notify, then save under SaveKey.
 * Car lookups go through HasCar, which deserializes entries in order until an AssetID matches.
 * GetCarArchive, RefleshCar, RemoveCar and GetSelectedCar all build on the index it returns.
 */
using UnityEngine;
using Base;
/// <summary>
/// 玩家账户数据
/// </summary>
public partial class PlayerData : Data
{
    public PlayerArchive Archive;
    /// <summary>
    /// Storage key passed to App.SaveArchive on every change.
    /// </summary>
    public string SaveKey = "TrafficRacer-";

    /// <summary>
    /// 昵称
    /// </summary>
    public string Nickname = "Guest";


    /// <summary>
    /// Passes the static ID to the base Data constructor.
    /// </summary>
    public PlayerData() : base(ID) { }

    public static int ID = 652280336;
    /// <summary>
    /// 设置经验与等级
    /// </summary>
    public void SetExpLv(int exp, int lv)
    {
        if (Archive == null)
            return;
        // Both values are written exactly as given.
        Archive.Exp = exp;
        Archive.Lv = lv;
        Notify();
        App.SaveArchive(SaveKey, Archive);
    }

    /// <summary>
    /// 货币检查
    /// </summary>
    /// <param name="currencyType"></param>
    /// <param name="currencyCount"></param>
    /// <param name="needCount"></param>
    public bool CheckCurrency(int currencyType, int currencyCount,out int needCount)
    {
        // Starts as payable with nothing missing, so a null archive or an unmatched currencyType
        // reports true with needCount 0.
        bool canPay = true;
        needCount = 0;
        if (Archive == null)
            return canPay;

        if (currencyType == (int)PlayerArchive.CurrencyType.Copper)
        {
          if(Archive.CurrencyCopper< currencyCount)
            {
                canPay = false;
                // For example, holding 30 and asking 50 gives false with needCount 20; an equal
                // balance passes because the test is strict.
                needCount = currencyCount - Archive.CurrencyCopper;
            }
        }
        else if (currencyType == (int)PlayerArchive.CurrencyType.Silver)
        {
            if (Archive.CurrencySilver < currencyCount)
            {
                canPay = false;
                needCount = currencyCount - Archive.CurrencySilver;
            }
        }
        else if (currencyType == (int)PlayerArchive.CurrencyType.Gold)
        {
            if (Archive.CurrencyGold < currencyCount)
            {
                canPay = false;
                needCount = currencyCount - Archive.CurrencyGold;
            }
        }
        return canPay;
    }

    /// <summary>
    /// 改变货币
    /// </summary>
    /// <param name="currencyType"></param>
    /// <param name="currencyCount"></param>
    public void ChangeCurrency(int currencyType, int currencyCount)
    {
        if (Archive == null)
            return;

        // A negative currencyCount spends; CheckCurrency reports beforehand whether the balance
        // covers it.
        if (currencyType == (int)PlayerArchive.CurrencyType.Copper)
            Archive.CurrencyCopper += currencyCount;
        else if (currencyType == (int)PlayerArchive.CurrencyType.Silver)
            Archive.CurrencySilver += currencyCount;
        else if (currencyType == (int)PlayerArchive.CurrencyType.Gold)
            Archive.CurrencyGold += currencyCount;
        // Notify and save run even when currencyType matched no currency.
        Notify();
        App.SaveArchive(SaveKey, Archive);
    }
    /// <summary>
    /// 改变当前选择的AssetID
    /// </summary>
    /// <param name="carAssetID"></param>
    public void ChangeCarSelection(int carAssetID)
    {
        if (Archive == null)
            return;
        // Stored without checking that a car with this AssetID exists; if none does,
        // GetSelectedCar returns null.
        Archive.CurrentCarAssetID=carAssetID;
        Notify();
        App.SaveArchive(SaveKey, Archive);
    }
    /// <summary>
    /// 刷新车辆
    /// </summary>
    /// <param name="carArchive"></param>
    public void RefleshCar(CarArchive carArchive)
    {
        if (Archive == null)
            return;

        CarArchive findCarArchive = null;
      
        // Yields the index of the entry with the same AssetID, or -1 with findCarArchive null.
        int index = GetCarArchive(carArchive.AssetID, out findCarArchive);
        byte[] datas = Utility.Serialize(carArchive);
        // Replaces the existing entry in place or appends, so this method keeps at most one entry
        // per AssetID.
        if (findCarArchive != null)
        {
            Archive.CarArchiveStrings[index] = datas;
        }
        else
        {
            Archive.CarArchiveStrings.Add(datas);
        }
        // Refreshing a car also makes it the selected car.
        Archive.CurrentCarAssetID = carArchive.AssetID;
        Notify();
        App.SaveArchive(SaveKey, Archive);
    }
    /// <summary>
    /// 移除车辆通过车辆资源ID
    /// </summary>
    /// <param name="carAssetID"></param>
    public void RemoveCar(int carAssetID)
    {
        if (Archive == null)
            return;

        int index = -1;
        // Only the first matching entry is removed; when none matches, the list is unchanged but
        // Notify and save still run.
        bool has = HasCar(carAssetID,out index);
        if (has)
        {
           
            Archive.CarArchiveStrings.RemoveAt(index);
        }
       
  
        Notify();
        App.SaveArchive(SaveKey, Archive);
    }
    /// <summary>
    /// Returns null when there is no archive or no stored car matches CurrentCarAssetID.
    /// </summary>
    public CarArchive GetSelectedCar()
    {
        if (Archive == null)
            return null;
        CarArchive carArchive = null;
        GetCarArchive(Archive.CurrentCarAssetID,out carArchive);
        return carArchive;
    }
    /// <summary>
    /// Returns -1 and a null car when absent; otherwise the found entry is deserialized again here
    /// after HasCar located it.
    /// </summary>
    public int GetCarArchive(int carAssetID, out CarArchive carArchive)
    {
       
        carArchive = null;
        if (Archive == null)
            return -1;
        int index = -1;
        bool has = HasCar(carAssetID, out index);
        if (!has)
        {
            return -1;
        }
        byte[] datas = Archive.CarArchiveStrings[index];
        carArchive = App.UnSerialize<CarArchive>(datas);
        return index;
    }

    /// <summary>
    /// Linear scan that deserializes each entry until the first match, so cost grows with the
    /// number of cars; Archive is not null-checked here, and its callers guard it.
    /// </summary>
    public  bool HasCar(int carAssetID, out int index)
    {
        bool has = false;
        index = -1;
        for (int i = 0; i < Archive.CarArchiveStrings.Count; i++)
        {
            byte[] datas = Archive.CarArchiveStrings[i];
            CarArchive findCar = App.UnSerialize<CarArchive>(datas);
            if (carAssetID == findCar.AssetID)
            {
                index = i;
                has = true;
                break;
            }
        }
        
        return has;
    }
}
