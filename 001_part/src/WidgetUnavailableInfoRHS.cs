/// <summary>
/// A subclass of WidgetUnavailableInfo that adds no members and behaves exactly like its base.
/// </summary>
public class WidgetUnavailableInfoRHS : WidgetUnavailableInfo
{
}
