// Stand-in for UnityEngine (Unity engine): the inspector and editor attributes the scripts carry.
using System;

namespace UnityEngine
{
	public sealed class HideInInspector : Attribute
	{
	}

	// A private field Instantiate copies as it does public ones
	public sealed class SerializeField : Attribute
	{
	}

	public sealed class RangeAttribute : Attribute
	{
		public readonly float min;
		public readonly float max;

		public RangeAttribute(float min, float max)
		{
			this.min = min;
			this.max = max;
		}
	}

	public sealed class ExecuteInEditMode : Attribute
	{
	}
}
