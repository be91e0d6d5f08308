/*
 * Holds the start and end limits of the amplitude and distance palettes, plus a range for each, as
 * bounded, unit-aware numeric properties. The backing double fields are the one source of truth:
 * each bounded value reads and writes them through delegates, and each property wraps a bounded
 * value to add unit handling. Range is not stored; it is computed as end minus start, and setting
 * it moves the end. Change triggers on start and end re-notify the matching range, so range
 * observers refresh when either limit moves. The distance properties are built only when thickness
 * settings are supplied and stay null otherwise, while the palette mode choice is always created.
 */
using System;
using System.Collections.Generic;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Math;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using Minoza.Model.Diagnostic;
using Minoza.Model.Extensions;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology.Gate;

namespace Minoza.Model.Display.Palette
{
    internal sealed class PalettesState : IPalettesState, IDisposable
    {
        /// <summary>
        /// One resolution of 0.01 is applied to all six bounded values: percent for the amplitude
        /// ones and millimetres for the distance ones.
        /// </summary>
        private const double DistancePaletteResolution = 0.01;

        /// <summary>
        /// The amplitude defaults span 0 to 100 percent; the setters keep start strictly below end.
        /// </summary>
        private double _amplitudePaletteStartValue = 0;
        private double _amplitudePaletteEndValue = 100;
        /// <summary>
        /// Stored in millimetres whatever the display unit is; they stay 0 when no thickness
        /// settings are given.
        /// </summary>
        private double _distancePaletteStartValue;
        private double _distancePaletteEndValue;

        /// <summary>
        /// Kept so that each registration method runs only once; the same triggers are also listed
        /// in _observers so Dispose can release them.
        /// </summary>
        private PropertyChangeActionTrigger _amplitudePaletteStartActionTrigger;
        private PropertyChangeActionTrigger _amplitudePaletteEndActionTrigger;
        private PropertyChangeActionTrigger _distancePaletteStartActionTrigger;
        private PropertyChangeActionTrigger _distancePaletteEndActionTrigger;

        private readonly NumericProperty<double> _amplitudePaletteStart;
        public INumericProperty<double> AmplitudePaletteStart => _amplitudePaletteStart;
        private readonly NumericProperty<double> _amplitudePaletteEnd;
        public INumericProperty<double> AmplitudePaletteEnd => _amplitudePaletteEnd;
        /// <summary>
        /// Kept so the range setter can announce the end change it makes.
        /// </summary>
        private readonly BoundedValue<double> _boundedAmplitudePaletteEnd;
        /// <summary>
        /// Kept so the start and end triggers can notify the range when either limit moves.
        /// </summary>
        private readonly BoundedValue<double> _boundedAmplitudePaletteRange;
        private readonly NumericProperty<double> _amplitudePaletteRange;
        public INumericProperty<double> AmplitudePaletteRange => _amplitudePaletteRange;
        private readonly NumericProperty<double> _distancePaletteStart;
        public INumericProperty<double> DistancePaletteStart => _distancePaletteStart;
        private readonly NumericProperty<double> _distancePaletteEnd;
        private readonly BoundedValue<double> _boundedDistancePaletteEnd;
        public INumericProperty<double> DistancePaletteEnd => _distancePaletteEnd;
        private readonly BoundedValue<double> _boundedDistancePaletteRange;
        private readonly NumericProperty<double> _distancePaletteRange;
        public INumericProperty<double> DistancePaletteRange => _distancePaletteRange;
        public IChoiceProperty<CScanPaletteMode> DistancePaletteMode { get; }

        /// <summary>
        /// Every trigger created by the registration methods, disposed and cleared in Dispose.
        /// </summary>
        private readonly List<PropertyChangeActionTrigger> _observers = new List<PropertyChangeActionTrigger>();

