/// <summary>
/// Exposes an integer weight and a method that caches it.
/// </summary>
public interface IWeightedObject
{
	int Weight
	{
		get;
	}

	void cache_weight();
}
