using System;
using BaseUtil.Net.Math;
using BaseUtil.Net.Unit;
using Minoza.Model.Layout.Axes;
using Minoza.Model.Layout.Data;
using IAxis = Minoza.Model.Layout.Axes.IAxis;

namespace Minoza.Model.Layout.Scans
{
	/// <summary>
	/// Check whether the current axis match the same unit and the same value, if it does not, stop checking it until the observed formation cycle is disposed.
	/// Because the 2 axis won't be updated at the same time, theses checks can be wrong.
	/// They well become correct after the next update of the view with correct axis.
	/// </summary>
	internal class FormationCycleDataCheckHandler : IDisposable
	{
		private IAxis _ultrasoundAxis;
		private bool _stopChecking;

		public FormationCycleDataCheckHandler(IAxis ultrasoundAxis)
		{
			_ultrasoundAxis = ultrasoundAxis;
		}

		public void Push(IFormationCycle dataCycle)
		{
			// Once any mismatch is seen, checking stays off for the life of this instance. Empty
			// cycles are skipped and never set the flag.
			if (_stopChecking || dataCycle is EmptyFormationCycle) return;
			if (!CheckValue(dataCycle.YAxis.Start, dataCycle.YAxis.Unit, _ultrasoundAxis.Start.Value, _ultrasoundAxis.Start.Unit)) _stopChecking = true;
			if (!CheckValue(dataCycle.YAxis.Range, dataCycle.YAxis.Unit, _ultrasoundAxis.Range.Value, _ultrasoundAxis.Range.Unit)) _stopChecking = true;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected void Dispose(bool disposing)
		{
		}

		/// <summary>
		/// Both values are brought to micrometers before the approximate comparison with tolerance
		/// 0.1. For example, 1 mm against 1000 µm gives 1000 and 1000, which match. A unit that
		/// cannot convert to micrometers counts as a mismatch.
		/// </summary>
		private bool CheckValue(double dataValue, UnitType dataUnit, double axisValue, UnitType axisUnit)
		{
			var dataUmValue = dataValue;
			var axisUmValue = axisValue;
			if (dataUnit != UnitType.Micrometer)
			{
				if (!UnitUtils.IsConversionPossible(dataUnit, UnitType.Micrometer)) return false;
				dataUmValue = UnitUtils.Convert(dataValue, dataUnit, UnitType.Micrometer);
			}
			if (axisUnit != UnitType.Micrometer)
			{
				if (!UnitUtils.IsConversionPossible(axisUnit, UnitType.Micrometer)) return false;
				axisUmValue = UnitUtils.Convert(axisValue, axisUnit, UnitType.Micrometer);
			}
			return Comparison.AreApproximatelyEqual(dataUmValue, axisUmValue, 0.1);
		}
	}
}