        /// <summary>
        /// The two palette delegates become delegated boundaries, so the amplitude start and end
        /// limits follow whatever the callers return at evaluation time; a null thicknessSettings
        /// leaves every distance property null.
        /// </summary>
        internal PalettesState(IThicknessSettings thicknessSettings, Func<double> getMinimumPalette, Func<double> getMaximumPalette)
        {
            {
                Action<string> handlePropertyLogging = DiagnosticSingleton.HandlePropertyLogging;
                // Both builders come from a pool and are reused, so each build below is preceded
                // by Reset; without it, the previous value's settings would carry over.
                var builder = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>(handlePropertyLogging);
                var propertyBuilder = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(handlePropertyLogging);
                // The write path goes through SetAmplitudePaletteStart, so values that are not
                // below the current end are dropped.
                BoundedValue<double> boundedAmplitudePaletteStart = builder.SetValue(() => _amplitudePaletteStartValue, SetAmplitudePaletteStart)
                    .SetDelegatedBoundary(getMinimumPalette, getMaximumPalette)
                    .SetFixedResolution(DistancePaletteResolution)
                    .SetUnitType(UnitType.Percentage)
                    .BuildResult("AmplitudePaletteStart_Value");
                _amplitudePaletteStart = propertyBuilder.SetSourceValue(boundedAmplitudePaletteStart)
                    .SetUnit(UnitType.Percentage)
                    .AddDefaultUnitParameters(UnitType.Percentage)
                    .BuildResult("AmplitudePaletteStart_Property");

                builder.Reset();
                _boundedAmplitudePaletteEnd = builder.SetValue(() => _amplitudePaletteEndValue, SetAmplitudePaletteEnd)
                    .SetDelegatedBoundary(getMinimumPalette, getMaximumPalette)
                    .SetFixedResolution(DistancePaletteResolution)
                    .SetUnitType(UnitType.Percentage)
                    .BuildResult("AmplitudePaletteEnd_Value");
                propertyBuilder.Reset();
                _amplitudePaletteEnd = propertyBuilder.SetSourceValue(_boundedAmplitudePaletteEnd)
                    .SetUnit(UnitType.Percentage)
                    .AddDefaultUnitParameters(UnitType.Percentage)
                    .BuildResult("AmplitudePaletteEnd_Property");

                builder.Reset();
                // The range has a fixed boundary of 0 to 200 percent, not the delegated palette
                // boundary.
                _boundedAmplitudePaletteRange = builder.SetValue(GetAmplitudePaletteRange, SetAmplitudePaletteRange)
                    .SetFullBoundary(0, 200)
                    .SetFixedResolution(DistancePaletteResolution)
                    .SetUnitType(UnitType.Percentage)
                    .BuildResult("AmplitudePaletteRange_Value");
                propertyBuilder.Reset();
                _amplitudePaletteRange = propertyBuilder.SetSourceValue(_boundedAmplitudePaletteRange)
                    .SetUnit(UnitType.Percentage)
                    .AddDefaultUnitParameters(UnitType.Percentage).BuildResult("AmplitudePaletteRange_Property");

                if (thicknessSettings != null)
                {
                    // The thickness values are treated as being in the current distance unit and
                    // converted to millimetres; for inch the factor is 25.4, so 0.5 becomes 12.7
                    // mm.
                    var toMillimeterConversionFactor = UnitUtils.GetConversionFactor(Units.Instance.DistanceUnitType.ChoiceValue.Value, UnitType.Millimeter);
                    _distancePaletteStartValue = toMillimeterConversionFactor * thicknessSettings.ThicknessMinimum.Value;
                    _distancePaletteEndValue = toMillimeterConversionFactor * thicknessSettings.ThicknessMaximum.Value;
                    // Both limits are snapped to the 0.01 mm resolution so the initial values sit
                    // on the same grid as every later write.
                    _distancePaletteStartValue = Rounding.RoundToResolutionLikeMXU42(_distancePaletteStartValue, DistancePaletteResolution);
                    _distancePaletteEndValue = Rounding.RoundToResolutionLikeMXU42(_distancePaletteEndValue, DistancePaletteResolution);

                    // Start, end and range all share one boundary, taken from the minimum of
                    // ThicknessMinimum and the maximum of ThicknessMaximum.
                    var distancePaletteBoundaryMin = toMillimeterConversionFactor * thicknessSettings.ThicknessMinimum.Minimum;
                    var distancePaletteBoundaryMax = toMillimeterConversionFactor * thicknessSettings.ThicknessMaximum.Maximum;
                    distancePaletteBoundaryMin = Rounding.RoundToResolutionLikeMXU42(distancePaletteBoundaryMin, DistancePaletteResolution);
                    distancePaletteBoundaryMax = Rounding.RoundToResolutionLikeMXU42(distancePaletteBoundaryMax, DistancePaletteResolution);

                    builder.Reset();
                    // The start setter writes the field directly without comparing it to the end,
                    // unlike the amplitude start.
                    BoundedValue<double> boundedDistancePaletteStart = builder.SetValue(() => _distancePaletteStartValue, val => _distancePaletteStartValue = val)
                        .SetFullBoundary(distancePaletteBoundaryMin, distancePaletteBoundaryMax)
                        .SetFixedResolution(DistancePaletteResolution)
                        .SetUnitType(UnitType.Millimeter)
                        .BuildResult("DistancePaletteStart_Value");
                    propertyBuilder.Reset();
                    // The bounded value stays in millimetres while the property presents it in the
                    // current distance unit; both millimetre and inch parameters are registered.
                    _distancePaletteStart = propertyBuilder.SetSourceValue(boundedDistancePaletteStart)
                        .SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
                        .AddDefaultUnitParameters(UnitType.Millimeter)
                        .AddDefaultUnitParameters(UnitType.Inch)
                        .BuildResult("DistancePaletteStart_Property");

                    builder.Reset();
                    _boundedDistancePaletteEnd = builder.SetValue(() => _distancePaletteEndValue, SetDistancePaletteEnd)
                        .SetFullBoundary(distancePaletteBoundaryMin, distancePaletteBoundaryMax)
                        .SetFixedResolution(DistancePaletteResolution)
                        .SetUnitType(UnitType.Millimeter)
                        .BuildResult("DistancePaletteEnd_Value");
                    propertyBuilder.Reset();
                    _distancePaletteEnd = propertyBuilder.SetSourceValue(_boundedDistancePaletteEnd)
                        .SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
                        .AddDefaultUnitParameters(UnitType.Millimeter)
                        .AddDefaultUnitParameters(UnitType.Inch)
                        .BuildResult("DistancePaletteEnd_Property");

                    builder.Reset();
                    // The range reuses the thickness boundary of start and end, and its setter
                    // moves the end through SetDistancePaletteEnd.
                    _boundedDistancePaletteRange = builder.SetValue(GetDistancePaletteRange, SetDistancePaletteRange)
                        .SetFullBoundary(distancePaletteBoundaryMin, distancePaletteBoundaryMax)
                        .SetFixedResolution(DistancePaletteResolution)
                        .SetUnitType(UnitType.Millimeter)
                        .BuildResult("DistancePaletteRange_Value");
                    propertyBuilder.Reset();
                    _distancePaletteRange = propertyBuilder.SetSourceValue(_boundedDistancePaletteRange)
                        .SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
                        .AddDefaultUnitParameters(UnitType.Millimeter)
                        .AddDefaultUnitParameters(UnitType.Inch)
                        .BuildResult("DistancePaletteRange_Property");
                }

                // Only Linear and Sigmoid are offered, with Linear as the initial choice.
                var choiceValue = new ChoiceValueBuilder<CScanPaletteMode>()
                    .SetValue(CScanPaletteMode.Linear)
                    .SetAvailableItemsLocal(new List<CScanPaletteMode> { CScanPaletteMode.Linear, CScanPaletteMode.Sigmoid })
                    .BuildResult();
                DistancePaletteMode = new ChoicePropertyBuilder<CScanPaletteMode>()
                    .SetSourceValue(choiceValue)
                    .BuildResult();
            }
            // Registration must come after all properties are built, because the triggers attach
            // to them.
            RegisterToAmplitudeChanges();
            RegisterToDistanceChanges();
        }

