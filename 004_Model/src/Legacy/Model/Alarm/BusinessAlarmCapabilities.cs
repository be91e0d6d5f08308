/*
 * Works out the setting limits for one alarm that every group except Utik384 groups can accept.
 * Extract starts from the widest limits. For each remaining group it finds the alarm with the
 * matching id and narrows count-to-raise, delay and hold time through UpdateCapability.
 * UpdateCapability keeps the highest minimum, the lowest maximum and the coarsest resolution. The
 * struct carries the three resulting limit sets.
 */
using System.Collections.Generic;
using System.Linq;
using Minoza.BusinessCore.Alarm;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Alarm
{
	internal struct BusinessAlarmCapabilities
	{
		public BoundedValueCapabilities<int> CountToRaise { get; set; }
		public BoundedValueCapabilities<double> Delay { get; set; }
		public BoundedValueCapabilities<double> HoldTime { get; set; }

		public BusinessAlarmCapabilities(BoundedValueCapabilities<int> countToRaise, BoundedValueCapabilities<double> delay, BoundedValueCapabilities<double> holdTime)
		{
			CountToRaise = countToRaise;
			Delay = delay;
			HoldTime = holdTime;
		}
	}

	internal static class BusinessAlarmCapabilitiesExtractor
	{
		public static BusinessAlarmCapabilities Extract(IEnumerable<IInternalGroup> groups, AlarmIdentifier alarmID)
		{
			// The starting limits are the widest each type allows, with a fine resolution; when
			// there are no groups or every group is Utik384, they are returned unchanged.
			BoundedValueCapabilities<int> countToRaise = new BoundedValueCapabilities<int>(int.MinValue, int.MaxValue, 1);
			BoundedValueCapabilities<double> delay = new BoundedValueCapabilities<double>(double.MinValue, double.MaxValue, 1e-11);
			BoundedValueCapabilities<double> holdTime = new BoundedValueCapabilities<double>(double.MinValue, double.MaxValue, 1e-11);

			foreach (IInternalGroup group in groups.Where(g => g.GroupTechnology.Value != Technology.Utik384))
			{
				// First throws InvalidOperationException when a group has no alarm with this id.
				BusinessCore.Alarm.IAlarm alarm = group.BusinessPhasedArrayConventionalGroup.Alarms.First(a => (a.ID == alarmID.ToUint()));
				UpdateCapability(alarm.CountToRaise, ref countToRaise);
				UpdateCapability(alarm.Delay, ref delay);
				UpdateCapability(alarm.HoldTime, ref holdTime);
			}

			return new BusinessAlarmCapabilities(countToRaise, delay, holdTime);
		}

		/// <summary>
		/// Example: current delay limits [0, 10] with resolution 0.1 and a group with [1, 20] and
		/// resolution 0.5 give [1, 10] with resolution 0.5, which every group seen so far supports.
		/// </summary>
		private static void UpdateCapability<T>(BaseUtil.Net.Value.IBoundedValue<T> boundedValue, ref BoundedValueCapabilities<T> boundedValueCapabilities) where T : System.IComparable
		{
			var capability = ExtractBoundedValueCapabilities(boundedValue);

			if (capability.Minimum.CompareTo(boundedValueCapabilities.Minimum) > 0)
			{
				boundedValueCapabilities.Minimum = capability.Minimum;
			}

			if (capability.Maximum.CompareTo(boundedValueCapabilities.Maximum) < 0)
			{
				boundedValueCapabilities.Maximum = capability.Maximum;
			}

			if (capability.Resolution.CompareTo(boundedValueCapabilities.Resolution) > 0)
			{
				boundedValueCapabilities.Resolution = capability.Resolution;
			}
		}

		private static BoundedValueCapabilities<T> ExtractBoundedValueCapabilities<T>(BaseUtil.Net.Value.IBoundedValue<T> boundedValue) where T : System.IComparable
		{
			return new BoundedValueCapabilities<T>(boundedValue.Minimum, boundedValue.Maximum, boundedValue.Resolution);
		}
	}
}
