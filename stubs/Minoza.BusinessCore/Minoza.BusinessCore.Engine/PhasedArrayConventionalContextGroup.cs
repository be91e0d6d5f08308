// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using Minoza.BusinessCore.Alarm;
using Minoza.BusinessCore.Calibration;
using Minoza.BusinessCore.Exceptions;
using Minoza.BusinessCore.FocalLaws;
using Minoza.BusinessCore.RayTracing;
using Minoza.BusinessCore.Specimen;
using FormationType = Minoza.Model.UltrasoundTechnology.FormationType;
using ConnectorIdentifier = Minoza.Model.UltrasoundTechnology.ConnectorIdentifier;
using IContextGatePositioningProvider = Minoza.Model.UltrasoundTechnology.IContextGatePositioningProvider;
using ModelInspectionTechnique = Minoza.Model.UltrasoundTechnology.SingleElement.InspectionTechnique;

namespace Minoza.BusinessCore.Engine
{
    /// <summary>
    /// A phased array or conventional group: one context per focal law of its beam generation parameters, sharing the
    /// A-scan window of the group, three gates (A, B, I), three alarms, the pulser and receiver settings kept as set.
    /// </summary>
    internal sealed class PhasedArrayConventionalContextGroup : ContextGroupBase, IPhasedArrayConventionalContextGroup
    {
        private const double ElementPitch = 0.0006;
        private const double LongitudinalVelocity = 5920.0;
        private const double ShearVelocity = 3240.0;
        private readonly List<IContext> _contexts = new List<IContext>();
        private readonly Dictionary<FormationType, ICommonBeamGenerationParameters> _parametersByFormation = new Dictionary<FormationType, ICommonBeamGenerationParameters>();
        private readonly AScanWindowSettings _ascanWindow;
        private readonly RayTracingAccessor _rayTracing = new RayTracingAccessor();
        private readonly Dictionary<WaveType, IVelocity> _velocities;
        private readonly CalibrationState _calibrationState;
        private readonly DGSGroupInfo _dgsInfo;
        private readonly ChoiceValue<ModelInspectionTechnique> _inspectionTechnique;
        private readonly ChoiceValue<FormationType> _beamFormationType;
        private readonly AngleCorrectedBeamFormationPositioningProvider _angleCorrectedProvider;
        private readonly VolumeCorrectedBeamFormationPositioningProvider _volumeCorrectedProvider;
        private readonly SoundPathBeamFormationPositioningProvider _soundPathProvider;
        private double _referenceAmplitudeFactor = 1.0;