        /// <summary>
        /// Triggers are disposed before the properties they observe; the distance properties use
        /// null-conditional calls because they are null without thickness settings.
        /// </summary>
        public void Dispose()
        {
            _observers.ForEach(observer => observer.Dispose());
            _observers.Clear();
            _amplitudePaletteStart.Dispose();
            _amplitudePaletteEnd.Dispose();
            _distancePaletteStart?.Dispose();
            _distancePaletteEnd?.Dispose();
        }

        private void RegisterToAmplitudeChanges()
        {
            // Guards against registering twice, which would add duplicate triggers to _observers.
            if (_amplitudePaletteStartActionTrigger != null || _amplitudePaletteEndActionTrigger != null) return;

            _amplitudePaletteStartActionTrigger = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(AmplitudePaletteStart, OnAmplitudePaletteStartEndChanged);
            _amplitudePaletteEndActionTrigger = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(AmplitudePaletteEnd, OnAmplitudePaletteStartEndChanged);

            _observers.Add(_amplitudePaletteStartActionTrigger);
            _observers.Add(_amplitudePaletteEndActionTrigger);
        }

        private void RegisterToDistanceChanges()
        {
            // Does nothing when the distance properties were not built, leaving the distance range
            // without start/end notifications.
            if (DistancePaletteStart == null || DistancePaletteEnd == null || _distancePaletteStartActionTrigger != null || _distancePaletteEndActionTrigger != null) return;

            _distancePaletteStartActionTrigger = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(DistancePaletteStart, OnDistancePaletteStartEndChanged);
            _distancePaletteEndActionTrigger = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(DistancePaletteEnd, OnDistancePaletteStartEndChanged);

            _observers.Add(_distancePaletteStartActionTrigger);
            _observers.Add(_distancePaletteEndActionTrigger);
        }
        
