using UnityEngine;

/// <summary>
/// Flyoff for Midas Tap-tapping building.
/// </summary>
public class FlyoffBuildingTextMidasTap : FlyoffBuildingText
{
}
