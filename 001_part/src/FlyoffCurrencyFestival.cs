using UnityEngine;

/// <summary>
/// Flyoff for changes to festival currency.
/// </summary>
public class FlyoffCurrencyFestival : FlyoffPlayerResource
{
    protected override void Awake()
    {
        // Set before base.Awake so base setup uses the currently active festival currency.
        m_player_resource_type = FestivalManager.ActiveCurrencyFestival;
        base.Awake();
    }
}
