/*
 * Produces the A-scan amplitude under the ultrasound cursor as a numeric reading. GetReadingValue
 * takes the first A-scan and, depending on its correction level, places the cursor on either the
 * sound-path time axis or the angle-corrected depth axis. It then picks the two samples that
 * bracket the cursor, scales their amplitudes by the group's soft gain and interpolates linearly,
 * and ReadingCalculationsUtils applies the percent mode. Missing data or a cursor outside the
 * samples yields a LowConfidence zero; a time axis whose start disagrees with the group's
 * programmed start yields InvalidData. New A-scan data triggers OnSourceChanged, and cursor source
 * changes go to OnPropertySourceChanged.
 */
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Math;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Data;
using Minoza.Model.Display.Colors;
using Minoza.Model.UltrasoundTechnology;
using System;
using System.Collections.Generic;

namespace Minoza.Model.Reading.Accessor
{
	internal class AScanAmplitudeToReferenceLevelReadingAccessor : NumericReadingAccessor
	{
		private readonly CursorPositionAccessor _cursor;
		private readonly IValueProperty<double> _percentMode;

		private readonly IAScanDataAccessor _aScanDataAccessor;

		/// <summary>
		/// Each access calls GetAScanSample again, so GetReadingValue fetches the list up to three
		/// times per call.
		/// </summary>
		private IReadOnlyList<AScanSamples> AScan
		{
			get { return _aScanDataAccessor.GetAScanSample(); }
		}

		private readonly ReadingType _readingType;


		private IGroup _group;
		/// <summary>
		/// Read from the group on every access, so each reading uses the soft gain current at that
		/// moment.
		/// </summary>
		private INumericProperty<double> _softGain => _group.AmplitudeSettings.SoftGain;
		/// <summary>
		/// Applied to the cursor value when the time axis is used.
		/// </summary>
		private double _microsecToSec = UnitUtils.GetConversionFactor(UnitType.microsecond, UnitType.second);
		/// <summary>
		/// Applied to the cursor value when the angle-corrected depth axis is used.
		/// </summary>
		private double _millimiterToMeter = UnitUtils.GetConversionFactor(UnitType.millimeter, UnitType.meter);
		/// <summary>
		/// Turns the soft gain in decibels into a multiplier for the raw amplitudes.
		/// </summary>
		private UnitConverter<double> _decibelsToAmplitudeConverter = new UnitConverter<double>(UnitType.decibel, UnitType.graphical);

		public AScanAmplitudeToReferenceLevelReadingAccessor(
			IAScanDataAccessor ascanDataAccessor,
			ReadingType readingType,
			CursorPositionAccessor ultrasoundCursor,
			IValueProperty<double> percentMode,
			IGroup group)
			: base(ultrasoundCursor.SourceProperty)
		{

			ultrasoundCursor.ThrowIfNull(nameof(ultrasoundCursor));
			ascanDataAccessor.ThrowIfNull(nameof(ascanDataAccessor));

			_group = group;
			_cursor = ultrasoundCursor;
			_percentMode = percentMode;
			_readingType = readingType;

			_aScanDataAccessor = ascanDataAccessor;
			_aScanDataAccessor.NewAScanDataAvailable += OnNewAScanDataAvailable;
			_cursor.SourceProperty.PropertyChanged += OnPropertySourceChanged;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The handler is detached only on the disposing path; base disposal runs in both
				// cases.
				SourceProperty.PropertyChanged -= OnPropertySourceChanged;
			}
			base.Dispose(disposing);
		}

