/*
 * Drives TOFD calibrations and lateral-wave processing for one group and relays their outcome.
 * Each calibration asks the business core for a calibration object bound to the group's business
 * group, passes this instance as its reporter, and feeds it cursor and target positions in
 * microseconds. Lateral-wave operations pass the group identifier and cursor positions converted
 * to distance. Success reports carry a delay in microseconds, which is converted to the current
 * time unit, used to shift both ultrasound cursors, and then forwarded to the wrapped reporter.
 * After each operation, playback is refreshed.
 */
using System;
using BaseUtil.Net.Unit;
using Unit = BaseUtil.Net.Unit;

namespace Minoza.Model.UltrasoundTechnology.Calibration.Tofd
{
	internal class TofdCalibrations : Model.ITofdCalibrations, Model.ITofdCalibrationReporter
	{
		public TofdCalibrations(BusinessCore.IBusinessCore business, IInternalGroup targetGroup,
			Position.IInternalPositionCollection positionCollection, Data.ICursorPositions cursorPositions,
			Model.ITofdCalibrationReporter reporter, Playback.IPlaybackCommandManager playbackCommandManager,
			Inspection.IInternalInspection inspection)
		{
			_business = business;
			_targetGroup = targetGroup;
			_positionCollection = positionCollection;
			_cursorPositions = cursorPositions;
			_reporter = reporter;
			_playbackCommandManager = playbackCommandManager;
			_inspection = inspection;
		}

		/// <summary>
		/// Uses only the reference cursor as the actual entry point, whereas the two-point
		/// calibrations take the earlier of both cursors.
		/// </summary>
		public void CalibrateWedgeDelay()
		{
			_business
				.CreateTofdCalibrations(_targetGroup.BusinessPhasedArrayConventionalGroup, this)
				.CalibrateWedgeDelay(GetReferencePosition(), GetTargetEntryPointPosition());
			
			// Replays at the current data cursor once the business call has returned, so the
			// displayed data is refreshed.
			_playbackCommandManager.PlayAtCurrentDataCursor();
		}

		public void CalibrateWedgeDelayAndPcs()
		{
			// The two cursors give the measured entry-point and backwall times, and the group's
			// TOFD target settings give the expected ones.
			_business.CreateTofdCalibrations(_targetGroup.BusinessPhasedArrayConventionalGroup, this)
				.CalibrateWedgeDelayAndPcs(
					GetActualEntryPointPosition(), GetActualBackwallPosition(),
					GetTargetEntryPointPosition(), GetTargetBackwallPosition());
			
			_playbackCommandManager.PlayAtCurrentDataCursor();
		}

		public void CalibrateWedgeDelayAndCalculateVelocity()
		{
			// Takes the same four positions as the PCS variant; the business side reports a
			// calculated velocity along with the delay.
			_business.CreateTofdCalibrations(_targetGroup.BusinessPhasedArrayConventionalGroup, this)
				.CalibrateWedgeDelayAndCalculateVelocity(
					GetActualEntryPointPosition(), GetActualBackwallPosition(),
					GetTargetEntryPointPosition(), GetTargetBackwallPosition());
			
			_playbackCommandManager.PlayAtCurrentDataCursor();
		}
		
		public void SynchronizeLateralWave()
		{
			var groupIdentifier = _targetGroup.BusinessGroup.GroupIdentifier;

			// The distance scan position and both scan-axis cursors are converted to the distance
			// unit before reaching the business core, whatever unit they are held in.
			var distanceScanPositionInMillimeter = (double) _inspection.DistanceScanPosition.Value.Convert(
				_inspection.DistanceScanPosition.Unit,
				Unit.UnitType.Distance);

			var offset = _cursorPositions.GetAccessorPairForCurrentGroup(Data.AxisType.Scan);
			var measureCursorPositionInMillimeter = offset.Measure.Value.Convert(offset.Measure.Unit,
				Unit.UnitType.Distance);
			var referenceCursorPositionInMillimeter = offset.Reference.Value.Convert(offset.Reference.Unit,
				Unit.UnitType.Distance);
			_business.LateralWave.SynchronizeLateralWave(groupIdentifier, distanceScanPositionInMillimeter,
				referenceCursorPositionInMillimeter, measureCursorPositionInMillimeter, this);
			
			// Refreshes both the span between the cursors and the position at the current data
			// cursor.
			_playbackCommandManager.PlayCurrentGroupBetweenCursors();
			_playbackCommandManager.PlayAtCurrentDataCursor();
		}

