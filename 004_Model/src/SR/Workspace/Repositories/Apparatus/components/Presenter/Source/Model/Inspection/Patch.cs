/*
 * Presents a business data area as unit-aware numeric properties for scan and index start, end and
 * resolution, plus derived scan and index ranges. Each of these properties wraps a business
 * bounded value and has millimetre and inch step lists; the system distance unit choice decides
 * which list applies. Range properties are read-only values computing end minus start. Triggers on
 * the start and end properties refresh them. Callers hold stable decorators while the range
 * property behind each one is rebuilt. SetBusinessDataArea detaches from the old data area,
 * rebinds to the new one and rebuilds the ranges; Dispose releases the triggers and every
 * property.
 */
using BaseUtil.Net.Data;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using JetBrains.Annotations;
using Minoza.BusinessCore;
using Minoza.Model.Diagnostic;
using Minoza.Model.Tool;
using Minoza.Model.Tool.Property;

namespace Minoza.Model.Inspection
{
    using System;
    using System.Linq;

    [UsedImplicitly]
    [ClassIdentifier(ClassIdentifier = "{3CF234FF-5919-4BEE-B8F2-5F4AF0F8D79D}")]
    internal sealed class Patch : IInternalPatch
    {
        /// <summary>
        /// Digits by unit: millimetre distances use one decimal, millimetre resolutions two, and
        /// all inch values three.
        /// </summary>
        private const double DefaultIncrementMm = 1.0;
        private const double DefaultDistanceIncrementInch = 0.5;
        private const double DefaultResolutionIncrementInch = 0.05;
        private const int DecimalDigitsInch = 3;
        private const int DecimalDigitsDistanceMm = 1;
        private const int DecimalDigitsResolutionMm = 2;
        private static readonly double[] DistanceIncrementsMm = { 0.1, 1.0, 10.0, 100.0 };
        private static readonly double[] ResolutionIncrementsMm = { 0.01, 0.1, 1.0 };
        private static readonly double[] ResolutionIncrementsInch = new[] { 0.001, 0.01, 0.05, 0.125, 0.5, 1.0, 5.0 };
        /// <summary>
        /// Inch distance steps are taken from the shared default increment list rather than a
        /// literal table like the other three.
        /// </summary>
        private static readonly double[] DistanceIncrementsInch = Increments.DefaultIncrements.GetInchesIncrements().ToArray();
        /// <summary>
        /// Holds the value triggers that refresh the range values; cleared on detach and dispose so
        /// old start and end properties stop driving ranges.
        /// </summary>
        private readonly PropertyChangedActionTriggerCollection _actionTriggers = new PropertyChangedActionTriggerCollection();
        private readonly NumericProperty<double> _scanStart;
        private readonly NumericProperty<double> _scanEnd;
        private readonly NumericProperty<double> _scanResolution;
        private readonly NumericProperty<double> _indexStart;
        private readonly NumericProperty<double> _indexEnd;
        private readonly NumericProperty<double> _indexResolution;
        private readonly NumericProperty<double> _indexStep;
        /// <summary>
        /// ScanRange and IndexRange return these decorators, so consumers keep one object while
        /// AttachRangeProperties swaps a new range property in; their source is null until then.
        /// </summary>
        private readonly NumericPropertyDecorator<double> _scanRangeDecorator = new NumericPropertyDecorator<double>(null);
        private readonly NumericPropertyDecorator<double> _indexRangeDecorator = new NumericPropertyDecorator<double>(null);
        /// <summary>
        /// Recreated on every AttachRangeProperties call, after the previous instance is disposed.
        /// </summary>
        private NumericProperty<double> _scanRange;
        private NumericProperty<double> _indexRange;

