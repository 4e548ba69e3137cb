/// <summary>
/// Adds no members; all behaviour comes from WidgetMapSocketInfo.
/// </summary>
public class WidgetMapLocked : WidgetMapSocketInfo
{

}
