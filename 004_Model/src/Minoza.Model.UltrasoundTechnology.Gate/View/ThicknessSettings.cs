/*
 * Holds the lower and upper thickness limits and the chosen thickness source, and turns them into
 * or out of a ThicknessSettingsSetup. Each limit is a bounded value whose getter reads a private
 * field and whose setter goes through SetMinThickness or SetMaxThickness. These keep the maximum
 * at least 0.01 mm above the minimum, except while ApplySetup loads saved values. A numeric
 * property wraps each limit for display. A specimen subscription resets both limits whenever the
 * pipe or plate thickness changes. The source is restored by matching saved gate, peak and event
 * fields against the available choices.
 */
using BaseUtil.Net.Math;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using Minoza.BusinessCore.Specimen;
using Minoza.Model.File;
using Minoza.Model.Layout;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Setup;
using Minoza.Model.Setup.Enums;
using Minoza.Model.Tool;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Minoza.Model.UltrasoundTechnology.Gate
{
    public sealed class ThicknessSettings : IThicknessSettings, IInternalThicknessSettings, IDisposable
    {
        #region Private Constants

        /// <summary>
        /// The gap kept between minimum and maximum outside setup loading. It is also the first
        /// distance parameter of both numeric properties.
        /// </summary>
        private const double MinimumMinMaxThicknessDeltaInMillimeters = 0.01;
        /// <summary>
        /// Both bounded values get 0.05 to 100000 mm as their full boundary.
        /// </summary>
        private const double MinimumMinMaxThicknessInMillimeters = 0.05;
        private const double MaximumMinMaxThicknessInMillimeters = 100000;

        /// <summary>
        /// A specimen thickness change requests a minimum of 25% and a maximum of 105% of the
        /// thickness: for 20 mm, that is 5 mm and 21 mm.
        /// </summary>
        private const double DefaultThicknessMultiplierMin = 0.25;
        private const double DefaultThicknessMultiplierMax = 0.05;

        #endregion

        #region Private Fields

        /// <summary>
        /// Backing fields read by the bounded values' getter lambdas and written only by
        /// SetMinThickness and SetMaxThickness.
        /// </summary>
        private double _thicknessMinValue;
        private double _thicknessMaxValue;

        /// <summary>
        /// Presentation wrappers over the two bounded values; Dispose releases these.
        /// </summary>
        private NumericProperty<double> _thicknessMinimum;
        private NumericProperty<double> _thicknessMaximum;

        private BoundedValue<double> _minimumThicknessValue;
        private BoundedValue<double> _maximumThicknessValue;

        /// <summary>
        /// The specimen thickness at registration or at the last reset. It lets the handler skip
        /// specimen notifications that leave the thickness unchanged.
        /// </summary>
        private double _lastThickness;
        /// <summary>
        /// True only while ApplySetup writes the saved limits; it lets the setters skip the
        /// ordering clamp.
        /// </summary>
        private bool _isLoadingSetup;

        private readonly IObservableValue<ISpecimen> _specimen;

        #endregion

        #region Public Properties

        /// <summary>
        /// Picks the pipe or plate thickness by part type. With no specimen, or any other part
        /// type, it returns null, and the specimen-driven reset then does nothing.
        /// </summary>
        public IBoundedValue<double> Thickness
        {
            get
            {
                if (_specimen?.Value == null) { return null; }

                switch (_specimen.Value.PartType.Value)
                {
                    case PartType.Pipe: return _specimen.Value.Pipe.Thickness;
                    case PartType.Plate: return _specimen.Value.Plate.Thickness;
                    default: return null;
                }
            }
        }

        public INumericProperty<double> ThicknessMinimum => _thicknessMinimum;

        public INumericProperty<double> ThicknessMaximum => _thicknessMaximum;

        public IBoundedValue<double> MinimumThicknessValue => _minimumThicknessValue;

        public IBoundedValue<double> MaximumThicknessValue => _maximumThicknessValue;

        public ChoiceValue<IThicknessSource> ThicknessSource { get; }

        #endregion

        #region Setup Public Methods

        /// <summary>
        /// The setup must be non-null, because the limits are read from it directly. The limits and
        /// source are built before subscribing, so the baseline thickness is captured only once
        /// everything exists.
        /// </summary>
        internal ThicknessSettings(ThicknessSettingsSetup setup, ChoiceValue<IThicknessSource> thicknessSource, IObservableValue<ISpecimen> specimen)
        {
            ThicknessSource = thicknessSource;
            _specimen = specimen;

            InitializeProperties(setup);

            RegisterSpecimen();
        }

        /// <summary>
        /// A null setup is ignored. Minimum is written before maximum with the loading flag raised,
        /// so saved limits are taken as they are even if the new minimum exceeds the current
        /// maximum.
        /// </summary>
        public void ApplySetup(ThicknessSettingsSetup setup, IReadOnlyList<IGate> gates = null)
        {
            if (setup == null) { return; }

            _isLoadingSetup = true;
            _minimumThicknessValue.SetValue(setup.MinimumThickness);
            _maximumThicknessValue.SetValue(setup.MaximumThickness);
            // The flag is cleared before the source step, so any later write to the limits is
            // clamped again.
            _isLoadingSetup = false;

            ApplyThicknessSourceSetup(setup.ThicknessSource, gates);
        }

        public void Dispose()
        {
            UnregisterSpecimen();

            _thicknessMinimum?.Dispose();
            _thicknessMaximum?.Dispose();
        }

        /// <summary>
        /// Captures the current limits. The source part is filled only when a source is chosen;
        /// otherwise it keeps the setup object's default.
        /// </summary>
        public ThicknessSettingsSetup ExtractSetup()
        {
            ThicknessSettingsSetup setup = new ThicknessSettingsSetup
            {
                MinimumThickness = _minimumThicknessValue.Value,
                MaximumThickness = _maximumThicknessValue.Value
            };

            if (ThicknessSource?.Value != null)
            { setup.ThicknessSource = ExtractSetup(ThicknessSource.Value); }

            return setup;
        }

        /// <summary>
        /// Converts each present measure's gate, peak type and event to setup enums. A one-measure
        /// source leaves the second fields unset, which ApplyThicknessSourceSetup then reads as a
        /// one-measure source.
        /// </summary>
        public static ThicknessSourceSetup ExtractSetup(IThicknessSource thicknessSource)
        {
            if (thicknessSource == null) { return null; }

            IThicknessMeasure measure1 = thicknessSource.Measure1;
            IThicknessMeasure measure2 = thicknessSource.Measure2;

            ThicknessSourceSetup thicknessSourceSetup = new ThicknessSourceSetup();

            if (measure1 != null)
            {
                thicknessSourceSetup.FirstGateId = SetupEnumsConverter.Convert(measure1.Gate);
                thicknessSourceSetup.FirstPeakType = SetupEnumsConverter.Convert(measure1.PeakType);
                thicknessSourceSetup.FirstEventType = SetupEnumsConverter.Convert(measure1.Event);
            }
            if (measure2 != null)
            {
                thicknessSourceSetup.SecondGateId = SetupEnumsConverter.Convert(measure2.Gate);
                thicknessSourceSetup.SecondPeakType = SetupEnumsConverter.Convert(measure2.PeakType);
                thicknessSourceSetup.SecondEventType = SetupEnumsConverter.Convert(measure2.Event);
            }

            return thicknessSourceSetup;
        }

        #endregion

        #region Setup Private Methods

        /// <summary>
        /// Keeps the current choice when there is no choice value, when the setup is null, when any
        /// first-measure field is missing, or when no available source matches.
        /// </summary>
        private void ApplyThicknessSourceSetup(ThicknessSourceSetup thicknessSourceSetup, IReadOnlyList<IGate> gates = null)
        {
            if (ThicknessSource == null
                || thicknessSourceSetup?.FirstGateId == null
                || thicknessSourceSetup.FirstPeakType == null
                || thicknessSourceSetup.FirstEventType == null) { return; }

            GateID firstGateId = SetupEnumsConverter.Convert(thicknessSourceSetup.FirstGateId.Value);
            // When gates are given, the peak type comes from the live gate at the saved gate ID's
            // index, not from the setup. A gate whose peak type changed since saving can still
            // match.
            GatePeakType firstGatePeakType = (gates != null) ? gates[(int)firstGateId].PeakType.Value : SetupEnumsConverter.Convert(thicknessSourceSetup.FirstPeakType.Value);
            GateEventType firstGateEventType = SetupEnumsConverter.Convert(thicknessSourceSetup.FirstEventType.Value);

            IThicknessSource thicknessSource = null;
            // With all three second fields present, the search needs a two-measure source matching
            // all six fields. Otherwise only sources without a second measure qualify, so a partly
            // filled second measure counts as none.
            if (thicknessSourceSetup.SecondGateId != null &&
                thicknessSourceSetup.SecondPeakType != null &&
                thicknessSourceSetup.SecondEventType != null)
            {
                GateID secondGateId = SetupEnumsConverter.Convert(thicknessSourceSetup.SecondGateId.Value);
                GatePeakType secondGatePeakType = (gates != null) ? gates[(int)secondGateId].PeakType.Value : SetupEnumsConverter.Convert(thicknessSourceSetup.SecondPeakType.Value);
                GateEventType secondGateEventType = SetupEnumsConverter.Convert(thicknessSourceSetup.SecondEventType.Value);

                thicknessSource = ThicknessSource.AvailableValues.FirstOrDefault(x =>
                    (x?.Measure2 != null) &&
                    x.Measure1.Gate == firstGateId &&
                    x.Measure1.PeakType == firstGatePeakType &&
                    x.Measure1.Event == firstGateEventType &&
                    x.Measure2.Gate == secondGateId &&
                    x.Measure2.PeakType == secondGatePeakType &&
                    x.Measure2.Event == secondGateEventType);
            }
            else
            {
                thicknessSource = ThicknessSource.AvailableValues.FirstOrDefault(x =>
                    x?.Measure1 != null &&
                    x.Measure1.Gate == firstGateId &&
                    x.Measure1.Event == firstGateEventType &&
                    x.Measure1.PeakType == firstGatePeakType &&
                    x.Measure2 == null);
            }

            if (thicknessSource != null)
            {
                ThicknessSource.SetValue(thicknessSource);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The limits are built first. The source is then matched without gates, so the saved peak
        /// types are used.
        /// </summary>
        private void InitializeProperties(ThicknessSettingsSetup setup)
        {
            // Thickness min/max properties
            InitializeThicknessMinMaxProperties(setup);
            
            // Thickness source
            ApplyThicknessSourceSetup(setup.ThicknessSource);
        }

        private void InitializeThicknessMinMaxProperties(ThicknessSettingsSetup setup)
        {
            // One builder of each kind comes from the pools and is reused for both limits. The
            // numeric builder is Reset before its second build.
            BoundedValueBuilder<double> boundedValueBuilder = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>(null);
            NumericPropertyBuilder<double> numericPropertyBuilder = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(null);
            numericPropertyBuilder.NotificationLock = NotificationLockProvider.Instance.PropertyChangedLock;

            _thicknessMinValue = setup.MinimumThickness;
            _thicknessMaxValue = setup.MaximumThickness;

            // The getter closure reads the field on each access, so whatever the setter finally
            // stores is what the bounded value reports.
            _minimumThicknessValue = boundedValueBuilder
                            .SetValue(() => _thicknessMinValue,
                                      SetMinThickness)
                            .SetFullBoundary(MinimumMinMaxThicknessInMillimeters,
                                            MaximumMinMaxThicknessInMillimeters)
                            .SetUnitType(UnitType.Distance)
                            .BuildResult();

            // The distance parameters begin with the 0.01 mm gap constant, the same gap the
            // setters enforce. PrfParameter units get their own list.
            _thicknessMinimum = numericPropertyBuilder
                .SetSourceValue(_minimumThicknessValue)
                .SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
                .AddUnitParameters(UnitType.Distance, new List<double>
                {
                    MinimumMinMaxThicknessDeltaInMillimeters,
                    0.1,
                    1,
                    10,
                },
                MinimumMinMaxThicknessDeltaInMillimeters,
                2)
                .AddUnitParameters(UnitType.PrfParameter, new List<double>()
                {
                    0.001,
                    0.005,
                    0.05,
                    0.5,
                    1
                },
                0.001,
                3)
                .BuildResult($"{nameof(ThicknessMinimum)}");

            // Tags the property with this type and method name for debug output; the maximum
            // property gets the same tag below.
            _thicknessMinimum.UpdateDebugInformation(GetType().FullName, nameof(InitializeThicknessMinMaxProperties));

            _maximumThicknessValue = boundedValueBuilder
                            .SetValue(() => _thicknessMaxValue,
                                      SetMaxThickness)
                            .SetFullBoundary(MinimumMinMaxThicknessInMillimeters,
                                            MaximumMinMaxThicknessInMillimeters)
                            .SetUnitType(UnitType.Distance)
                            .BuildResult();

            _thicknessMaximum = numericPropertyBuilder
                .Reset()
                .SetSourceValue(_maximumThicknessValue)
                .SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
                .AddUnitParameters(UnitType.Distance, new List<double>()
                {
                    MinimumMinMaxThicknessDeltaInMillimeters,
                    0.1,
                    1,
                    10,
                },
                MinimumMinMaxThicknessDeltaInMillimeters,
                2)
                .AddUnitParameters(UnitType.PrfParameter, new List<double>()
                {
                    0.001,
                    0.005,
                    0.05,
                    0.5,
                    1
                },
                0.001,
                3)
                .BuildResult($"{nameof(ThicknessMaximum)}");

            _thicknessMaximum.UpdateDebugInformation(GetType().FullName, nameof(InitializeThicknessMinMaxProperties));
        }

        /// <summary>
        /// Outside loading, the value is clamped to just under the current maximum: with a 10 mm
        /// maximum, asking for 12 stores 9.99. An equal value changes nothing.
        /// </summary>
        private void SetMinThickness(double thickness)
        {
            if (_thicknessMinValue == thickness) { return; }

            // Allow to set value less than maximum thickness only if loading the setup
            if (_isLoadingSetup) 
            {
                _thicknessMinValue = thickness;
                return;
            }

            _thicknessMinValue = Math.Min(_thicknessMaximum.BoundedValue.Value - MinimumMinMaxThicknessDeltaInMillimeters, thickness);
        }

        /// <summary>
        /// Outside loading, the value is clamped to just above the current minimum: with a 5 mm
        /// minimum, asking for 3 stores 5.01. During loading, a value equal to the current minimum
        /// is not taken raw but becomes minimum plus 0.01.
        /// </summary>
        private void SetMaxThickness(double thickness)
        {
            if (_thicknessMaxValue == thickness) { return; }

            // Allow to set value less than minimum thickness only if loading the setup
            if (_isLoadingSetup && _thicknessMinValue != thickness)
            {
                _thicknessMaxValue = thickness;
                return;
            }

            _thicknessMaxValue = Math.Max(_thicknessMinimum.BoundedValue.Value + MinimumMinMaxThicknessDeltaInMillimeters, thickness);
        }

        /// <summary>
        /// Unsubscribing first means repeated calls never attach the handler twice. The current
        /// thickness then becomes the baseline.
        /// </summary>
        private void RegisterSpecimen()
        {
            UnregisterSpecimen();

            if (_specimen != null)
            {
                _specimen.ValueChanged += OnSpecimenValueChanged;

                if (Thickness != null)
                {
                    _lastThickness = Thickness.Value;
                }
            }
        }

        private void UnregisterSpecimen()
        {
            if (_specimen != null)
            {
                _specimen.ValueChanged -= OnSpecimenValueChanged;
            }
        }

        /// <summary>
        /// Runs on every specimen change but acts only when the thickness differs from the baseline
        /// by more than approximate equality. The limits are written through the normal setters, so
        /// the ordering clamp applies. The baseline then moves to the new thickness.
        /// </summary>
        private void OnSpecimenValueChanged(object sender, EventArgs e)
        {
            IBoundedValue<double> thickness = Thickness;
            if (thickness == null) { return; }

            double newThickness = thickness.Value;
            if (Comparison.AreApproximatelyEqual(newThickness, _lastThickness)) { return; }

            _minimumThicknessValue.SetValue(newThickness * DefaultThicknessMultiplierMin);
            _maximumThicknessValue.SetValue((newThickness * DefaultThicknessMultiplierMax) + newThickness);
            _lastThickness = newThickness;
        }

        #endregion
    }
}
