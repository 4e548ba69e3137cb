/// <summary>
/// Names four value types, Bool, Double, Int and String, with Invalid as -1.
/// </summary>
public enum QueryType
{
	Invalid		= -1,
	Bool		= 0,
	Double		= 1,
	Int			= 2,
	String		= 3
}