		public void ResetSynchronizeLateralWave()
		{
			// Unlike SynchronizeLateralWave, the reset needs no distance scan position, only the
			// scan-axis cursors.
			var groupIdentifier = _targetGroup.BusinessGroup.GroupIdentifier;

			var offset = _cursorPositions.GetAccessorPairForCurrentGroup(Data.AxisType.Scan);

			var measureCursorPositionInMillimeter = offset.Measure.Value.Convert(offset.Measure.Unit,
				Unit.UnitType.Distance);
			var referenceCursorPositionInMillimeter = offset.Reference.Value.Convert(offset.Reference.Unit,
				Unit.UnitType.Distance);

			_business.LateralWave.ResetToOriginalData(
				groupIdentifier,
				referenceCursorPositionInMillimeter,
				measureCursorPositionInMillimeter,
				this);
			
			_playbackCommandManager.PlayCurrentGroupBetweenCursors();
			_playbackCommandManager.PlayAtCurrentDataCursor();
		}

		public void RemoveLateralWave()
		{
			var groupIdentifier = _targetGroup.BusinessGroup.GroupIdentifier;

			var distanceScanPositionInMillimeter = (double) _inspection.DistanceScanPosition.Value.Convert(
				_inspection.DistanceScanPosition.Unit,
				Unit.UnitType.Distance);

			var offset = _cursorPositions.GetAccessorPairForCurrentGroup(Data.AxisType.Scan);
			var measureCursorPositionInMillimeter = offset.Measure.Value.Convert(offset.Measure.Unit,
				Unit.UnitType.Distance);
			var referenceCursorPositionInMillimeter = offset.Reference.Value.Convert(offset.Reference.Unit,
				Unit.UnitType.Distance);
			// Removal takes the same converted inputs as synchronization.
			_business.LateralWave.RemoveLateralWave(groupIdentifier, distanceScanPositionInMillimeter,
				referenceCursorPositionInMillimeter, measureCursorPositionInMillimeter, this);
			
			_playbackCommandManager.PlayCurrentGroupBetweenCursors();
			_playbackCommandManager.PlayAtCurrentDataCursor();
		}

		public void ResetRemoveLateralWave()
		{
			var groupIdentifier = _targetGroup.BusinessGroup.GroupIdentifier;

			var offset = _cursorPositions.GetAccessorPairForCurrentGroup(Data.AxisType.Scan);

			var measureCursorPositionInMillimeter = offset.Measure.Value.Convert(offset.Measure.Unit,
				Unit.UnitType.Distance);
			var referenceCursorPositionInMillimeter = offset.Reference.Value.Convert(offset.Reference.Unit,
				Unit.UnitType.Distance);

			// Returns to the synchronized data rather than the original data, unlike
			// ResetSynchronizeLateralWave.
			_business.LateralWave.ResetToSynchronizedData(
				groupIdentifier,
				referenceCursorPositionInMillimeter,
				measureCursorPositionInMillimeter,
				this);
			
			_playbackCommandManager.PlayCurrentGroupBetweenCursors();
			_playbackCommandManager.PlayAtCurrentDataCursor();
		}

		/// <inheritdoc/>
		public void ReportWedgeDelayCalibrationSuccess(double delayDifference)
		{
			// The same converted value is used both to shift the cursors and in the forwarded
			// report.
			var delayDifferenceInUlrasoundUnit = ConvertDelayDifference(delayDifference);
			OffsetUltrasoundCursors(delayDifferenceInUlrasoundUnit);

			_reporter.ReportWedgeDelayCalibrationSuccess(delayDifferenceInUlrasoundUnit);
		}

