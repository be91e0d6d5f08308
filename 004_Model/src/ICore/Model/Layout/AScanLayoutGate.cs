using BaseUtil.Net.Unit;
using BaseUtil.Net.Value.Presentation;
using FoundationCLI.Geometry3D;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Gate;
using UltrasoundFoundation;
using UltrasoundFoundation.Unit;
using System;
using Minoza.Model.Layout.Axes;
using Minoza.Model.Layout.Data;
using IAxis = Minoza.Model.Layout.Axes.IAxis;
using Minoza.Model.Tool;

namespace Minoza.Model.Layout
{
    /// <summary>
    /// Extend <see cref="Minoza.Model.UltrasoundTechnology.Gate.IGate"/> with will provide some additional properties
    /// useful for the display
    /// </summary>
    internal sealed class AScanLayoutGate : Minoza.Model.Layout.Data.IGate
    {
        /// <summary>
        /// This converter is built once and reused. Its Angle is overwritten on every GetConverter
        /// call, so all properties share the latest refracted angle.
        /// </summary>
        private readonly UltrasoundFoundation.Unit.UltrasoundUnitConverter<double> _gateToAxisPathConverter;

        private readonly Minoza.Model.UltrasoundTechnology.Gate.IGate _gate;
        private readonly IAxis _ultrasoundAxis;
        private readonly IAxis _amplitudeAxis;
        private readonly IValueProperty<IContext> _contextSelector;
        private readonly AScanSynchronizationType _ascanSynchronizationType;

        /// <summary>
        /// Get the gate index.
        /// </summary>
        public int Id => (int)_gate.ID;

        /// <summary>
        /// Get the gate start absolute position, i.e the gate start according to the probe and the material.
        /// </summary>
        public double AbsoluteStart => GetConverter().Convert(_gate.Start.Value);

        /// <summary>
        /// Get the gate width absolute value.
        /// </summary>
        public double AbsoluteWidth => GetConverter().Convert(_gate.Width.Value);

        /// <summary>
        /// Get the gate threshold absolute value.
        /// </summary>
        public double AbsoluteThreshold => _gate.Threshold.Value;

        /// <summary>
        /// Get the gate start relative position, i.e the gate start in proportion of the displayed axis range.
        /// </summary>
        public double RatioOfUltrasoundAxisStart
        {
            get
            {
                double gateStart = GetConvertedGateStart();
                // Example: axis start 10, range 40 and converted gate start 20 give (20 - 10) / 40
                // = 0.25. The ratio falls outside 0..1 when the gate lies outside the displayed
                // range, and a zero range yields an infinite or NaN double rather than an
                // exception.
                double ratio = (gateStart - _ultrasoundAxis.Start.Value) / _ultrasoundAxis.Range.Value;
                return ratio;
            }
        }

        /// <summary>
        /// Get the gate width relative position, i.e the gate width in proportion of the displayed axis range.
        /// </summary>
        public double RatioOfUltrasoundAxisWidth => GetConverter().Convert(_gate.Width.Value) / _ultrasoundAxis.Range.Value;

        /// <summary>
        /// Get the gate threshold relative position, i.e the gate threshold in proportion of the displayed axis range.
        /// </summary>
        public double RatioOfAmplitudeAxisThreshold => (_gate.Threshold.Value - _amplitudeAxis.Start.Value) / _amplitudeAxis.Range.Value;

        /// <summary>
        /// Get False if the gate is disabled.
        /// </summary>
        public bool IsEnabled => _gate.IsEnabled.Value;

        /// <summary>
        /// Get True if one gate is in edition
        /// </summary>
        public bool IsEditing => _gate.IsEditing.Value;

        /// <summary>
        /// Get True if the gate is synchronized with something (TCG data, calibration).
        /// </summary>
        public bool IsSynchronized => _gate.SynchronizationType.Value != GateSynchronizationType.None;

        /// <summary>
        /// Synchronization type of the ascan.
        /// </summary>
        public AScanSynchronizationType AscanSynchronizationType => _ascanSynchronizationType;

        /// <summary>
        /// Get whether the gate start and width is updated from the internal data cycle of the Vantage RT (gate synchronized with TCG or gate generation in PA/PR),
        /// or from an acquisition performed in the context of the application (equipment mode where a data cycle is manually loaded).
        /// </summary>
        public bool IsUpdatedFromDataCycle => IsSynchronized || ((_gate.ID == 0) && (_ascanSynchronizationType == AScanSynchronizationType.Wedge));

