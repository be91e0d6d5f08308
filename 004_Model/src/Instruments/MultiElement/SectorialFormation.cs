/*
 * Exposes a sectorial phased-array beam formation's parameters as editable properties: the first
 * and last refracted angle, the angle step, the focus depth, the focusing type, the first element
 * and the element aperture, plus a derived last element. The constructor builds each property over
 * the matching source value of an ISectorialBeamGenerationParameters instance. UpdateParameters
 * later rebinds all of them to a new instance. A probe-change subscription can collapse both beam
 * angles to the wedge angle and switch the element properties to read-only for tandem probes.
 * Dispose releases the properties and removes that subscription.
 */
using System;
using System.Collections.Generic;
using BaseUtil.Net;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore;
using Minoza.BusinessCore.FocalLaws;
using Minoza.Model.Display.RayTracing;
using Minoza.Model.Probe;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.UltrasoundTechnology.MultiElement
{
    internal class SectorialFormation : FormationPhasedArrayConventionalBase, ISectorialFormation
    {

        #region fields

        /// <summary>
        /// Backs _lastElement: its getter recomputes the value from the first element and aperture
        /// on every read, and its setter does nothing.
        /// </summary>
        private readonly BoundedValue<int> _lastElementBoundedValue;

        private readonly NumericProperty<double> _firstBeamAngle;
        private readonly NumericProperty<double> _lastBeamAngle;
        private readonly NumericProperty<double> _beamAngleStep;
        private readonly NumericProperty<double> _focusDepth;
        private readonly ConvertibleChoiceProperty<FocusingDepthType, FocusingType> _focusingType;
        private readonly NumericProperty<int> _firstElement;
        private readonly NumericProperty<int> _elementAperture;
        private readonly NumericProperty<int> _lastElement;

        /// <summary>
        /// Holds the latest parameter set, replaced by UpdateParameters, so that probe-change
        /// handling acts on the current instance rather than the one given to the constructor.
        /// </summary>
        private ISectorialBeamGenerationParameters _sectorialBeamGenerationParameters;

        #endregion fields

        #region IPhasedArrayConventionalFormation

        public INumericProperty<double> FirstBeamAngle
        {
            get { return _firstBeamAngle; }
        }

        public INumericProperty<double> LastBeamAngle
        {
            get { return _lastBeamAngle; }
        }

        public INumericProperty<double> BeamAngleStep
        {
            get { return _beamAngleStep; }
        }

        public INumericProperty<double> FocusDepth
        {
            get { return _focusDepth; }
        }

        public IChoiceProperty<FocusingType> FocusingType
        {
            get { return _focusingType; }
        }

        public INumericProperty<int> FirstElement
        {
            get { return _firstElement; }
        }

        public INumericProperty<int> ElementAperture
        {
            get { return _elementAperture; }
        }

        public INumericProperty<int> LastElement
        {
            get { return _lastElement; }
        }



        #endregion IPhasedArrayConventionalFormation

        #region constructor / destructor

        internal SectorialFormation(IPhasedArrayConventionalContextGroup businessGroup, ISectorialBeamGenerationParameters sectorialBeamGenerationParameters, AScanWindow ascanWindow,
            DataFilteringConfiguration dataFilteringConfiguration, SynchronizedBusinessContextAndGateList contextsAndGates, IRayTracingAccessor rayTracing, IInternalProbe probe, 
            Func<ScopeWrapper> pauseBeamGenerationWrapper)
            : base(businessGroup, ascanWindow, dataFilteringConfiguration, contextsAndGates, rayTracing, probe, pauseBeamGenerationWrapper)
        {
            // The same increment list is shared by the first and last beam angle properties.
            var firstBeamAngleIncrements = new List<double>
            {
                0.1,
                1.0,
                10.0
            };
            var elementIncrements = new List<int>()
            {
                1,
                5,
                10
            };

            // Millimetre increments for focus depth; viewOffsetIncrements serves as the inch list
            // and beamPointIncrements as the angle step list.
            var focusDepth = new List<double> { 0.01, 0.1, 1, 10 };
            var viewOffsetIncrements = new List<double> { 0.001, 0.01, 0.1, 1 };
            var beamPointIncrements = new List<double> { 0.1, 1, 10 };

            _sectorialBeamGenerationParameters = sectorialBeamGenerationParameters;

            // Each property name embeds the business group ID, so group 3 gives
            // "FirstBeamAngle_Group3".
            _firstBeamAngle = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>().SetSourceValue(sectorialBeamGenerationParameters.FirstBeamRefractedAngle)
                .SetIncrementPreDefined(firstBeamAngleIncrements).SetDecimalDigits(1).BuildResult(string.Format("FirstBeamAngle_Group{0}", businessGroup.ID));
            _firstBeamAngle.UpdateDebugInformation(GetType().FullName, ".ctor");
            _firstBeamAngle.IncrementsChoice.Value = 1;


            _lastBeamAngle = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>().SetSourceValue(sectorialBeamGenerationParameters.LastBeamRefractedAngle)
                .SetIncrementPreDefined(firstBeamAngleIncrements).SetDecimalDigits(1).BuildResult(string.Format("LastBeamAngle_Group{0}", businessGroup.ID));
            _lastBeamAngle.UpdateDebugInformation(GetType().FullName, ".ctor");
            _lastBeamAngle.IncrementsChoice.Value = 1;

            _beamAngleStep = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>().SetSourceValue(sectorialBeamGenerationParameters.BeamRefractedAngleStep)
                .SetIncrementPreDefined(beamPointIncrements).SetDecimalDigits(1).BuildResult(string.Format("BeamAngleSte_Group{0}", businessGroup.ID));  
            _beamAngleStep.UpdateDebugInformation(GetType().FullName, ".ctor");
            _beamAngleStep.IncrementsChoice.Value = 1;

            // Focus depth registers millimetre and inch settings, each with its own increment
            // list, then starts in whichever distance unit is currently chosen globally.
            _focusDepth = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>()
                .SetSourceValue(sectorialBeamGenerationParameters.FocusDepth)
                .AddUnitParameters(UnitType.Millimeter, focusDepth, 1, 2)
                .AddUnitParameters(UnitType.Inch, viewOffsetIncrements, 0.1, 3)
                .SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
                .BuildResult(string.Format("FocusDepth_Group{0}", businessGroup.ID));
            _focusDepth.UpdateDebugInformation(GetType().FullName, ".ctor");

            _focusingType = CreateFocusChoiceProperty(sectorialBeamGenerationParameters, businessGroup.ID);
            _focusingType.UpdateDebugInformation(GetType().FullName, ".ctor");

            // Starts read-only when the probe is already tandem; AdjustForDualProbe recomputes
            // this on each probe change.
            _firstElement = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<int>().SetSourceValue(sectorialBeamGenerationParameters.FirstElement)
                .SetIncrementPreDefined(elementIncrements).SetReadonly(GetReadonlyWhenDualMatrix()).BuildResult(string.Format("FirstElement_Group{0}", businessGroup.ID));
            _firstElement.UpdateDebugInformation(GetType().FullName, ".ctor");

            _elementAperture = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<int>().SetSourceValue(sectorialBeamGenerationParameters.ElementAperture)
                .SetIncrementPreDefined(elementIncrements).SetReadonly(GetReadonlyWhenDualMatrix()).BuildResult(string.Format("ElementAperture_Group{0}", businessGroup.ID)); 
            _elementAperture.UpdateDebugInformation(GetType().FullName, ".ctor");

            // Last element is first element plus aperture minus one, so first 10 with aperture 16
            // gives 25, bounded to 0..256.
            _lastElementBoundedValue = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<int>()
                .SetDelegatedBoundary(() => 0, () => 256)
                .SetValue(() => _firstElement.Value + _elementAperture.Value - 1, i => { }).BuildResult();

            // Always read-only because the value is derived and cannot be written.
            _lastElement = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<int>().SetSourceValue(_lastElementBoundedValue)
                .SetIncrementPreDefined(elementIncrements).SetReadonly(true).BuildResult(string.Format("LastElement_Group{0}", businessGroup.ID));
            _lastElement.UpdateDebugInformation(GetType().FullName, ".ctor");

            // Unsubscribed in Dispose.
            InternalPulserProbe.ProbeChanged += OnProbeChanged;
        }

        #endregion constructor / destructor

        #region methods

        /// <summary>
        /// Rebinds every property to the new source values and stores the new set; the final
        /// notification is needed because the last-element getter reads first element and aperture,
        /// whose sources just changed, and without it listeners keep the old value.
        /// </summary>
        public void UpdateParameters(ISectorialBeamGenerationParameters sectorialBeamGenerationParameters)
        {
            _firstBeamAngle.BoundedValue = sectorialBeamGenerationParameters.FirstBeamRefractedAngle;
            _lastBeamAngle.BoundedValue = sectorialBeamGenerationParameters.LastBeamRefractedAngle;
            _beamAngleStep.BoundedValue = sectorialBeamGenerationParameters.BeamRefractedAngleStep;
            _focusDepth.BoundedValue = sectorialBeamGenerationParameters.FocusDepth;
            _focusingType.ChoiceValue = sectorialBeamGenerationParameters.FocusingDepthType;
            _elementAperture.BoundedValue = sectorialBeamGenerationParameters.ElementAperture;
            _firstElement.BoundedValue = sectorialBeamGenerationParameters.FirstElement;
            _sectorialBeamGenerationParameters = sectorialBeamGenerationParameters;
            _lastElementBoundedValue.NotifyValuePropertyChanged();
        }

        /// <summary>
        /// Acts only for a sectorial conventional formation whose delays are adjusted for
        /// instrument limitations; it then sets both first and last refracted angle to the wedge
        /// angle, collapsing the sweep to one angle. For example, a 36-degree wedge gives 36 for
        /// both, and no multi-element wedge gives 0.
        /// </summary>
        internal static void AdjustFormationIfDelaysAreInvalid(IPhasedArrayConventionalContextGroup businessGroup, IProbe pulserProbe, ISectorialBeamGenerationParameters beamGenerationParameters,
            Func<ScopeWrapper> pauseBeamGenerationWrapper)
        {
            if (businessGroup.BeamFormationType.Value != FormationType.SectorialConventional || !businessGroup.AreDelaysAdjustedForInstrumentLimitations.Value)
            {
                return;
            }

            double newAngleValue = pulserProbe.ConfiguredWedge.Value.MultiElementWedge?.Angle.Value ?? 0.0;
            // Both writes run inside the pause scope; a null wrapper factory falls back to
            // ScopeWrapper.Empty.
            using ((pauseBeamGenerationWrapper ?? (() => ScopeWrapper.Empty)).Invoke())
            {
                beamGenerationParameters.FirstBeamRefractedAngle.Value = newAngleValue;
                beamGenerationParameters.LastBeamRefractedAngle.Value = newAngleValue;
            }
        }

        /// <summary>
        /// Disposes the owned properties only on explicit disposal, then detaches from probe
        /// changes before the base cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _firstBeamAngle?.Dispose();
                _lastBeamAngle?.Dispose();
                _beamAngleStep?.Dispose();
                _focusDepth?.Dispose();
                _focusingType?.Dispose();
                _firstElement?.Dispose();
                _elementAperture?.Dispose();
                _lastElement?.Dispose();
                InternalPulserProbe.ProbeChanged -= OnProbeChanged;
            }

            base.Dispose(disposing);
        }
        #endregion methods

        #region private methods

        /// <summary>
        /// The converter maps the business FocusingDepthType values to the model's FocusingType
        /// choices.
        /// </summary>
        private static ConvertibleChoiceProperty<FocusingDepthType, FocusingType> CreateFocusChoiceProperty(IPhasedArrayBeamGenerationParameters sectorialBeamGenerationParameters, uint businessGroupId)
        {
            return PropertyBuilderPool.Instance.GetConvertibleChoicePropertyBuilderInstance<FocusingDepthType, FocusingType>()
                .SetSourceValue(sectorialBeamGenerationParameters.FocusingDepthType).SetConverter(Tool.Converter.ModelEnumsConverter.FocusingTypeConverter)
                .BuildResult(string.Format("FocusingType_Group{0}", businessGroupId));
        }

        /// <summary>
        /// Does nothing unless the group uses sectorial conventional formation; otherwise it points
        /// the A-scan window at the selected context.
        /// </summary>
        public void UpdateCurrentContext()
        {
            if (InternalBusinessGroup.BeamFormationType.Value != FormationType.SectorialConventional)
            {
                return;
            }

            InternalAScanWindow.UpdateCurrentContext(Contexts.ContextSelector.SelectedContextID.Value);
        }

        /// <summary>
        /// Angle adjustment runs first, so the dual-probe refresh below rebinds from parameters
        /// that already carry the wedge angle.
        /// </summary>
        private void OnProbeChanged()
        {
            AdjustFormationIfDelaysAreInvalid(InternalBusinessGroup, InternalPulserProbe, _sectorialBeamGenerationParameters, GetPauseBeamGenerationWrapper);

            AdjustForDualProbe();
        }

        /// <summary>
        /// Applies the tandem read-only state to first element and aperture, keeps last element
        /// read-only, and for tandem probes re-runs UpdateParameters on the stored set to refresh
        /// the displayed values.
        /// </summary>
        private void AdjustForDualProbe()
        {
            _firstElement.IsReadOnly = GetReadonlyWhenDualMatrix();
            _elementAperture.IsReadOnly = GetReadonlyWhenDualMatrix();

            _lastElement.IsReadOnly = true;

            if (IsProbeDual())
            {
                UpdateParameters(_sectorialBeamGenerationParameters);
            }
        }

        private bool GetReadonlyWhenDualMatrix()
        {
            return IsProbeDual();
        }

        /// <summary>
        /// Treats a probe as dual only when its configuration is MatrixTandem or LinearTandem.
        /// </summary>
        private bool IsProbeDual()
        {
            return InternalPulserProbe.ProbeConfiguration.Value == ProbeConfigurationType.MatrixTandem || InternalPulserProbe.ProbeConfiguration.Value == ProbeConfigurationType.LinearTandem;
        }
        #endregion private methods
    }
}