        internal Patch(IDataArea dataArea)
        {
            BusinessDataArea = dataArea;

            // Property logging from the pooled builders is routed to the diagnostic singleton.
            Action<string> propertyLogger = DiagnosticSingleton.HandlePropertyLogging;
            NumericPropertyBuilder<double> doubleNumericPropertyBuilder = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(propertyLogger);

            // All properties share the system distance unit choice, and the mm or inch parameters
            // given below belong to that unit.
            IChoiceValue<UnitType> systemUnitChoice = Units.Instance.DistanceUnitType.ChoiceValue;
            _scanStart = CreateNumericProperty(doubleNumericPropertyBuilder, BusinessDataArea.ScanStart, systemUnitChoice, DistanceIncrementsMm, DefaultIncrementMm, DecimalDigitsDistanceMm,
                                               DistanceIncrementsInch, DefaultDistanceIncrementInch, DecimalDigitsInch, "ScanStart");
            _scanStart.UpdateDebugInformation(GetType().FullName, ".ctor");

            _scanEnd = CreateNumericProperty(doubleNumericPropertyBuilder, BusinessDataArea.ScanEnd, systemUnitChoice, DistanceIncrementsMm, DefaultIncrementMm, DecimalDigitsDistanceMm,
                                             DistanceIncrementsInch, DefaultDistanceIncrementInch, DecimalDigitsInch, "ScanEnd");
            _scanEnd.UpdateDebugInformation(GetType().FullName, ".ctor");

            _scanResolution = CreateNumericProperty(doubleNumericPropertyBuilder, BusinessDataArea.ScanResolution, systemUnitChoice, ResolutionIncrementsMm, DefaultIncrementMm, DecimalDigitsResolutionMm,
                                                    ResolutionIncrementsInch, DefaultResolutionIncrementInch, DecimalDigitsInch, "ScanResolution");
            _scanResolution.UpdateDebugInformation(GetType().FullName, ".ctor");

            _indexStart = CreateNumericProperty(doubleNumericPropertyBuilder, BusinessDataArea.IndexStart, systemUnitChoice, DistanceIncrementsMm, DefaultIncrementMm, DecimalDigitsDistanceMm,
                                                DistanceIncrementsInch, DefaultDistanceIncrementInch, DecimalDigitsInch, "IndexStart");
            _indexStart.UpdateDebugInformation(GetType().FullName, ".ctor");

            _indexEnd = CreateNumericProperty(doubleNumericPropertyBuilder, BusinessDataArea.IndexEnd, systemUnitChoice, DistanceIncrementsMm, DefaultIncrementMm, DecimalDigitsDistanceMm,
                                              DistanceIncrementsInch, DefaultDistanceIncrementInch, DecimalDigitsInch, "IndexEnd");
            _indexEnd.UpdateDebugInformation(GetType().FullName, ".ctor");

            // Index resolution starts read-only; UpdateIndexResolutionReadOnly can change that
            // later.
            _indexResolution = CreateNumericProperty(doubleNumericPropertyBuilder, BusinessDataArea.IndexResolution, systemUnitChoice, ResolutionIncrementsMm, DefaultIncrementMm,
                                                     DecimalDigitsResolutionMm, ResolutionIncrementsInch, DefaultResolutionIncrementInch, DecimalDigitsInch, "IndexResolution",
                                                     isReadOnly: true);
            _indexResolution.UpdateDebugInformation(GetType().FullName, ".ctor");

            // IndexStep is bound to the same IndexResolution business value as _indexResolution,
            // so both properties read and write one value.
            _indexStep = CreateNumericProperty(doubleNumericPropertyBuilder, BusinessDataArea.IndexResolution, systemUnitChoice, ResolutionIncrementsMm, DefaultIncrementMm,
                                               DecimalDigitsResolutionMm, ResolutionIncrementsInch, DefaultResolutionIncrementInch, DecimalDigitsInch, "IndexStep", isReadOnly: true);
            _indexStep.UpdateDebugInformation(GetType().FullName, ".ctor");
            // Unlike IndexResolution, IndexStep ends up writable even though it is built with
            // isReadOnly set.
            _indexStep.IsReadOnly = false;

            // Ranges read the start and end properties and their bound values, so they are
            // attached last.
            AttachRangeProperties();
        }

        public INumericProperty<double> ScanStart => _scanStart;

        public INumericProperty<double> ScanRange => _scanRangeDecorator;

        public INumericProperty<double> ScanEnd => _scanEnd;

        public INumericProperty<double> ScanResolution => _scanResolution;

        public INumericProperty<double> IndexStart => _indexStart;

        public INumericProperty<double> IndexRange => _indexRangeDecorator;

        public INumericProperty<double> IndexEnd => _indexEnd;

