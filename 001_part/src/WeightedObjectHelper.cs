/*
 * Picks list items at random in proportion to their weights. Null entries are skipped and negative
 * weights count as zero. get_total_weight calls cache_weight on each entry before summing.
 */
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

public static class WeightedObjectHelper
{
	public static void cache_weights<T>(this IList<T> objects) where T : IWeightedObject
	{
		if (objects == null)
			return;

		int num_object = objects.Count;

		for (int iter = 0; iter < num_object; iter++)
		{
			T temp = objects[iter];

			if (temp == null)
				continue;
			temp.cache_weight();
		}
	}

	public static T get_random_object<T>(IList<T> objects) where T : IWeightedObject {
		int num_object = objects.Count;

		if (num_object <= 0) {
			return default(T);
		}

		int total_weight = get_total_weight(objects);

		// An empty list or zero total weight returns default(T).
		if (total_weight == 0) {
			return default(T);
		}

		// The integer Range excludes its upper bound. Weights 3, 0 and 2 give a roll of 0–4: 0–2
		// picks the first item and 3–4 the third, and a zero weight is never chosen.
		int rand_weight = UnityEngine.Random.Range(0, total_weight);

		for (int iter = 0; iter < num_object; iter++) {
			if (objects[iter] == null) {
				continue;
			}

			rand_weight -= Mathf.Max(objects [iter].Weight, 0);

			if (rand_weight < 0) {
				return objects[iter];
			}
		}

		return default(T);
	}
		
	public static int get_total_weight<T>(this IList<T> objects) where T : IWeightedObject
	{
		int weight = 0;

		int num_object = objects.Count;

		for (int iter = 0; iter < num_object; iter++)
		{
			T temp = objects[iter];

			if (temp == null)
				continue;

			temp.cache_weight();

			weight += Mathf.Max(temp.Weight, 0);
		}

		return weight;
	}

	public static T get_random_weighted_entry<T>(this IList<T> objects) where T : IWeightedObject
	{
		return get_random_object(objects);
	}
}