        /// <summary>
        /// Construct a new instance of <see cref="AScanLayoutGate"/>.
        /// </summary>
        /// <param name="gate">The gate that will be proxied by the <see cref="AScanLayoutGate"/>.</param>
        /// <param name="ultrasoundAxis">The <see cref="IAxis"/> used to place the gate horizontally.</param>
        /// <param name="amplitudeAxis">The <see cref="IAxis"/> used to place the gate vertically.</param>
        /// <param name="contextSelector">The context used to determine the current angle used for gate/axis coordinate conversions.</param>
        /// <param name="ascanSynchronizationType">The synchronization type of the ascan data.</param>
        public AScanLayoutGate(Minoza.Model.UltrasoundTechnology.Gate.IGate gate, IAxis ultrasoundAxis, IAxis amplitudeAxis, IValueProperty<IContext> contextSelector,
            UltrasoundCorrectionType ultrasoundCorrectionType, AScanSynchronizationType ascanSynchronizationType)
        {
            // contextSelector.Value is not checked here but is dereferenced when the converter is
            // built.
            if (gate == null)
            {
                throw new ArgumentNullException(nameof(gate));
            }
            if (ultrasoundAxis == null)
            {
                throw new ArgumentNullException(nameof(ultrasoundAxis));
            }
            if (amplitudeAxis == null)
            {
                throw new ArgumentNullException(nameof(amplitudeAxis));
            }
            if (contextSelector == null)
            {
                throw new ArgumentNullException(nameof(contextSelector));
            }
            _contextSelector = contextSelector;
            // The gate side applies refraction only for amplitude-configured gates, and the axis
            // side only for depth correction. The angle read here is only the initial one, because
            // GetConverter refreshes it before every conversion. _contextSelector must be assigned
            // first, and its Value and BeamPositioning must be non-null at this point.
            _gateToAxisPathConverter = new UltrasoundFoundation.Unit.UltrasoundUnitConverter<double>(
                UnitType.Millimeter, PathCorrectionType.Time, gate.ConfigurationType.Value == GateConfigurationType.Amplitude ? AngleCorrectionType.Refraction : AngleCorrectionType.None,
                UnitType.Millimeter, PathCorrectionType.Time, ultrasoundCorrectionType == UltrasoundCorrectionType.Depth ? AngleCorrectionType.Refraction : AngleCorrectionType.None,
                1, UnitType.MetersPerSecond, _contextSelector.Value.BeamPositioning.RefractedAngle.Value, UnitType.Material);
            _gate = gate;
            _ultrasoundAxis = ultrasoundAxis;
            _amplitudeAxis = amplitudeAxis;
            _ascanSynchronizationType = ascanSynchronizationType;
        }

        /// <summary>
        /// Only the ratio uses this rule. AbsoluteStart always converts the gate start.
        /// </summary>
        private double GetConvertedGateStart()
        {
            // Gate 0 on a wedge-synchronized A-scan is centred on the axis origin. A width of 4
            // gives a start of -2, taken from the gate's own width without going through the
            // converter.
            if ((_gate.ID == 0) && (_ascanSynchronizationType == AScanSynchronizationType.Wedge))
            {
                return _gate.Width.Value / -2;
            }
            return GetConverter().Convert(_gate.Start.Value);
        }

        /// <summary>
        /// Manage conversions between the gate coordinate system and the display coordinate system
        /// because they may differ. Gate may be compute from the probe position or from the specimen.
        /// Display is always related to the specimen.
        /// </summary>
        private UltrasoundFoundation.Unit.UltrasoundUnitConverter<double> GetConverter()
        {
            // The angle is refreshed before the converter is returned, so each conversion uses the
            // current refracted angle.
            UpdateAngle();
            return _gateToAxisPathConverter;
        }

        /// <summary>
        /// We do not listen the refracted angle to avoid a systematic recalculation of the converter
        /// as this property can change very often (send by processing submodule).
        /// Instead, each time it is used, we update the angle.
        /// </summary>
        private void UpdateAngle()
        {
            _gateToAxisPathConverter.Angle = _contextSelector.Value.BeamPositioning.RefractedAngle.Value;
        }
    }
}
