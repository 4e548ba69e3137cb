/// <summary>
/// Advisor product pack popup with no behaviour beyond its PopupProductPack base.
/// </summary>
public class PopupAdvisorProductKingdom : PopupProductPack
{
}
