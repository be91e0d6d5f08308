/*
 * Converts a TOFD time into a depth using the current velocity and probe separation, and builds
 * such a converter for a group. TryConvert reads both properties on each call, first syncing its
 * unit converters to their current units. It then evaluates (v/2)²·t² − (PCS/2)² and returns the
 * square root. The factory accepts only conventional TOFD formations whose probe assembly has a
 * receiver. It wires the current wave type's total velocity and the probe separation into the
 * converter.
 */
using System;
using BaseUtil.Net.Value.Presentation;
using Unit = BaseUtil.Net.Unit;

namespace Minoza.Model.UltrasoundTechnology.Calibration.Tofd
{
	internal sealed class TofdMeasurementValueConverter : ILimitedValueConverter<double>
	{
		/// <summary>
		/// Radicands below this value fail conversion; values between it and zero yield a depth of
		/// zero.
		/// </summary>
		private const double Tolerance = -2;
		
		private readonly IReadOnlyNumericProperty<double> _velocitySource;
		private readonly IReadOnlyNumericProperty<double> _pcsSource;
		
		private readonly Unit.IUnitConverter<double> _velocityUnitConverter;
		private readonly Unit.IUnitConverter<double> _distanceUnitConverter;

		public TofdMeasurementValueConverter(IReadOnlyNumericProperty<double> velocitySource, IReadOnlyNumericProperty<double> pcsSource)
		{
			if (velocitySource == null)
			{
				throw new ArgumentNullException(nameof(velocitySource));
			}

			if (pcsSource == null)
			{
				throw new ArgumentNullException(nameof(pcsSource));
			}

			_velocitySource = velocitySource;
			_pcsSource = pcsSource;

			// These map from each property's unit to the velocity and distance unit types; their
			// source units are reset on every conversion.
			_velocityUnitConverter = new Unit.UnitConverter<double>(Unit.UnitType.Velocity, _velocitySource.Unit);
			_distanceUnitConverter = new Unit.UnitConverter<double>(Unit.UnitType.Distance, _pcsSource.Unit);
		}

		/// <inheritdoc/>
		public bool TryConvert(double valueInMicroseconds, out double resultInDistanceUnit, bool convertBack = true)
		{
			// The properties' units can change after construction, so the converters are
			// re-pointed before the values are read.
			UpdateConvertersToCurrentUnitSystem();
			
			double velocityInMillimetersPerMicroseconds = _velocityUnitConverter.Convert(_velocitySource.Value);
			double pcsInMillimeters = _distanceUnitConverter.Convert(_pcsSource.Value);

			// Rounding to five decimals turns tiny negatives into zero. Example: velocity 6, time
			// 20 and PCS 100 give 3²·400 − 50² = 1100, a depth of about 33.17; time 10 gives
			// −1600, which fails.
			double radicand = Math.Round(GetRadicandInMillimeters(valueInMicroseconds, velocityInMillimetersPerMicroseconds,
				 pcsInMillimeters), 5);

			if (radicand < Tolerance)
			{
				resultInDistanceUnit = 0;
				return false;
			}

			double resultInMillimeter = radicand >= 0 ? Math.Sqrt(radicand) : 0;

			// Without convertBack the result stays in millimetres.
			resultInDistanceUnit = convertBack ? _distanceUnitConverter.ConvertBack(resultInMillimeter) : resultInMillimeter;
			return true;
		}

		private void UpdateConvertersToCurrentUnitSystem()
		{
			_velocityUnitConverter.SourceUnit = _velocitySource.Unit;
			_distanceUnitConverter.SourceUnit = _pcsSource.Unit;
		}

		private static double GetRadicandInMillimeters(double valueInMicroseconds,
			double velocityInMillimetersPerMicrosecond, double pcsInMillimeters)
		{
			// Half of velocity times time is the path from one probe to the reflector, and half
			// the PCS is the horizontal leg of that right triangle, so the remainder is depth
			// squared.
			return Math.Pow(velocityInMillimetersPerMicrosecond / 2, 2) * Math.Pow(valueInMicroseconds, 2) -
				   Math.Pow(pcsInMillimeters / 2, 2);
		}
	}
	
	internal static class TofdMeasurementValueConverterFactory
	{
		/// <summary>
		/// Rejects non-conventional formations, conventional formations using another technique,
		/// and probe assemblies without a receiver, each with an exception.
		/// </summary>
		public static TofdMeasurementValueConverter Create(IInternalGroup targetGroup)
		{
			var internalFormationSettings = targetGroup.InternalFormationSettings;

			if (internalFormationSettings.Type.Value != Model.UltrasoundTechnology.FormationType.Conventional)
			{
				throw new ArgumentException($"Cannot create a TOFD converter that targets a '{internalFormationSettings.Type}' formation.", nameof(targetGroup));
			}

			if (internalFormationSettings.Conventional.Value.InspectionTechnique.Value !=
			    SingleElement.InspectionTechnique.TimeOfFlightDiffraction)
			{
				throw new ArgumentException("Cannot create a TOFD converter that targets a non-TOFD formation.", nameof(targetGroup));
			}

			var probeAssembly = targetGroup.SourceProbeAssembly.Value;

			if (!probeAssembly.HasReceiver.Value)
			{
				throw new InvalidOperationException("A TOFD formation must have a receiver.");
			}

			// Captures the total velocity property of the wave type current at creation; the
			// converter keeps reading that property afterwards.
			var velocitySource = Model.Tool.VelocityAccess.GetCurrentWaveTypeVelocity(targetGroup.Velocity).TotalVelocity;
			var pcsSource = probeAssembly.ProbeSeparation;

			return new TofdMeasurementValueConverter(velocitySource, pcsSource);
		}
	}
}