		public override ReadingValue GetReadingValue()
		{
			// Only the first A-scan is read; a missing list or missing signal points gives a
			// LowConfidence zero.
			if (AScan == null || AScan[0].SignalPoints == null)
			{
				return new ReadingValue
				{
					Status = ReadingStatus.LowConfidence,
					Value = 0,
					BackgroundColor = UltrasoundColors.Transparent
				};
			}

			var aScanPoints = AScan[0].SignalPoints;

			// AcStyleSoundPath selects the time axis with the cursor in microseconds; every other
			// correction level uses the angle-corrected depth axis.
			if (aScanPoints.CorrectionLevel == UltrasoundPositionCorrectionLevel.AcStyleSoundPath)
			{
				return GetReadingValueWithSoundPathCorrectionType(aScanPoints, _microsecToSec);
			}
			else
			{
				return GetReadingValueWithAngleCorrectedCorrectionType(aScanPoints, _millimiterToMeter);
			}
		}

		private ReadingValue GetReadingValueWithSoundPathCorrectionType(IAScan aScanPoints, double converterValue)
		{
			// Checked before any index is computed, so a mismatched start gives InvalidData even
			// when the cursor is inside the samples.
			if (AreConfigAndDataStartsDifferent(aScanPoints))
			{
				return new ReadingValue
				{
					Status = ReadingStatus.InvalidData,
					Value = 0,
					BackgroundColor = UltrasoundColors.Transparent
				};
			}

			double cursorPositionInSec = _cursor.Value * converterValue;
			int lastIndex = aScanPoints.PointCount - 1;

			// Proportional index along the axis, truncated toward zero. With 501 points (lastIndex
			// 500), start 0 s, range 10e-6 s and the cursor at 2.5 microseconds, 0.25 * 500 = 125,
			// so samples 125 and 126 bracket it. Positions less than one sample spacing before the
			// start truncate to 0.
			int firstIndex = (int)(((cursorPositionInSec - aScanPoints.SoundPathTimeAxis.Start) / aScanPoints.SoundPathTimeAxis.Range) * lastIndex);
			int secondIndex = firstIndex + 1;
			// A cursor at or past the last sample (firstIndex = lastIndex), or at least one
			// spacing before the start, gives a LowConfidence zero.
			if (secondIndex > lastIndex || firstIndex < 0)
			{
				return new ReadingValue
				{
					Status = ReadingStatus.LowConfidence,
					Value = 0,
					BackgroundColor = UltrasoundColors.Transparent
				};
			}	

			var cursorNearestFirstPoint = aScanPoints.PositionAt(firstIndex);
			var cursorNearestSecondPoint = aScanPoints.PositionAt(secondIndex);

			// Soft gain is applied to both raw amplitudes before interpolating.
			double softGainConvertedValue = _decibelsToAmplitudeConverter.Convert(_softGain.Value);
			double amplitudeAtFirstIndex = aScanPoints.AmplitudeAt(firstIndex) * softGainConvertedValue;
			double amplitudeAtSecondIndex = aScanPoints.AmplitudeAt(secondIndex) * softGainConvertedValue;

			double cursorValue = Interpolate(cursorNearestFirstPoint.SoundPathTime, amplitudeAtFirstIndex,
											cursorNearestSecondPoint.SoundPathTime, amplitudeAtSecondIndex, cursorPositionInSec);

			return new ReadingValue
			{
				Status = ReadingStatus.Valid,
				Value = ReadingCalculationsUtils.GetAmplitudeBasedOnPercentageMode(cursorValue, _percentMode.Value),
				BackgroundColor = UltrasoundColors.Transparent
			};
		}

