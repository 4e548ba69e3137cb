/// <summary>
/// Abstract base that sets the fire time to DateTime.Now plus NOTIFICATIONS_MIN_DELAY seconds for
/// the notifications built on it.
/// </summary>
public abstract class GameNotificationImmediate : GameNotificationBase
{
	protected GameNotificationImmediate()
	{
	}

	public override System.DateTime OriginalFireTime
	{
		get 
		{ 
			return System.DateTime.Now.AddSeconds(ABVariables.NOTIFICATIONS_MIN_DELAY.Value);
		}
	}
}
