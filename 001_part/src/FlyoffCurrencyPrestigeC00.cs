using UnityEngine;

/// <summary>
/// Flyoff for changes to prestige currency.
/// </summary>
public class FlyoffCurrencyPrestigeC00 : FlyoffPlayerResource
{
}
