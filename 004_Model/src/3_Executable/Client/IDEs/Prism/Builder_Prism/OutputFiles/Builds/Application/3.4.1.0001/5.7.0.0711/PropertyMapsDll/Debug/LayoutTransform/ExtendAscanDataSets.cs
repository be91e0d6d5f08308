/*
 * Wraps business A-scan data in the list and axis views that the two-dimensional plotting code
 * reads. BusinessAxisAdapter copies an axis's bounds. BusinessAScanPositionReadonlyList exposes
 * each sample position at a chosen correction level. AScanTwoDimensionalDataSet combines amplitude
 * and position access into one dataset. Calling UpdateSource repoints these views at a new scan
 * instead of rebuilding them.
 */
using System;
using System.Collections.Generic;
using BaseUtil.Net.Data;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Data;
using Minoza.Model.Tool;

namespace Minoza.Model.Layout.Data
{
	/// <summary>
	/// Unit is copied once in the constructor. Later Update calls refresh only Start, End and
	/// Range.
	/// </summary>
	internal class BusinessAxisAdapter : IAxis
	{
		public double End { get; private set; }
		public double Range { get; private set; }
		public double Start { get; private set; }
		public UnitType Unit { get; }

		public BusinessAxisAdapter(IReadOnlyAxis businessAxis)
		{
			businessAxis.ThrowIfNull("businessAxis");
			Unit = businessAxis.Unit;
			Update(businessAxis);
		}

		public void Update(IReadOnlyAxis businessAxis)
		{
			End = businessAxis.End;
			Range = businessAxis.Range;
			Start = businessAxis.Start;
		}
	}

	/// <summary>
	/// A live view over the scan: each index is read on demand from the current scan, and nothing
	/// is copied.
	/// </summary>
	internal class BusinessAScanPositionReadonlyList : IReadOnlyList<float>
	{
		/// <summary>
		/// Chosen once in the constructor from the scan's correction level. UpdateSource swaps the
		/// scan but keeps this accessor.
		/// </summary>
		private readonly Func<IAScan, int, float> _correctionLevelAccessor;

		private IAScan _businessAScan;

		public float this[int index] => _correctionLevelAccessor(_businessAScan, index);

		/// <summary>
		/// Follows the current scan's PointCount, so it changes when UpdateSource swaps in a scan
		/// of a different length.
		/// </summary>
		public int Count => _businessAScan.PointCount;

		public BusinessAScanPositionReadonlyList(IAScan businessAScan)
		{
			_businessAScan = businessAScan;
			UltrasoundPositionCorrectionLevel correctionLevel = _businessAScan.CorrectionLevel;
			switch (correctionLevel)
			{
				case UltrasoundPositionCorrectionLevel.VolumeCorrected:
					_correctionLevelAccessor = (businessAScanData, index) => businessAScanData.PositionAt(index).VolumeDepth;
					break;
				case UltrasoundPositionCorrectionLevel.AngleCorrectedWedgeDelayAndProfile:
					_correctionLevelAccessor = (businessAScanData, index) => businessAScanData.PositionAt(index).AngleCorrectedDepth;
					break;
				case UltrasoundPositionCorrectionLevel.HalfPathDistance:
					_correctionLevelAccessor = (businessAScanData, index) => businessAScanData.PositionAt(index).HalfPathDistance;
					break;
			}
			UpdateSource(businessAScan);

		}

		public void UpdateSource(IAScan businessAScan)
		{
			_businessAScan = businessAScan;
		}

		public IEnumerator<float> GetEnumerator()
		{
			var enumerator = new GenericListEnumerator<float>();
			enumerator.Initialize(this);
			return enumerator;
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>
	/// Subclasses must call Initialize to supply the position list and position accessor before any
	/// X-axis member or UpdateSource is used.
	/// </summary>
	internal abstract class AScanTwoDimensionalDataSet : ITwoDimensionalDataSet, IDisposable
	{
		private readonly BusinessAScanAmplitudeReadonlyList _businessAmplitudeList;
		private readonly AmplitudeAccessor _amplitudeAccess;

		private BusinessAScanPositionReadonlyList _businessPositionList;
		private IUpdatableAScanPositionAccessor _positionAccessUpdater;

		private IAScan _businessAScan;

		public int Id { get; }
		/// <summary>
		/// Based on the amplitude list, not on the position list.
		/// </summary>
		public int PointCount => _amplitudeAccess.AbsoluteValues.Count;
		public IReadOnlyList<float> AbsoluteXValues => _positionAccessUpdater.AbsoluteValues;
		public IReadOnlyList<float> AbsoluteYValues => _amplitudeAccess.AbsoluteValues;
		public IReadOnlyList<float> RatioOfXAxisValues => _positionAccessUpdater.RelativeValues;
		public IReadOnlyList<float> RatioOfYAxisValues => _amplitudeAccess.RatioOfAxisValues;
		public Color DisplayColor { get; }

		protected AScanTwoDimensionalDataSet(int id, Color displayColor, IAScan businessAScan, float percentageMode)
		{
			Id = id; DisplayColor = displayColor; _businessAScan = businessAScan;
			_businessAmplitudeList = new BusinessAScanAmplitudeReadonlyList(businessAScan, percentageMode);
			_amplitudeAccess = new AmplitudeAccessor(_businessAmplitudeList, businessAScan.AmplitudeAxis);
		}

		public float RelativeXPositionAt(int index)
		{
			return _positionAccessUpdater.ConvertToRatio(index);
		}

		public float RelativeYPositionAt(int index)
		{
			return _amplitudeAccess.GetRelativeValue(index);
		}

		/// <summary>
		/// Reads the raw amplitude straight from the scan, bypassing the percentage-mode list.
		/// </summary>
		public float AmplitudeAt(int index)
		{
			return _businessAScan.AmplitudeAt(index);
		}

		/// <summary>
		/// Every view is repointed at the same new scan, and the amplitude axis is refreshed
		/// because its range can differ between scans.
		/// </summary>
		public void UpdateSource(IAScan businessAScan)
		{
			_businessAScan = businessAScan;
			_businessAmplitudeList.UpdateSource(businessAScan);
			_businessPositionList.UpdateSource(businessAScan);
			_positionAccessUpdater.UpdateSource(businessAScan);
			_amplitudeAccess.UpdateAxis(businessAScan.AmplitudeAxis);
		}

		/// <summary>
		/// Only the position accessor is disposed and released here.
		/// </summary>
		public void Dispose()
		{
			_positionAccessUpdater?.Dispose();
			_positionAccessUpdater = null;
		}

		#region : Helpers :

		protected void Initialize(BusinessAScanPositionReadonlyList businessPositionList, IUpdatableAScanPositionAccessor positionAccessUpdater)
		{
			positionAccessUpdater.ThrowIfNull(null);
			_businessPositionList = businessPositionList;
			_positionAccessUpdater = positionAccessUpdater;
		}

		#endregion
	}
}
