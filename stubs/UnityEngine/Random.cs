// Stands in for the engine's API: Random numbers.
namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random s_random = new System.Random();

		// Float range: both ends included.
		public static float Range(float min, float max)
		{
			return min + (float)s_random.NextDouble() * (max - min);
		}

		// Int range: max excluded (min when max <= min).
		public static int Range(int min, int max)
		{
			return max <= min ? min : s_random.Next(min, max);
		}

		public static float value
		{
			get { return (float)s_random.NextDouble(); }
		}
	}
}
