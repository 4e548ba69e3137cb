using UnityEngine;

/// <summary>
/// Flyoff for changes to prestige currency.
/// </summary>
public class FlyoffCurrencyPrestigeA01 : FlyoffPlayerResource
{
}
