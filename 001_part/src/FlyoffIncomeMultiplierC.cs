/// <summary>
/// Empty subclass; show_player_resource_flyoffs spawns it for IncomeMultiplierC, pooled under its
/// own type.
/// </summary>
public class FlyoffIncomeMultiplierC : FlyoffPlayerResource
{
}