        /// <summary>
        /// Creates a group of a technology on a connector, with one beam.
        /// </summary>
        internal PhasedArrayConventionalContextGroup(uint id, ConnectorIdentifier connectorIdentifier, Technology groupTechnology, Technology connectorTechnology, IDataArea dataArea)
            : base(id, connectorIdentifier, groupTechnology, connectorTechnology, dataArea)
        {
            var isConventional = groupTechnology == Technology.Conventional;
            _velocities = new Dictionary<WaveType, IVelocity>
            {
                { BusinessCore.WaveType.Longitudinal, new GroupVelocity(ValueFactory.Observable(LongitudinalVelocity)) },
                { BusinessCore.WaveType.Shear, new GroupVelocity(ValueFactory.Observable(ShearVelocity)) }
            };
            WaveType = ValueFactory.Choice(BusinessCore.WaveType.Shear, _velocities.Keys);
            _ascanWindow = new AScanWindowSettings(() => Velocity.TotalVelocity.Value, 0L, 500000L, 512);
            WaveType.ValueChanged += (sender, e) => _ascanWindow.UpdateDepth();
            Gates = new GateCollection(_ascanWindow.RangeInDepth.Value);
            foreach (IGate gate in Gates.Values)
            {
                IGate enabledGate = gate;
                gate.IsEnabled.ValueChanged += (sender, e) => GatesEnabledChanged?.Invoke(enabledGate.ID, enabledGate.IsEnabled.Value);
            }

            Gates.GatesChanged += (sender, e) => GateCollectionChanged?.Invoke(this, EventArgs.Empty);
            Alarms = Enumerable.Range(0, 3).Select(alarmId => (IAlarm)new GroupAlarm((uint)alarmId)).ToList();
            _calibrationState = new CalibrationState();
            _dgsInfo = new DGSGroupInfo();
            AScanExtraRange = ValueFactory.Choice(AscanExtraRangeType.NoExtension, (AscanExtraRangeType[])Enum.GetValues(typeof(AscanExtraRangeType)));
            AScanSynchronization = ValueFactory.Choice(SynchronizationSource.CreateMainBang(), new[] { SynchronizationSource.CreateMainBang(), SynchronizationSource.CreateGate(0, GateEventType.Crossing) });
            AveragingFactor = ValueFactory.Choice(1u, new[] { 1u, 2u, 4u, 8u, 16u });
            var formationType = isConventional ? FormationType.Conventional : FormationType.Sectorial;
            _beamFormationType = ValueFactory.Choice(formationType, isConventional ? new[] { FormationType.Conventional } : new[] { FormationType.Sectorial, FormationType.Linear, FormationType.Compound, FormationType.Custom });
            _beamFormationType.ValueChanged += (sender, e) => LawFormationConfigurationChanged?.Invoke(this, EventArgs.Empty);
            AreDelaysAdjustedForInstrumentLimitations = ValueFactory.Observable(false);
            IsGeneratorAvailable = ValueFactory.Observable(!isConventional);
            IsLawGenerationSupported = ValueFactory.Observable(!isConventional);
            Filter = ValueFactory.Choice(Filters.None, Filters.All);
            _inspectionTechnique = ValueFactory.Choice(ModelInspectionTechnique.PulseEcho, new[] { ModelInspectionTechnique.PulseEcho, ModelInspectionTechnique.Tofd });
            _inspectionTechnique.ValueChanged += OnInspectionTechniqueChanged;
            PulseWidth = ValueFactory.Bounded(100.0, 25.0, 500.0, 2.5, UnitType.Nanosecond);
            PulseWidthType = ValueFactory.Choice(BusinessCore.PulseWidthType.Automatic, (PulseWidthType[])Enum.GetValues(typeof(PulseWidthType)));
            PulserFrequency = ValueFactory.Bounded(5e6, 0.5e6, 20e6, 0.01e6, UnitType.Hertz);
            RejectionLevel = ValueFactory.Bounded(0.0, 0.0, 80.0, 1.0, UnitType.Percent);
            ReferenceAmplitude = ValueFactory.Bounded(80.0, 5.0, 100.0, 1.0, UnitType.Percent);
            TotalLawsAperture = ValueFactory.Bounded(0.0, 0.0, 1.0, 1e-5, UnitType.Meter);
            WedgeDelay = ValueFactory.Bounded(0.0, 0.0, 1e-4, 1e-9, UnitType.Second);
            TransceiverMode = ValueFactory.Choice(BusinessCore.TransceiverMode.PulseEcho, (TransceiverMode[])Enum.GetValues(typeof(TransceiverMode)));
            RayTracing = _rayTracing;
            _contexts.Add(new Context(0, isConventional ? 0.0 : 45.0, 0.0, _ascanWindow, Gates));
            var geometry = new BeamGeometry(() => _contexts, gateId => Gates[gateId]);
            _angleCorrectedProvider = new AngleCorrectedBeamFormationPositioningProvider(geometry);
            _volumeCorrectedProvider = new VolumeCorrectedBeamFormationPositioningProvider(geometry);
            _soundPathProvider = new SoundPathBeamFormationPositioningProvider(geometry, gateId => Gates[gateId]);
            LawFormationConfigurationChanged += (sender, e) => UpdateProviders();
            LawFormationConfigurationChanged += (sender, e) => TraceBeams();
            TraceBeams();
            _ascanWindow.RangeInDepth.ValueChanged += (sender, e) => UpdateProviders();
        }

        /// <inheritdoc />
        public event EventHandler GateCollectionChanged;

        /// <inheritdoc />
        public event Action<uint, bool> GatesEnabledChanged;

        /// <inheritdoc />
        public event Action<ModelInspectionTechnique> InspectionTechniqueChanged;

        /// <inheritdoc />
        public event EventHandler LawFormationConfigurationChanged;

        /// <inheritdoc />
        public override FormationType FormationType => _beamFormationType.Value;

        /// <inheritdoc />
        public IReadOnlyList<IContext> Contexts => _contexts;

        /// <inheritdoc />
        public IGateCollection Gates { get; }

