// Stand-in for UnityEngine (Unity engine): Random.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static int m_seed = Environment.TickCount;
		static System.Random m_random = new System.Random(m_seed);

		public static int seed
		{
			get { return m_seed; }
			set
			{
				m_seed = value;
				m_random = new System.Random(value);
			}
		}

		// [0, 1], both ends included
		public static float value
		{
			get { return (float)(m_random.Next() / (double)(int.MaxValue - 1)); }
		}

		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// max is excluded; when min > max the answer lies in (max, min]
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			if (min < max) return (int)(min + (long)(m_random.NextDouble() * ((long)max - min)));
			return (int)(min - (long)(m_random.NextDouble() * ((long)min - max)));
		}
	}
}
