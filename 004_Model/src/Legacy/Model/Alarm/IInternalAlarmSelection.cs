/*
 * Moves alarm settings in and out of setup form, as a list of AlarmSetup.
 */
using System.Collections.Generic;
using Minoza.Model.Setup;

namespace Minoza.Model.Alarm
{
	public interface IInternalAlarmSelection
	{
		void ApplySetup(IReadOnlyList<AlarmSetup> alarmSetups);
		List<AlarmSetup> ExtractSetup();
	}
}
