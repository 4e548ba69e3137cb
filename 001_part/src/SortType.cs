/// <summary>
/// Names sort keys: display name, unique ID or weight; None is 0, the default.
/// </summary>
public enum SortType
{
	None							= 0,
	DisplayName						= 1,
	UniqueID						= 2,
	Weight							= 3
}