        /// <summary>
        /// The check is strict and silent: with end at 100, a start of 100 is ignored, while 99.99
        /// is accepted.
        /// </summary>
        private void SetAmplitudePaletteStart(double value)
        {
            if (value < _amplitudePaletteEndValue)
            {
                _amplitudePaletteStartValue = value;
            }
        }
        
        /// <summary>
        /// Symmetric to the start setter: the end must be strictly greater than start, otherwise
        /// the write is dropped.
        /// </summary>
        private void SetAmplitudePaletteEnd(double value)
        {
            if (value > _amplitudePaletteStartValue)
            {
                _amplitudePaletteEndValue = value;
            }
        }

        /// <summary>
        /// Derived on every read; for example, start 20 and end 80 give a range of 60.
        /// </summary>
        private double GetAmplitudePaletteRange()
        {
            return _amplitudePaletteEndValue - _amplitudePaletteStartValue;
        }

        /// <summary>
        /// Moves the end to start plus value, for example start 20 and value 50 give end 70. A
        /// value of 0 or less is rejected by SetAmplitudePaletteEnd. The end is notified explicitly
        /// because this write bypasses its bounded value.
        /// </summary>
        private void SetAmplitudePaletteRange(double value)
        {
            SetAmplitudePaletteEnd(_amplitudePaletteStartValue + value);
            _boundedAmplitudePaletteEnd.NotifyValuePropertyChanged();
        }
        
        /// <summary>
        /// The difference is rounded to the resolution so floating-point residue from the
        /// subtraction does not show up in the range.
        /// </summary>
        private double GetDistancePaletteRange()
        {
            return Rounding.RoundToResolutionLikeMXU42(_distancePaletteEndValue - _distancePaletteStartValue, DistancePaletteResolution);
        }

        /// <summary>
        /// Same pattern as the amplitude range, except that SetDistancePaletteEnd accepts any
        /// value, including one below start.
        /// </summary>
        private void SetDistancePaletteRange(double value)
        {
            SetDistancePaletteEnd(_distancePaletteStartValue + value);
            _boundedDistancePaletteEnd.NotifyValuePropertyChanged();
        }

        private void SetDistancePaletteEnd(double value)
        {
            _distancePaletteEndValue = value;
        }

        /// <summary>
        /// The argument is ignored; only the notification matters, because the range re-reads both
        /// fields when queried.
        /// </summary>
        private void OnAmplitudePaletteStartEndChanged(double unused)
        {
            _boundedAmplitudePaletteRange.NotifyValuePropertyChanged();
        }

        private void OnDistancePaletteStartEndChanged(double unused)
        {
            _boundedDistancePaletteRange.NotifyValuePropertyChanged();
        }
    }
}