        /// <inheritdoc />
        public IReadOnlyList<IAlarm> Alarms { get; }

        /// <inheritdoc />
        public IAScanWindowSettings AScanWindow => _ascanWindow;

        /// <inheritdoc />
        public IChoiceValue<AscanExtraRangeType> AScanExtraRange { get; }

        /// <inheritdoc />
        public IChoiceValue<SynchronizationSource> AScanSynchronization { get; }

        /// <inheritdoc />
        public double AscanTimeResolution => _ascanWindow.TimeResolution;

        /// <inheritdoc />
        public IChoiceValue<uint> AveragingFactor { get; }

        /// <inheritdoc />
        public IChoiceValue<FormationType> BeamFormationType => _beamFormationType;

        /// <inheritdoc />
        public ICommonBeamGenerationParameters BeamGenerationParameters { get; private set; }

        /// <summary>
        /// Gets or sets what gives the specimen the engine inspects now (the one the model configured last), the beams' rays go through.
        /// </summary>
        internal Func<ISpecimen> CurrentSpecimen { get; set; }

        /// <inheritdoc />
        public IObservableValue<bool> AreDelaysAdjustedForInstrumentLimitations { get; }

        /// <inheritdoc />
        public IObservableValue<bool> IsGeneratorAvailable { get; }

        /// <inheritdoc />
        public IObservableValue<bool> IsLawGenerationSupported { get; }

        /// <inheritdoc />
        public ICalibrationState CalibrationState => _calibrationState;

        /// <inheritdoc />
        public IDGSGroupInfo DgsInfo => _dgsInfo;

        /// <inheritdoc />
        public IChoiceValue<Filter.FilterInfo> Filter { get; }

        /// <inheritdoc />
        public IChoiceValue<ModelInspectionTechnique> InspectionTechnique => _inspectionTechnique;

        /// <inheritdoc />
        public IBoundedValue<double> PulseWidth { get; }

        /// <inheritdoc />
        public IChoiceValue<PulseWidthType> PulseWidthType { get; }

        /// <inheritdoc />
        public IBoundedValue<double> PulserFrequency { get; }

        /// <inheritdoc />
        public IBoundedValue<double> RejectionLevel { get; }

        /// <inheritdoc />
        public IBoundedValue<double> ReferenceAmplitude { get; }

        /// <inheritdoc />
        public IBoundedValue<double> TotalLawsAperture { get; }

        /// <inheritdoc />
        public IBoundedValue<double> WedgeDelay { get; }

        /// <inheritdoc />
        public IChoiceValue<TransceiverMode> TransceiverMode { get; }

        /// <inheritdoc />
        public IChoiceValue<WaveType> WaveType { get; }

        /// <inheritdoc />
        public IVelocity Velocity => _velocities[WaveType.Value];

        // The velocity of the wave the group uses (the model takes the first one as the group's).
        /// <inheritdoc />
        public IReadOnlyDictionary<WaveType, IVelocity> Velocities => new Dictionary<WaveType, IVelocity> { { WaveType.Value, Velocity } };

        /// <inheritdoc />
        public IRayTracingAccessor RayTracing { get; }

        /// <inheritdoc />
        public IAngleCorrectedBeamFormationPositioningProvider AngleCorrectedBeamFormationPositioningProvider => _angleCorrectedProvider;

        /// <inheritdoc />
        public IVolumeCorrectedBeamFormationPositioningProvider VolumeCorrectedBeamFormationPositioningProvider => _volumeCorrectedProvider;

        /// <inheritdoc />
        public IContextGatePositioningProvider SoundPathBeamFormationPositioningProvider => _soundPathProvider;

        /// <inheritdoc />
        public override bool CanChangeFormationTypeTo(FormationType formationType)
        {
            // A phased array group on the phased array connector can also become a full matrix capture one (the model
            // replaces it then).
            return _beamFormationType.AvailableValues.Contains(formationType)
                   || (formationType == FormationType.TotalFocusingMethod && GroupTechnology == Technology.PhasedArray && ConnectorTechnology == Technology.PhasedArray);
        }

        /// <inheritdoc />
        public bool CanEditBeamPositioningScanOffset()
        {
            return GroupTechnology == Technology.Conventional;
        }

