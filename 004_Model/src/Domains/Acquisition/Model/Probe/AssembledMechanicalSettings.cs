/*
 * Wraps a pitch-catch probe assembly's skew, scan offset and index offset bounded values as
 * presentation numeric properties, and adds a boolean property for index-axis orientation. That
 * boolean is set to true and nothing in this class changes it. Every built value and property is
 * added to one disposable composite, so a single Dispose call releases them all. The offset
 * properties get inch and millimetre increment sets and take the current distance unit when they
 * are built. The owner calls NotifyIndexOffsetChanged to push a change notification on the index
 * offset.
 */
using System;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.Conventional;

namespace Minoza.Model.Probe
{
    internal sealed class AssembledMechanicalSetting : IMechanicalSettings, IDisposable
    {
        /// <summary>
        /// Collects every object the Create helpers build, so it must exist before any of them
        /// runs.
        /// </summary>
        private readonly BaseUtil.Net.Disposable.DisposableComposite _disposables;
        private readonly NumericProperty<double> _indexOffset;
        /// <summary>
        /// Read lazily by the observable built in CreateIsProbeIndexAxisOriented.
        /// </summary>
        private bool _isProbeIndexAxisOrientedValue;

        /// <summary>
        /// Backed by the concrete NumericProperty field so that NotifyIndexOffsetChanged can call
        /// NotifyValuePropertyChanged on it.
        /// </summary>
        public INumericProperty<double> IndexOffset 
        { 
            get { return _indexOffset; }
        }
        public IValueProperty<bool> IsProbeIndexAxisOriented { get; }
        public INumericProperty<double> ScanOffset { get; }
        public INumericProperty<double> SkewAngle { get; }

        public AssembledMechanicalSetting(IPitchCatchProbeAssembly pitchCatchProbeAssembly)
        {
            _disposables = new BaseUtil.Net.Disposable.DisposableComposite();

            SkewAngle = CreateAngleProperty(pitchCatchProbeAssembly.Skew);
            ScanOffset = CreateOffsetProperty(pitchCatchProbeAssembly.ScanOffset);
            _indexOffset = CreateOffsetProperty(pitchCatchProbeAssembly.IndexOffset);
            IsProbeIndexAxisOriented = CreateIsProbeIndexAxisOriented();
        }

        /// <summary>
        /// Raises a value-changed notification on the index offset without setting a new value.
        /// </summary>
        public void NotifyIndexOffsetChanged()
        {
            _indexOffset.NotifyValuePropertyChanged();
        }
        
        private ValueProperty<bool> CreateIsProbeIndexAxisOriented()
        {
            _isProbeIndexAxisOrientedValue = true;
            // The builder takes a lambda, so the observable reads the field's current content each
            // time rather than a copy made now.
            var value = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>().SetValue(() => _isProbeIndexAxisOrientedValue).BuildResult("AssembledMechanicalSetting::CreateIsProbeIndexAxisOriented");
            _disposables.Add(value);
            var instance = new ValueProperty<bool>(value, new BaseUtil.Net.Lock.NotificationLock(null));
            // Both the inner observable and the property wrapping it are registered for disposal.
            _disposables.Add(instance);
            return instance;
        }

        private NumericProperty<double> CreateAngleProperty(IBoundedValue<double> sourceValue)
        {
            // Angle properties get fixed increments and one decimal digit, with no per-unit
            // parameters.
            var predefinedIncrements = new[] { 1.0, 10.0, 100.0 };
            var instance = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>()
                .SetSourceValue(sourceValue)
                .SetIncrementPreDefined(predefinedIncrements)
                .SetDecimalDigits(1).BuildResult("AssembledMechanicalSetting::CreateAngleProperty");
            _disposables.Add(instance);

            return instance;
        }

        private NumericProperty<double> CreateOffsetProperty(IBoundedValue<double> sourceValue)
        {
            var predefinedIncrementsInch = new[] { 0.01, 0.1, 1.0, 5.0 };
            var predefinedIncrementsMm = new[] { 0.001, 0.01, 0.05, 0.125 };
            var instance = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>()
                .SetSourceValue(sourceValue)
                .AddUnitParameters(BaseUtil.Net.Unit.UnitType.InUnit, predefinedIncrementsInch, 1, 2)
                .AddUnitParameters(BaseUtil.Net.Unit.UnitType.mmUnit, predefinedIncrementsMm, 0.125, 3)
                .SetUnit(Tool.Units.Instance.DistanceUnitType.ChoiceValue)
                .BuildResult("AssembledMechanicalSetting::CreateOffsetProperty");
            _disposables.Add(instance);
            return instance;
        }

        public void Dispose()
        {
            _disposables.Dispose();
        }
    }
}