        public INumericProperty<double> IndexResolution => _indexResolution;

        public INumericProperty<double> IndexStep => _indexStep;

        public IReadOnlyAxis ScanAxis => BusinessDataArea.ScanAxis;

        public IReadOnlyAxis IndexAxis => BusinessDataArea.IndexAxis;

        public IDataArea BusinessDataArea { get; private set; }

        /// <summary>
        /// Cell counts are read from the current data area's axes on each access, so they follow
        /// SetBusinessDataArea.
        /// </summary>
        public int ScanCellQuantity => BusinessDataArea.ScanAxis.Count;

        public int IndexCellQuantity => BusinessDataArea.IndexAxis.Count;

        /// <summary>
        /// Reads the step currently chosen on IndexEnd.
        /// </summary>
        public double IndexIncrement
        {
            get => _indexEnd.IncrementsChoice.Value;
            // Replaces IndexEnd's step list with one value rounded up to three decimals and
            // selects it; for example 0.0121 becomes Ceiling(12.1) / 1000 = 0.013.
            set
            {
                // Increment value is rounded to three digits.
                double ceiledValue = Math.Ceiling(value * 1000.0) / 1000.0;
                _indexEnd.Increments = new[] { ceiledValue };
                _indexEnd.IncrementsChoice.Value = ceiledValue;
            }
        }

        /// <summary>
        /// Restores the mm distance step list with 1.0 selected, undoing the single-step list set
        /// through IndexIncrement.
        /// </summary>
        public void SetDefaultIndexIncrement()
        {
            _indexEnd.Increments = DistanceIncrementsMm;
            _indexEnd.IncrementsChoice.Value = 1.0;
        }

        /// <summary>
        /// Triggers are cleared before the properties they watch are disposed, and each range
        /// property is disposed before its decorator.
        /// </summary>
        public void Dispose()
        {
            _actionTriggers.ClearAndStopAllListening();
            _scanStart.Dispose();
            _scanEnd.Dispose();
            _scanResolution.Dispose();
            _scanRange.Dispose();
            _scanRangeDecorator.Dispose();
            _indexStart.Dispose();
            _indexEnd.Dispose();
            _indexResolution.Dispose();
            _indexStep.Dispose();
            _indexRange.Dispose();
            _indexRangeDecorator.Dispose();
        }

        /// <summary>
        /// Detach runs while the old area is still current and clears triggers and decorator
        /// sources; attach then binds to the new area and rebuilds the ranges.
        /// </summary>
        internal void SetBusinessDataArea(IDataArea dataArea)
        {
            DetachFromBusiness();
            BusinessDataArea = dataArea;
            AttachToBusiness();
        }

        /// <summary>
        /// Binds each property to the matching bounded value of the current data area, with
        /// IndexStep sharing IndexResolution. It then rebuilds both ranges, because a range takes
        /// its unit and triggers from the start and end properties when it is built.
        /// </summary>
        internal void AttachToBusiness()
        {
            _scanStart.BoundedValue = BusinessDataArea.ScanStart;
            _scanEnd.BoundedValue = BusinessDataArea.ScanEnd;
            _scanResolution.BoundedValue = BusinessDataArea.ScanResolution;
            _indexStart.BoundedValue = BusinessDataArea.IndexStart;
            _indexEnd.BoundedValue = BusinessDataArea.IndexEnd;
            _indexResolution.BoundedValue = BusinessDataArea.IndexResolution;
            _indexStep.BoundedValue = BusinessDataArea.IndexResolution;
            AttachRangeProperties();
        }

        /// <summary>
        /// Stops the range triggers, empties both decorators and unbinds scan start, end and
        /// resolution; the index properties keep their bound values until AttachToBusiness replaces
        /// them.
        /// </summary>
        internal void DetachFromBusiness()
        {
            _actionTriggers.ClearAndStopAllListening();
            _scanRangeDecorator.SwapSource(null);
            _indexRangeDecorator.SwapSource(null);
            _scanStart.BoundedValue = null;
            _scanEnd.BoundedValue = null;
            _scanResolution.BoundedValue = null;
        }

        internal void UpdateIndexResolutionReadOnly(bool isReadOnly)
        {
            _indexResolution.IsReadOnly = isReadOnly;
        }