        /// <inheritdoc />
        public bool IsSizingCurveSynchronized()
        {
            return true;
        }

        /// <inheritdoc />
        public void ConfigureBeamFormation(FormationType formationType)
        {
            _beamFormationType.Value = formationType;

            // The beams of the formation, from the parameters it had last (new ones from the current ones the first time;
            // a custom formation has none until a law file is loaded).
            if (!_parametersByFormation.TryGetValue(formationType, out ICommonBeamGenerationParameters parameters) && formationType != FormationType.Custom
                && BeamGenerationParameters != null)
            {
                var factory = new ContextGroupBeamGenerationParametersFactory(BeamGenerationParameters.Specimen, null);
                factory.SetContextGroup(this);
                parameters = factory.CreatePaBeamGenerationParameters(formationType);
            }

            if (parameters != null)
            {
                ConfigureBeamParameters(parameters, true);
            }
        }

        public void ConfigureBeamParameters(ICommonBeamGenerationParameters parameters, bool generateBeams)
        {
            IReadOnlyList<FocalLaw> laws = FocalLaw.Calculate(parameters);
            if (laws.Count > BeamGenerator.MaximumLawQuantity)
            {
                throw new TooMuchLawsException($"{laws.Count} focal laws, the instrument takes {BeamGenerator.MaximumLawQuantity}.");
            }

            // The engine keeps parameters of its own: the model edits copies, and puts the previous ones back when new ones are refused.
            BeamGenerationParameters = CopyOf(parameters);
            _parametersByFormation[parameters.BeamFormationType] = BeamGenerationParameters;
            if (!generateBeams || laws.Count == 0)
            {
                return;
            }

            _contexts.Clear();
            for (int i = 0; i < laws.Count; i++)
            {
                double indexOffset = (laws[i].FirstElement - 1 + (laws[i].ElementAperture - 1) / 2.0) * ElementPitch;
                _contexts.Add(new Context((uint)i, laws[i].RefractedAngle, indexOffset, _ascanWindow, Gates));
            }

            TotalLawsAperture.Value = (laws.Max(law => law.FirstElement + law.ElementAperture) - laws.Min(law => law.FirstElement)) * ElementPitch;
            LawFormationConfigurationChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <inheritdoc />
        public Limits GetCompatibleRange(AscanExtraRangeType type)
        {
            double extension = type == AscanExtraRangeType.RangeAdd10mm ? 0.010 : type == AscanExtraRangeType.StartMinus5mmRangeAdd5mm ? 0.005 : 0.0;
            return new Limits { Minimum = _ascanWindow.RangeInDepth.Minimum + extension, Maximum = _ascanWindow.RangeInDepth.Maximum };
        }

        /// <inheritdoc />
        public Limits GetCompatibleStart(AscanExtraRangeType type)
        {
            double extension = type == AscanExtraRangeType.StartMinus5mmRangeAdd5mm ? 0.005 : 0.0;
            return new Limits { Minimum = _ascanWindow.StartInDepth.Minimum + extension, Maximum = _ascanWindow.StartInDepth.Maximum };
        }

        /// <inheritdoc />
        public void SetMultipleBeamDelays(Dictionary<uint, double> contextDelays, UnitType unit)
        {
            foreach (IContext context in _contexts)
            {
                if (contextDelays.TryGetValue(context.ID, out double delay))
                {
                    context.BeamDelay.Value = UnitUtils.Convert(delay, unit, context.BeamDelay.Unit);
                }
            }
        }

        /// <inheritdoc />
        public void SetDeltaVt(double deltaVt)
        {
            _dgsInfo.DeltaVt = deltaVt;
        }

        /// <inheritdoc />
        public void SetReferenceAmplitudeFactor(double factor)
        {
            _referenceAmplitudeFactor = factor;
        }

        /// <inheritdoc />
        public void SetToReferenceAmplitude(double amplitude)
        {
            GroupGain.AcquisitionGain.Value += GainTo(amplitude);
        }

        /// <inheritdoc />
        public void SetToReferenceAmplitude(double amplitude, uint contextId)
        {
            IContext context = _contexts.First(c => c.ID == contextId);
            context.GainOffset.Value += GainTo(amplitude);
        }

        /// <inheritdoc />
        public IDistanceAmplitudeCorrectionEditor CreateDacEditor(int contextIndex, IUnitConverter<double> converter, IUnitConverter<double> dacConverter)
        {
            return new DistanceAmplitudeCorrectionEditor(contextIndex, converter, dacConverter, false);
        }

        /// <inheritdoc />
        public IDistanceAmplitudeCorrectionEditor CreateReadOnlyDacEditor(int contextIndex, IUnitConverter<double> converter, IUnitConverter<double> dacConverter)
        {
            return new DistanceAmplitudeCorrectionEditor(contextIndex, converter, dacConverter, true);
        }

        /// <inheritdoc />
        public IManualDacCalibration CreateManualDacCalibration(int contextIndex, IUnitConverter<double> converter, IUnitConverter<double> dacConverter, double percentageMode)
        {
            return new ManualDacCalibration(contextIndex, converter, dacConverter, percentageMode);
        }

        /// <inheritdoc />
        public IDacCalibration CreateDacCalibration(ICalibrationEnvelopeGrabber envelopeGrabber, IUnitConverter<double> converter, IUnitConverter<double> dacConverter, double percentageMode)
        {
            return new DacCalibration(envelopeGrabber, converter, dacConverter, percentageMode);
        }

        /// <inheritdoc />
        internal override void CopyFrom(IContextGroup source)
        {
            base.CopyFrom(source);
            if (!(source is IPhasedArrayConventionalContextGroup group))
            {
                return;
            }

            WaveType.Value = group.WaveType.Value;
            _inspectionTechnique.Value = group.InspectionTechnique.Value;
            _ascanWindow.SetInTime(group.AScanWindow.StartInTime.Value, group.AScanWindow.RangeInTime.Value, group.AScanWindow.PointsQuantity.Value);
            if (group.BeamGenerationParameters != null)
            {
                ConfigureBeamParameters(group.BeamGenerationParameters, true);
            }
        }

        private static ICommonBeamGenerationParameters CopyOf(ICommonBeamGenerationParameters parameters)
        {
            switch (parameters)
            {
                case ISectorialBeamGenerationParameters sectorial:
                    return new SectorialBeamGenerationParameters(sectorial.Specimen, sectorial);
                case ICompoundBeamGenerationParameters compound:
                    return new CompoundBeamGenerationParameters(compound.Specimen, compound);
                case ILinearBeamGenerationParameters linear:
                    return new LinearBeamGenerationParameters(linear.BeamFormationType, linear.Specimen, linear);
                default:
                    return parameters;
            }
        }

        // The rays of the beams, traced at their refracted angles from their exit points through the specimen they were computed for
        // (in millimetres, the unit of the positions the ray tracing gives).
        private void TraceBeams()
        {
            ISpecimen specimen = CurrentSpecimen?.Invoke() ?? BeamGenerationParameters?.Specimen;
            IBoundedValue<double> thickness = specimen == null ? null : specimen.PartType.Value == PartType.Pipe ? specimen.Pipe.Thickness : specimen.Plate.Thickness;
            double thicknessInMillimetres = thickness == null ? 0.0 : ToMillimetres(thickness);
            var focusDepth = (BeamGenerationParameters as IPhasedArrayBeamGenerationParameters)?.FocusDepth;
            _rayTracing.Trace(_contexts.Select(context => context.BeamPositioning.RefractedAngle.Value),
                _contexts.Select(context => ToMillimetres(context.BeamPositioning.IndexOffsetRelativeToUniverse)), thicknessInMillimetres,
                focusDepth == null ? thicknessInMillimetres : ToMillimetres(focusDepth));
        }

        private static double ToMillimetres(IBoundedValue<double> distance)
        {
            return UnitUtils.Convert(distance.Value, distance.Unit, UnitType.Millimeter);
        }

        private void UpdateProviders()
        {
            _angleCorrectedProvider.Update();
            _volumeCorrectedProvider.Update();
            _soundPathProvider.Update();
        }

        private double GainTo(double amplitude)
        {
            double reference = ReferenceAmplitude.Value * _referenceAmplitudeFactor;
            return amplitude <= 0.0 ? 0.0 : 20.0 * Math.Log10(reference / amplitude);
        }

        private void OnInspectionTechniqueChanged(object sender, EventArgs e)
        {
            InspectionTechniqueChanged?.Invoke(_inspectionTechnique.Value);
        }
    }
}
