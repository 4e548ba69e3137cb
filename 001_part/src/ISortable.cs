/// <summary>
/// Exposes a display name, a unique ID and an integer weight for sorting.
/// </summary>
public interface ISortable
{
	string DisplayName
	{
		get;
	}

	string UniqueID
	{
		get;
	}

	int SortWeight
	{
		get;
	}
}