		/// <inheritdoc/>
		public void ReportWedgeDelayCalibrationFailure()
		{
			// Failures leave the cursors untouched and are forwarded as they are.
			_reporter.ReportWedgeDelayCalibrationFailure();
		}

		/// <inheritdoc/>
		public void ReportWedgeDelayAndPcsCalibrationSuccess(double delayDifference)
		{
			var delayDifferenceInUlrasoundUnit = ConvertDelayDifference(delayDifference);
			OffsetUltrasoundCursors(delayDifferenceInUlrasoundUnit);

			_reporter.ReportWedgeDelayAndPcsCalibrationSuccess(delayDifferenceInUlrasoundUnit);
		}

		/// <inheritdoc/>
		public void ReportWedgeDelayAndPcsCalibrationFailure()
		{
			_reporter.ReportWedgeDelayAndPcsCalibrationFailure();
		}

		/// <inheritdoc/>
		public void ReportWedgeDelayAndVelocityCalibrationSuccess(double delayDifference, double calculatedVelocity)
		{
			var delayDifferenceInUlrasoundUnit = ConvertDelayDifference(delayDifference);
			OffsetUltrasoundCursors(delayDifferenceInUlrasoundUnit);

			// Only the velocity is converted here, from metres per second to the current velocity
			// unit.
			_reporter.ReportWedgeDelayAndVelocityCalibrationSuccess(delayDifferenceInUlrasoundUnit,
				ConvertVelocity(calculatedVelocity));
		}

		/// <inheritdoc />
		public void ReportWedgeDelayAndVelocityCalibrationFailure()
		{
			_reporter.ReportWedgeDelayAndVelocityCalibrationFailure();
		}

		public void ReportLateralWaveProcessingSuccess()
		{
			_reporter.ReportLateralWaveProcessingSuccess();
		}

		public void ReportLateralWaveProcessingFailure(Model.LateralWaveProcessingFailureType failureType, Exception exception = null)
		{
			_reporter.ReportLateralWaveProcessingFailure(failureType, exception);
		}

		private double GetTargetBackwallPosition()
		{
			return GetTargetPositionInMicrosecond(_targetGroup.FormationSettings.Conventional.Value.TofdTargetBackwallDistance);
		}

		private double GetActualBackwallPosition()
		{
			double reference = GetUltrasoundPositionInMicrosecond(Position.PositionType.Reference);
			double measure = GetUltrasoundPositionInMicrosecond(Position.PositionType.Measure);
			// The larger, later cursor time is taken as the backwall, whichever cursor sits there.
			return Math.Max(reference, measure);
		}

		private double GetTargetEntryPointPosition()
		{
			return GetTargetPositionInMicrosecond(_targetGroup.FormationSettings.Conventional.Value.TofdTargetEntryPointDistance);
		}

		private double GetActualEntryPointPosition()
		{
			double reference = GetUltrasoundPositionInMicrosecond(Position.PositionType.Reference);
			double measure = GetUltrasoundPositionInMicrosecond(Position.PositionType.Measure);
			// The smaller, earlier cursor time is the entry point; for example, reference 12 µs
			// and measure 30 µs give an entry point of 12 and a backwall of 30.
			return Math.Min(reference, measure);
		}

