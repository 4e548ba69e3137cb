using UnityEngine;

/// <summary>
/// Flyoff for changes to prestige currency.
/// </summary>
public class FlyoffCurrencyPrestigeC01 : FlyoffPlayerResource
{
}