        /// <summary>
        /// Builds a property over a business value, shown in the system distance unit, with a step
        /// list, default step and decimal digits for each of mm and inch. The pooled builder is
        /// reset first because one instance serves every call, and the name gets a _Property
        /// suffix.
        /// </summary>
        private static NumericProperty<double> CreateNumericProperty(NumericPropertyBuilder<double> doubleNumericPropertyBuilder,
                                                                     IBoundedValue<double> sourceValue,
                                                                     IObservableValue<UnitType> systemUnitChoice,
                                                                     double[] distanceIncrementsMm,
                                                                     double defaultIncrementMm,
                                                                     int decimalDigitsDistanceMm,
                                                                     double[] distanceIncrementsInch,
                                                                     double defaultDistanceIncrementInch,
                                                                     int decimalDigitsInch,
                                                                     string propertyName,
                                                                     bool isReadOnly = false)
        {
            return doubleNumericPropertyBuilder.Reset()
                                               .SetUnit(systemUnitChoice)
                                               .SetReadonly(isReadOnly)
                                               .SetSourceValue(sourceValue)
                                               .AddUnitParameters(UnitType.Mm, distanceIncrementsMm, defaultIncrementMm, decimalDigitsDistanceMm)
                                               .AddUnitParameters(UnitType.Inch, distanceIncrementsInch, defaultDistanceIncrementInch, decimalDigitsInch)
                                               .BuildResult(propertyName + "_Property");
        }

        /// <summary>
        /// The start property's BoundedValue must be set when this runs, because its unit is read
        /// here and fixed for the range.
        /// </summary>
        private NumericProperty<double> CreateRangeProperty(BoundedValueBuilder<double> boundedValueBuilder,
                                                            NumericPropertyBuilder<double> numericPropertyBuilder,
                                                            NumericProperty<double> start,
                                                            NumericProperty<double> end,
                                                            string propertyName)
        {
            // The value spans the whole double range and is read-only, and it computes end minus
            // start on every read; for example, start 10 and end 250 give 240.
            var rangeValue = boundedValueBuilder.Reset()
                                                .SetDelegatedBoundary(() => Double.MinValue, () => Double.MaxValue)
                                                .SetReadOnly(true)
                                                .SetUnitType(start.BoundedValue.Unit)
                                                .SetValue(() => end.BoundedValue.Value - start.BoundedValue.Value)
                                                .BuildResult(propertyName + "_Value");

            // The range is computed rather than stored, so these triggers call
            // NotifyValuePropertyChanged whenever start or end changes, and listeners then re-read
            // it.
            _actionTriggers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(start, value => rangeValue.NotifyValuePropertyChanged()));
            _actionTriggers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(end, value => rangeValue.NotifyValuePropertyChanged()));

            // The wrapping property follows the system distance unit but gets no per-unit step
            // lists.
            return numericPropertyBuilder.Reset()
                                         .SetSourceValue(rangeValue)
                                         .SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
                                         .BuildResult(propertyName + "_Property");
        }

        /// <summary>
        /// Can run repeatedly: each call disposes the previous range property, builds a new one
        /// with fresh triggers and swaps it into its decorator. Existing triggers are not cleared
        /// here; SetBusinessDataArea clears them through DetachFromBusiness before this runs.
        /// </summary>
        private void AttachRangeProperties()
        {
            Action<string> propertyLogger = DiagnosticSingleton.HandlePropertyLogging;
            BoundedValueBuilder<double> doubleValueBuilder = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>(propertyLogger);
            NumericPropertyBuilder<double> doubleNumericPropertyBuilder = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(propertyLogger);

            _scanRange?.Dispose();
            _scanRange = CreateRangeProperty(doubleValueBuilder, doubleNumericPropertyBuilder, _scanStart, _scanEnd, "ScanRange");
            _scanRangeDecorator.SwapSource(_scanRange);

            _indexRange?.Dispose();
            _indexRange = CreateRangeProperty(doubleValueBuilder, doubleNumericPropertyBuilder, _indexStart, _indexEnd, "IndexRange");
            _indexRangeDecorator.SwapSource(_indexRange);
        }
    }
}
