/*
 * Wraps a business-layer context as a model-side context. The constructor builds presentation
 * properties over the business values: beam delay, gain offset, sum gain and a sum-gain mode
 * converted to UpdateMode. It also creates beam positioning and an A-scan window reader, plus a
 * read-only time-corrected gain curve when the business context supplies one. The ID and both
 * sizing curves are read straight from the business context, while the gates come from a proxy
 * whose source list is handed over later through InitializeGateCollection. Dispose releases each
 * wrapper the constructor created.
 */
using System;
using System.Collections.Generic;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore;
using Minoza.Model.Data;
using Minoza.Model.Diagnostic;
using Minoza.Model.Extensions;
using Minoza.Model.Tool;
using Minoza.Model.Tool.Converter;
using Minoza.Model.UltrasoundTechnology.Gate;
using Minoza.Model.UltrasoundTechnology.Sizing;
using SumGainMode = Minoza.BusinessCore.SumGainMode;
using IBusinessContext = Minoza.BusinessCore.IContext;
using IGate = Minoza.Model.UltrasoundTechnology.Gate.IGate;

namespace Minoza.Model.UltrasoundTechnology
{
    public sealed class Context : IContext, IDisposable
    {
        private readonly BeamPositioning _beamPositioning;
        private readonly GateCollectionProxy _gates;
        private readonly NumericProperty<Double> _beamDelay;
        private readonly NumericProperty<Double> _gainOffset;
        private readonly NumericProperty<Double> _sumGain;
        private readonly ConvertibleChoiceProperty<SumGainMode, UpdateMode> _sumGainMode;
        /// <summary>
        /// Both curve fields stay null when the business context has no time-corrected gain curve,
        /// so TimeCorrectedGainCurve can return null.
        /// </summary>
        private readonly ReadOnlyTimeCorrectedGainCurve _readOnlyTimeCorrectedGainCurve;
        private readonly ValueProperty<ISignalCorrectionByPositionCurve> _timeCorrectedGainCurve;
        private readonly ContextAscanWindowReader _contextAscanWindowReader;

        #region IContext

        public INumericProperty<Double> BeamDelay => _beamDelay;

        public IBeamPositioning BeamPositioning => _beamPositioning;

        public IValueProperty<ISignalCorrectionByPositionCurve> TimeCorrectedGainCurve
            => _timeCorrectedGainCurve;

        public INumericProperty<Double> GainOffset => _gainOffset;

        public IReadOnlyList<IGate> Gates => _gates;

        public UInt32 ID => BusinessContext.ID;

        public INumericProperty<Double> SumGain => _sumGain;

        public IAscanWindowReader AscanWindowReader => _contextAscanWindowReader;

        public IReadOnlySizingCurve DistanceAmplitudeCorrection => BusinessContext.DistanceAmplitudeCorrection;
        public IReadOnlySizingCurve DistanceGainSizing => BusinessContext.DistanceGainSizing;

        public IChoiceProperty<UpdateMode> SumGainMode => _sumGainMode;

        #endregion

        /// <summary>
        /// The business context is used without a null check, so a null argument fails on its first
        /// access.
        /// </summary>
        internal Context(IBusinessContext context,
                         IInternalAScanWindow aScanWindow,
                         IObservableValue<UltrasoundCorrectionType> ultrasoundCorrectionTypeValue,
                         IBoundedValue<Double> velocity,
                         IObservableValue<Double> angle)
        {
            // Assigned first because BeamPositioning and the A-scan reader below read
            // BusinessContext rather than the parameter.
            BusinessContext = context;
            
            // The curve depends on the correction type, velocity and angle values so it can follow
            // changes in them; without a source curve neither field is created.
            if (context.TimeCorrectedGainCurve != null)
            {
                _readOnlyTimeCorrectedGainCurve = new ReadOnlyTimeCorrectedGainCurve(context.TimeCorrectedGainCurve,
                                                                                     ultrasoundCorrectionTypeValue,
                                                                                     velocity,
                                                                                     angle);
                // The exposed property wraps the read-only curve as its initial value, which is
                // why Dispose releases the property before the curve.
                _timeCorrectedGainCurve = PropertiesUtils.CreateValueProperty<ISignalCorrectionByPositionCurve>(_readOnlyTimeCorrectedGainCurve);
            }
            // The proxy has no source list until InitializeGateCollection runs, so Gates and
            // InternalGates should be read only after that call.
            _gates = new GateCollectionProxy();
            
            _beamPositioning = new BeamPositioning(BusinessContext.BeamPositioning);

            _beamDelay = CreateBeamDelayProperty(context);
            // Each property is tagged with this type's full name so diagnostics can tell where it
            // was created.
            _beamDelay.UpdateDebugInformation(GetType().FullName);

            _gainOffset = CreateGainOffsetProperty(context);
            _gainOffset.UpdateDebugInformation(GetType().FullName);

            _sumGain = CreateSumGainProperty(context);
            _sumGain.UpdateDebugInformation(GetType().FullName);

            _sumGainMode = InitializeSumGainMode(context.SumGainMode);
            _sumGainMode.UpdateDebugInformation(GetType().FullName);

            // The reader takes the velocity together with the window, which it can use for the
            // window's position.
            _contextAscanWindowReader = new ContextAscanWindowReader(BusinessContext, aScanWindow, velocity);
        }

