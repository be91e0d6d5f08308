/*
 * Value type pairing a gate id with a signaled flag; two conditions are equal only when both
 * fields match.
 */
using System;

namespace Minoza.Model.Alarm
{
	internal struct GateCondition : IGateCondition, IEquatable<GateCondition>
	{
		public uint GateId { get; }
		public bool IsSignaled { get; }

		public GateCondition(uint gateId, bool isSignaled)
		{
			GateId = gateId;
			IsSignaled = isSignaled;
		}

		public static bool operator ==(GateCondition c1, GateCondition c2)
		{
			return c1.Equals(c2);
		}

		public static bool operator !=(GateCondition c1, GateCondition c2)
		{
			return !c1.Equals(c2);
		}

		public bool Equals(GateCondition other)
		{
			return (GateId == other.GateId) && (IsSignaled == other.IsSignaled);
		}

		public override bool Equals(object obj)
		{
			if (obj is null)
			{
				return false;
			}

			// Boxed values of any other type are unequal, including other IGateCondition
			// implementations.
			if (obj.GetType() != this.GetType())
			{
				return false;
			}

			return Equals((GateCondition)obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// Example: gate 2 signaled gives 2*397 = 794, xor 1 = 795; unchecked lets large
				// ids wrap instead of throwing.
				return ((int)GateId * 397) ^ IsSignaled.GetHashCode();
			}
		}
	}
}
