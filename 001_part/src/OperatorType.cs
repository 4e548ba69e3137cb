/// <summary>
/// Lists the comparison operators plus logical And and Or, each with a fixed code.
/// </summary>
public enum OperatorType
{
	Invalid				= -1,
	And					= 0,
	Equals				= 1,
	GreaterThan			= 2,
	GreaterThanEqual	= 3,
	LessThan			= 4,
	LessThanEqual		= 5,
	NotEquals			= 6,
	Or					= 7
}
