using UnityEngine;

/// <summary>
/// Flyoff for tapping building, post-trade.
/// </summary>
public class FlyoffBuildingTextTraded : FlyoffBuildingText
{
}