		// A target is a time (microseconds, as the cursors' positions) or a depth: the time of the TOFD path from that depth, from
		// probe to probe (their separation) at the group's velocity.
		private double GetTargetPositionInMicrosecond(BaseUtil.Net.Value.Presentation.INumericProperty<double> target)
		{
			// A target held in a unit convertible to microseconds is simply converted.
			if (UnitUtils.IsConversionPossible(target.Unit, Unit.UnitType.Microsecond))
			{
				return target.Value.Convert(target.Unit, Unit.UnitType.Microsecond);
			}

			// Example: separation 0.1 m, depth 0.04 m and velocity 5900 m/s give
			// 2·√(0.05²+0.04²)/5900 ≈ 21.7e-6 s, so about 21.7 µs. A missing probe separation
			// counts as zero, leaving twice the depth over the velocity.
			double depth = target.Value.Convert(target.Unit, Unit.UnitType.Meter);
			var separation = _targetGroup.SourceProbeAssembly.Value.ProbeSeparation;
			double halfSeparation = (separation?.Value.Convert(separation.Unit, Unit.UnitType.Meter) ?? 0) / 2;
			var velocity = _targetGroup.Velocity.TotalVelocity;
			return 2 * Math.Sqrt(halfSeparation * halfSeparation + depth * depth) / velocity.Value.Convert(velocity.Unit, Unit.UnitType.MeterPerSecond) * 1e6;
		}

		private double GetReferencePosition()
		{
			return GetUltrasoundPositionInMicrosecond(Position.PositionType.Reference);
		}

		private void OffsetUltrasoundCursors(double delayDifference)
		{
			// Both cursors move by the same amount, so the gap between them is kept; a difference
			// of 1.5 turns 10 and 14 into 8.5 and 12.5. The accessor pair is disposed after both
			// writes.
			using (var offset = _cursorPositions.CreateAccessorPair(Data.AxisType.Ultrasound, _targetGroup.ID))
			{
				offset.Reference.Value -= delayDifference;
				offset.Measure.Value -= delayDifference;
			}
		}

		/// <exception cref="InvalidOperationException">IInternalPositionCollection.GetPositions() returned an unexpected number of elements.</exception>
		private Position.Position GetUltrasoundPosition(Position.PositionType positionType)
		{
			// Positions are looked up by axis, type and group ID; anything other than exactly one
			// match is treated as an error.
			var p = _positionCollection.GetPositions(Data.AxisType.Ultrasound, positionType, (int) _targetGroup.ID);

			if (p.Count != 1)
			{
				throw new InvalidOperationException(
					$"IInternalPositionCollection.GetPositions({Data.AxisType.Ultrasound}, {positionType}, {_targetGroup.ID}) should return exactly one position.");
			}

			return p[0];
		}

		/// <exception cref="InvalidOperationException">IInternalPositionCollection.GetPositions() returned an unexpected number of elements.</exception>
		private double GetUltrasoundPositionInMicrosecond(Position.PositionType positionType)
		{
			var p = GetUltrasoundPosition(positionType);
			return p.Value.Convert(p.Unit, Unit.UnitType.Microsecond);
		}

		private static double ConvertDelayDifference(double delayDifference)
		{
			// Converts from microseconds to the time unit currently selected in Tool.Units, which
			// is read at call time.
			return delayDifference.Convert(Unit.UnitType.Microsecond, Tool.Units.Instance.TimeUnitType.Value);
		}

		private static double ConvertVelocity(double velocityInMeterPerSeconds)
		{
			return velocityInMeterPerSeconds.Convert(Unit.UnitType.MeterPerSecond,
				Tool.Units.Instance.VelocityUnitType.Value);
		}


		/// <summary>
		/// Source of the distance scan position used by synchronize and remove.
		/// </summary>
		private readonly Inspection.IInternalInspection _inspection;

		private readonly Playback.IPlaybackCommandManager _playbackCommandManager;
		
		/// <summary>
		/// The group whose business group, identifier, target distances, probe separation and
		/// velocity all calculations use.
		/// </summary>
		private readonly IInternalGroup _targetGroup;

		private readonly Position.IInternalPositionCollection _positionCollection;

		/// <summary>
		/// Receives every report after local conversion and cursor shifting.
		/// </summary>
		private readonly Model.ITofdCalibrationReporter _reporter;

		private readonly BusinessCore.IBusinessCore _business;
		
		private readonly Data.ICursorPositions _cursorPositions;
	}
}
