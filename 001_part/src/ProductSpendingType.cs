/// <summary>
/// Groups product spending as Advisor, Shop or Misc, the last at 50.
/// </summary>
public enum ProductSpendingType
{
	Invalid						= -1,
	Advisor						= 0,
	Shop						= 1,
	Misc						= 50
}
