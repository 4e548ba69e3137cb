/// <summary>
/// Player-resource flyoff whose resource type is taken from the active festival currency when it
/// wakes.
/// </summary>
public class FlyoffMapCurrencyFestival : FlyoffPlayerResource
{
#region Overrides
/*==========================================================================*\
|* Overrides *|
\*==========================================================================*/

    protected override void Awake()
    {
        // Assigned before base.Awake so anything during it sees the festival currency instead of
        // Invalid.
        m_player_resource_type = FestivalManager.ActiveCurrencyFestival;
        base.Awake();
    }
#endregion


}
