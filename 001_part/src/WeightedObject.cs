/// <summary>
/// Holds a fixed weight; cache_weight does nothing, so Weight is used as set.
/// </summary>
public class WeightedObject : IWeightedObject {
	public WeightedObject(int weight) {
		Weight = weight;
	}

	public int Weight { get; set; }

	public void cache_weight() {
	}
}