        public void Dispose()
        {
           // Every release uses the null-conditional operator because the two curve fields may
           // never have been created.
           _gates?.Dispose();
            _timeCorrectedGainCurve?.Dispose();
            _readOnlyTimeCorrectedGainCurve?.Dispose();
            _beamPositioning?.Dispose();
            _beamDelay?.Dispose();
            _gainOffset?.Dispose();
            _sumGain?.Dispose();
            _sumGainMode?.Dispose();
            _contextAscanWindowReader?.Dispose();
        }

        #region Internal

        internal IBusinessContext BusinessContext { get; }

        internal IReadOnlyList<Gate.Gate> InternalGates => _gates;

        /// <summary>
        /// Replaces the proxy's source list, so calling it again switches both Gates and
        /// InternalGates to the new collection.
        /// </summary>
        internal void InitializeGateCollection(LocalObservableList<Gate.Gate> gateCollection)
        {
            _gates.SetSourceList(gateCollection);
        }

        /// <summary>
        /// Static and parameterised by the business context, so a beam delay property can be built
        /// for any context. The builder comes from the shared pool, logs through
        /// DiagnosticSingleton and names the result for diagnostics.
        /// </summary>
        internal static NumericProperty<Double> CreateBeamDelayProperty(IBusinessContext context)
        {
            return PropertyBuilderPool
                .Instance
                .GetNumericPropertyBuilderInstance<Double>(DiagnosticSingleton.HandlePropertyLogging)
                .SetSourceValue(context.BeamDelay)
                .SetUnit(UnitType.Microsecond)
                .AddUnitParameters(UnitType.Microsecond, new[] {0.01, 0.1, 1.0}, 0.01, 2)
                .BuildResult("BeamDelay_Property");
        }

        /// <summary>
        /// Works like the beam delay builder, but expresses the offset in dB units with its own
        /// unit parameters.
        /// </summary>
        internal static NumericProperty<Double> CreateGainOffsetProperty(IBusinessContext context)
        {
            return PropertyBuilderPool
                .Instance.GetNumericPropertyBuilderInstance<Double>(DiagnosticSingleton.HandlePropertyLogging)
                .SetSourceValue(context.GainOffset)
                .AddUnitParameters(UnitType.DbUnits, new[] {0.1, 0.5, 1.0, 2.0, 6.0}, 1, 1)
                .SetUnit(UnitType.DbUnits)
                .BuildResult("GainOffset_Property");
        }

        /// <summary>
        /// Same pattern as the gain offset, in dB units with its own unit parameters.
        /// </summary>
        internal static NumericProperty<Double> CreateSumGainProperty(IBusinessContext context)
        {
            return PropertyBuilderPool
                .Instance.GetNumericPropertyBuilderInstance<Double>(DiagnosticSingleton.HandlePropertyLogging)
                .SetSourceValue(context.SumGain)
                .AddUnitParameters(UnitType.DbUnits, new[] {1.0, 5.0, 10.0}, 1, 0)
                .SetUnit(UnitType.DbUnits)
                .BuildResult("SumGain_Property");
        }

        /// <summary>
        /// Private and used only by the constructor; ModelEnumsConverter.SumGainModeConverter maps
        /// the business SumGainMode choices to the model's UpdateMode.
        /// </summary>
        private static ConvertibleChoiceProperty<SumGainMode, UpdateMode> InitializeSumGainMode(IChoiceValue<SumGainMode> sumGainMode)
        {
            return PropertyBuilderPool
                .Instance.GetConvertibleChoicePropertyBuilderInstance<SumGainMode, UpdateMode>()
                .SetSourceValue(sumGainMode)
                .SetConverter(ModelEnumsConverter.SumGainModeConverter)
                .BuildResult("Context_SumGainMode_Property");
        }

        #endregion Internal
    }
}
