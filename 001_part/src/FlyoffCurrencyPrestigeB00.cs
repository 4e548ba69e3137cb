using UnityEngine;

/// <summary>
/// Flyoff for changes to prestige currency.
/// </summary>
public class FlyoffCurrencyPrestigeB00 : FlyoffPlayerResource
{
}
