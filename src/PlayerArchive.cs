/*
 * Serializable player save holding the level, experience, copper, silver and gold balances, top
 * score, car archives as byte arrays, and the selected car id. The constructor marks Version and
 * SignOnFromTime as -1.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using LitJson;
using Base;
using UnityEngine;

[Serializable]
public class PlayerArchive
{
    public enum CurrencyType
    {
        Copper = 0,
        Silver = 1,
        Gold = 2,
        ADS = 3,
        Dollar = 4,
        Free = 5,
    };

    public int Version;
    public int SignOnFromTime;
    public int Lv = 1;
    public int Exp = 0;
    public int CurrencyCopper = 0;
    public int CurrencySilver = 0;
    public int CurrencyGold = 0;
    public int TopScore = 0;
    public List<byte[]> CarArchiveStrings = new List<byte[]>();
    public int CurrentCarAssetID = 1;

    public PlayerArchive()
    {
        Version = -1;
        SignOnFromTime = -1;
    }
}
