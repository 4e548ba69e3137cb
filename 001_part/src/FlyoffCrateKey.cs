using UnityEngine;

/// <summary>
/// Flyoff for changes to premium currency.
/// </summary>
public class FlyoffCrateKey : FlyoffPlayerResource
{
}
