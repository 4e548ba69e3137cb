/// <summary>
/// Empty subclass; flies to the quests screen widget when that screen is open.
/// </summary>
public class FlyoffQuestPoint : FlyoffPlayerResource
{
}