		/// <summary>
		/// Returns true (invalid) in three cases: either unit cannot be converted to seconds,
		/// reading the programmed value throws KeyNotFoundException, or the two starts in seconds
		/// are not approximately equal within 1e-9. With no programmed start, no check is made and
		/// false is returned.
		/// </summary>
		private bool AreConfigAndDataStartsDifferent(IAScan aScanPoints)
		{
			if (_group.ProgrammedAScanStart == null)
			{
				return false;
			}

			//If we cant convert the units to seconds then we cant validate so, its better to return the value of 0.
			if (!UnitUtils.IsConversionPossible(_group.ProgrammedAScanStart.Unit, UnitType.second) || !UnitUtils.IsConversionPossible(aScanPoints.SoundPathTimeAxis.Unit, UnitType.second))
			{
				return true;
			}
			double aScanStartValueInSec = 0;
			double aScanTimeAxisStartInSec = 0;

			// Converting to seconds
			double programmedAScanConvFactor = UnitUtils.GetConversionFactor(_group.ProgrammedAScanStart.Unit, UnitType.second);
			double aScanTimeAxisConvFactor = UnitUtils.GetConversionFactor(aScanPoints.SoundPathTimeAxis.Unit, UnitType.second);
			aScanTimeAxisStartInSec = aScanPoints.SoundPathTimeAxis.Start * aScanTimeAxisConvFactor;
			try
			{
				aScanStartValueInSec = _group.ProgrammedAScanStart.Value * programmedAScanConvFactor;
			}
			catch (KeyNotFoundException)
			{
				return true;
			}

			return !Comparison.AreApproximatelyEqual(aScanStartValueInSec, aScanTimeAxisStartInSec, 1.0e-9);
		}

		private ReadingValue GetReadingValueWithAngleCorrectedCorrectionType(IAScan aScanPoints, double converterValue)
		{
			// Scaled by the millimetre-to-metre factor, then placed on AngleCorrectedDepthAxis
			// with the same truncated-index rule as the time path.
			double cursorPositionInMillimeter = _cursor.Value * converterValue;
			int lastIndex = aScanPoints.PointCount - 1;

			int firstIndex = (int)(((cursorPositionInMillimeter - aScanPoints.AngleCorrectedDepthAxis.Start) / aScanPoints.AngleCorrectedDepthAxis.Range) * lastIndex);
			int secondIndex = firstIndex + 1;
			if (secondIndex > lastIndex || firstIndex < 0)
			{
				return new ReadingValue
				{
					Status = ReadingStatus.LowConfidence,
					Value = 0,
					BackgroundColor = UltrasoundColors.Transparent
				};
			}

			var cursorNearestFirstPoint = aScanPoints.PositionAt(firstIndex);
			var cursorNearestSecondPoint = aScanPoints.PositionAt(secondIndex);


			double softGainConvertedValue = _decibelsToAmplitudeConverter.Convert(_softGain.Value);
			double amplitudeAtFirstIndex = aScanPoints.AmplitudeAt(firstIndex) * softGainConvertedValue;
			double amplitudeAtSecondIndex = aScanPoints.AmplitudeAt(secondIndex) * softGainConvertedValue;

			double cursorValue = Interpolation.Linear.Evaluate(cursorNearestFirstPoint.AngleCorrectedDepth, amplitudeAtFirstIndex,
															  cursorNearestSecondPoint.AngleCorrectedDepth, amplitudeAtSecondIndex, cursorPositionInMillimeter);

			return new ReadingValue
			{
				Status = ReadingStatus.Valid,
				Value = ReadingCalculationsUtils.GetAmplitudeBasedOnPercentageMode(cursorValue, _percentMode.Value),
				BackgroundColor = UltrasoundColors.Transparent
			};
		}

		/// <summary>
		/// Line through (x1, y1) and (x2, y2) evaluated at x; for example, (0, 10), (2, 20) and x =
		/// 0.5 give 5 * 0.5 + 10 = 12.5. Equal x1 and x2 divide by zero, which gives infinity or
		/// NaN in double arithmetic.
		/// </summary>
		private double Interpolate(double x1, double y1, double x2, double y2, double x)
		{
			var topMostPortion = (y2 - y1);
			var bottomMostPortion = (x2 - x1);
			var middleMostPortion = (x - x1);
			var value = (topMostPortion / bottomMostPortion) * (middleMostPortion) + y1;
			return value;
		}

		private void OnNewAScanDataAvailable()
		{
			OnSourceChanged();
		}
	}
}
