using UnityEngine;

/// <summary>
/// The sprites a view shows; the currency sprites are indexed by CurrencyType.
/// </summary>
public class SpriteList : MonoBehaviour
{
}
