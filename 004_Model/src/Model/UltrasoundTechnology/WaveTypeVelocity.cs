/*
 * Wraps one wave type's business velocity as UI properties: material velocity, total velocity,
 * offset, a custom-velocity flag, and fixed reception and transmission flags. The material
 * velocity comes from the specimen's current part (plate, bar or pipe), taking its longitudinal or
 * shear velocity. It is read again whenever the specimen or its part type changes. For each of
 * total velocity, offset and custom flag, a missing business velocity gives a local fallback. The
 * fallback total copies the material velocity, the offset is computed as total minus material, and
 * the flag is true when that offset is not approximately zero.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using BaseUtil.Net;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Specimen;
using Minoza.Model.Tool;
using Minoza.BusinessCore.Specimen.FactorySingle;
using Minoza.Model.Diagnostic;

#endregion

namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// Adapter for the technology to allow observed by the UI
    /// </summary>
    internal sealed class WaveTypeVelocity : IWaveTypeVelocity, IDisposable
    {
        #region Attributes
        /// <summary>
        /// Not readonly because Dispose clears it. RegisterSpecimen subscribes to it during
        /// construction.
        /// </summary>
        private IObservableValue<ISpecimen> _specimen;
        
        /// <summary>
        /// Cache for the last registered part type to avoid nullable ISpecimen parameter on OnPartTypeChanged.
        /// </summary>
        private ISpecimen _lastRegisteredSpecimen;

        private readonly NumericProperty<double> _sourceMaterialVelocity;

        private readonly ValueProperty<bool> _isCustomVelocity;
        private readonly NumericProperty<double> _offset;
        private readonly NumericProperty<double> _totalVelocity;
        private readonly ValueProperty<bool> _isTransmission;
        private readonly ValueProperty<bool> _isReception;

        private readonly ObservableValue<bool> _totalVelocityReadOnly;
        private readonly IChoiceValue<FormationType> _beamFormationType;
        #endregion

        #region Properties

        public IValueProperty<bool> IsTransmission
        {
            get { return _isTransmission; }
        }

        public IValueProperty<bool> IsReception
        {
            get { return _isReception; }
        }

        public IValueProperty<bool> IsCustomVelocity
        {
            get { return _isCustomVelocity; }
        }

        public INumericProperty<double> SourceMaterialVelocity
        {
            get { return _sourceMaterialVelocity; }
        }

        public INumericProperty<double> Offset
        {
            get { return _offset; }
        }

        public INumericProperty<double> TotalVelocity
        {
            get { return _totalVelocity; }
        }

        public WaveType WaveType { get; }
        #endregion

        #region Constructor
        #region WaveTypeVelocity
        
        public WaveTypeVelocity(WaveType waveType, BusinessCore.Specimen.IVelocity velocity, IObservableValue<ISpecimen> specimen, IObservableValue<SynchronizationSource> aScanSynchronizationOrNull, IChoiceValue<FormationType> beamFormationType, bool isReception = true, bool isTransmission = true)
        {
            WaveType = waveType;
            _specimen = specimen;
            _beamFormationType = beamFormationType;

            var valueBuilderPool = ValueBuilderPool.Instance;
            var propertyBuilderPool = PropertyBuilderPool.Instance;
            var observableValueBuilder = valueBuilderPool.GetObservableValueBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging);
            // Pooled builders are reused for several results, and every use after the first starts
            // with Reset().
            var isReceptionValue = observableValueBuilder.SetReadOnly(true).SetValue(isReception).BuildResult("IsReception_Value");
            var valuePropertyBuilder = propertyBuilderPool.GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging);
            _isReception = valuePropertyBuilder.SetSourceValue(isReceptionValue).BuildResult("IsReception_Property");
            var isTransmissionValue = observableValueBuilder.Reset().SetReadOnly(true).SetValue(isTransmission).BuildResult("IsTransmission_Value");
            _isTransmission = valuePropertyBuilder.Reset().SetSourceValue(isTransmissionValue).BuildResult("IsTransmission_Property");
            var numericPropertyBuilder = propertyBuilderPool.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging);
            _sourceMaterialVelocity = numericPropertyBuilder.SetSourceValue(GetSourceMaterialVelocity()).BuildResult("SourceMaterialVelocity");
            // Two lists of resolution steps: the first is attached to millimetre units of the
            // total velocity, the second to inch units.
            var totalVelocityResolutionModes = new List<double> { 0.1, 1.0, 10.0, 100.0 };
            var offsetResolutionModes = new List<double> { 0.0001, 0.001, 0.01, 0.1 };
            
            // Without a business velocity, the total gets its own bounded value seeded from the
            // material velocity's bounds, resolution, value and unit. From then on it does not
            // follow the material velocity.
            var sourceVelocity = velocity?.TotalVelocity ?? CreateTotalVelocityBoundedValue(GetSourceMaterialVelocity());
            
            // The delegate gives true in analysis state. Otherwise it gives true unless the
            // synchronization exists and is main bang. Otherwise it gives true only for FMC
            // formation. For example, a null synchronization stops at the second check with true,
            // and a null formation type with main bang gives false.
            _totalVelocityReadOnly = new ObservableValueBuilder<bool>().SetReadOnly(true).SetValue(()=>
                {
                    if (StateMachineAccessor.Instance.IsInAnalysisState.Value) return true;
                    if (aScanSynchronizationOrNull?.Value.IsMainBang != true) return true;
                    return _beamFormationType?.Value == FormationType.FMC;
                }).BuildResult();

            _totalVelocity = numericPropertyBuilder.Reset().SetSourceValue(sourceVelocity).SetUnit(Units.Instance.VelocityUnitType.ChoiceValue).AddUnitParameters(UnitType.Millimeter, totalVelocityResolutionModes, 1.0, 1).AddUnitParameters(UnitType.Inch, offsetResolutionModes, 0.01, 4).SetExternalReadOnly(_totalVelocityReadOnly).BuildResult("TotalVelocity");
            _totalVelocity.UpdateDebugInformation(GetType().FullName, ".ctor");

            // Without a business offset, the offset is derived from the total chosen above. For
            // example, a total of 5940 and a material velocity of 5900 give 40. It is refreshed
            // when either side changes.
            var offset = velocity?.Offset ?? CreateOffsetBoundedValue(sourceVelocity, _sourceMaterialVelocity);
            
            _offset = numericPropertyBuilder.Reset().SetSourceValue(offset).SetUnit(UnitType.Millimeter).AddUnitParameters(UnitType.Millimeter, new[] { 1.0 }, 1.0, 0).BuildResult("Offset_Property");

            // The fallback flag watches whichever offset was chosen above, from the business layer
            // or derived.
            var isCustomVelocity = velocity?.IsCustomVelocity ?? CreateIsCustomVelocityObservableValue(offset);

            _isCustomVelocity = valuePropertyBuilder.Reset().SetSourceValue(isCustomVelocity).BuildResult("IsCustomVelocity");

            // Subscriptions start last, after _sourceMaterialVelocity exists, because a specimen
            // or part type change writes into it.
            RegisterSpecimen();
        }
        #endregion
        #endregion

        #region Destructor
        public void Dispose()
        {
            UnregisterSpecimen();
            
            _isTransmission?.Dispose();
            _isReception?.Dispose();
            _isCustomVelocity?.Dispose();
            _sourceMaterialVelocity?.Dispose();
            _offset?.Dispose();
            _totalVelocity?.Dispose();
            _totalVelocityReadOnly?.Dispose();

            // Cleared only after UnregisterSpecimen, which still dereferences it.
            _specimen = null;
        }
        #endregion
        #region Other Methods
        # region Specimen
        private void RegisterSpecimen()
        {
            _specimen.ValueChanged += OnSpecimenChanged;
            RegisterPartType();
        }
        private void UnregisterSpecimen()
        {
            // The part type handler is removed through the cached specimen, not the current value,
            // which may already be a different specimen.
            UnregisterPartType();
            _specimen.ValueChanged -= OnSpecimenChanged;
        }
        private void OnSpecimenChanged(object sender, EventArgs eventArgs)
        {
            // The part type handler moves from the previously cached specimen to the new one, then
            // the material velocity is read again.
            UnregisterPartType();
            RegisterPartType();
            UpdateSourceMapping();
        }
        private void RegisterPartType()
        {
            _lastRegisteredSpecimen = _specimen.Value; //Needed because of missing nullable parameter on OnPartTypeChanged
            _lastRegisteredSpecimen.PartType.ValueChanged += OnPartTypeChanged;
        }

        private void UnregisterPartType()
        {
            _lastRegisteredSpecimen.PartType.ValueChanged -= OnPartTypeChanged;
            _lastRegisteredSpecimen = null; //Needed because of missing nullable parameter on OnPartTypeChanged
        }

        private void OnPartTypeChanged(object sender, EventArgs eventArgs)
        {
            UpdateSourceMapping();
        }
        #endregion

        private void UpdateSourceMapping()
        {
            // Replaces the bounded value behind the property with the current part's velocity for
            // this wave type. A derived offset listens to this property's PropertyChanged.
            _sourceMaterialVelocity.BoundedValue = GetSourceMaterialVelocity();
        }
        private static IPart GetPart(ISpecimen specimen)
        {
            // Only plate, bar and pipe are mapped. Any other part type throws
            // NotSupportedException, with the value in the message.
            switch (specimen.PartType.Value)
            {
                case PartType.Plate:
                    return specimen.Plate;
                case PartType.Bar:
                    return specimen.Bar;
                case PartType.Pipe:
                    return specimen.Pipe;
                default :
                    throw new NotSupportedException(string.Format("Part type not implemented ({0}).", specimen.PartType.Value));
            }
        }

        private IBoundedValue<double> GetSourceMaterialVelocity()
        {
            var partMaterialClass = GetPart(_specimen.Value).MaterialClass;
            // Longitudinal reads the longitudinal velocity. Every other wave type, Shear included,
            // reads the shear wave velocity.
            switch (WaveType)
            {
                case WaveType.Longitudinal:
                    return partMaterialClass.LongitudinalVelocity;
                default:
                    return partMaterialClass.ShearWaveVelocity;
            }
        }

        private static BoundedValue<double> CreateTotalVelocityBoundedValue(IBoundedValue<double> velocity)
        {
            // Copies the source's boundary, resolution, current value and unit into a new value,
            // so later changes to the source are not reflected.
            return ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>().Reset()
                .SetFullBoundary(velocity.Minimum, velocity.Maximum)
                .SetFixedResolution(velocity.Resolution)
                .SetValue(velocity.Value).SetUnitType(velocity.Unit).BuildResult("TotalVelocity");
        }

        private static ObservableValue<bool> CreateIsCustomVelocityObservableValue(IObservableValue<double> offset)
        {
            // The flag is true when the offset is not approximately equal to zero. The
            // subscription below makes it notify, and so re-evaluate, whenever the offset changes.
            var observableValue = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>().Reset()
                .SetValue(() => !BaseUtil.Net.Math.Comparison.AreApproximatelyEqual(offset.Value, 0), false).SetReadOnly(true).BuildResult("IsCustomVelocity");
            offset.ValueChanged += (_, __) => observableValue.NotifyValuePropertyChanged();
            return observableValue;
        }

        private static BoundedValue<double> CreateOffsetBoundedValue(IObservableValue<double> totalVelocity,
            NumericProperty<double> materialVelocity)
        {
            // Boundary and resolution are unlimited. The value is computed on each read as total
            // minus material, so nothing is stored, and the two subscriptions below exist only to
            // raise change notifications.
            var offsetBoundedValue = new BoundedValue<double>(new UnlimitedBoundary<double>(), new UnlimitedResolution<double>(), new DelegatedValueAccessor<double>(() => totalVelocity.Value - materialVelocity.Value), new LocalValueAccessor<bool>(true), UnitType.Millimeter, new DebugInformation(0, "Offset") { OwnerName = "WaveTypeVelocity" });
            totalVelocity.ValueChanged += (_, __) => offsetBoundedValue.NotifyValuePropertyChanged();
            materialVelocity.PropertyChanged += (_, __) => offsetBoundedValue.NotifyValuePropertyChanged();
            return offsetBoundedValue;
        }
        #endregion
    }
}
