/// <summary>
/// Failed is 0, so a default TestState value is Failed, not Pending.
/// </summary>
public enum TestState
{
	Invalid						= -1,
	Failed						= 0,
	Pending						= 1,
	Passed						= 2,
}
