/*
 * Presents the beam settings of one conventional group as bindable properties: refracted angle,
 * index and scan offsets, inspection technique, and two TOFD target distances. The constructor
 * builds each property from the shared builder pools and names it with the business group ID.
 * Edits to the refracted angle go through ChangeRefractedAngle, which stores the unit-converted
 * value and raises BeamRegenerationRequested only when the stored angle really changes. The two
 * TOFD distances are kept in private fields of this object, while the angle and offsets wrap
 * values owned by the beam generation parameters. Choosing the technique toggles the current
 * gate's read-only state, and a subscription on the context list passes the selected context ID to
 * the A-scan window until Dispose removes it.
 */
using System;
using BaseUtil.Net;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using Minoza.BusinessCore;
using Minoza.BusinessCore.FocalLaws;
using System.Collections.Generic;
using System.ComponentModel;
using BaseUtil.Net.Unit;
using Minoza.Model.UltrasoundTechnology.MultiElement;
using BaseUtil.Net.Math;
using Minoza.Model.Display.RayTracing;

namespace Minoza.Model.UltrasoundTechnology.SingleElement
{
    /// <summary>
    /// Conventional formation that adds single-element beam settings to the shared phased-array
    /// conventional base.
    /// </summary>
    internal class ConventionalFormation : FormationPhasedArrayConventionalBase,
                                           IConventionalFormation
    {
        #region Fields

        /// <summary>
        /// Wraps the parameters' RefractedAngle value and has ChangeRefractedAngle registered as
        /// its setter, so a change can lead to beam regeneration.
        /// </summary>
        private readonly NumericProperty<double> _refractedAngle;
        private readonly NumericProperty<double> _indexOffset;
        private readonly NumericProperty<double> _scanOffset;
        private readonly ChoiceProperty<InspectionTechnique> _inspectionTechnique;

        private readonly NumericProperty<double> _tofdTargetEntryPointDistance;
        private readonly NumericProperty<double> _tofdTargetBackwallDistance;

        /// <summary>
        /// Backing storage for the two TOFD distance properties, reached only through the getter
        /// and setter lambdas given to their bounded values.
        /// </summary>
        private double _tofdTargetEntryPointDistanceValue;
        private double _tofdTargetBackWallDistanceValue;

        #endregion

        #region Events

        /// <summary>
        /// Raised with EventArgs.Empty, and only from ChangeRefractedAngle after the stored angle
        /// has changed beyond approximate equality.
        /// </summary>
        public event EventHandler BeamRegenerationRequested;

        #endregion

        #region Properties
        
        public INumericProperty<double> RefractedAngle
        {
            get
            {
                return this._refractedAngle;
            }
        }

        public INumericProperty<double> IndexOffset
        {
            get
            {
                return this._indexOffset;
            }
        }

        public INumericProperty<double> ScanOffset
        {
            get
            {
                return this._scanOffset;
            }
        }

        public INumericProperty<double> TofdTargetEntryPointDistance
        {
            get
            {
                return this._tofdTargetEntryPointDistance;
            }
        }

        public INumericProperty<double> TofdTargetBackwallDistance
        {
            get
            {
                return _tofdTargetBackwallDistance;
            }
        }

        /// <summary>
        /// Explicit interface members hand out the A-scan window and data filtering that the base
        /// class holds.
        /// </summary>
        IAScanWindow IUltrasoundFormation.AScanWindow
        {
            get { return this.InternalAScanWindow; }
        }

        IDataFilteringConfiguration IUltrasoundFormation.DataFiltering
        {
            get { return base.InternalDataFiltering; }
        }

        #endregion

        #region IConventionalFormation Members

        public IChoiceProperty<InspectionTechnique> InspectionTechnique
        {
            get
            {
                return this._inspectionTechnique;
            }
        }

        #endregion

        #region Constructor

        internal ConventionalFormation(IPhasedArrayConventionalContextGroup businessGroup,
                                       IConventionalBeamGenerationParameters conventionalBeamGenerationParameters,
                                       IInternalAScanWindow ascanWindow,
                                       DataFilteringConfiguration dataFilteringConfiguration,
                                       ISynchronizedBusinessContextAndGateList contextsAndGates,
                                       IRayTracingAccessor rayTracing,
                                       Probe.IInternalProbe probe,
                                       Func<ScopeWrapper> pauseBeamGenerationWrapper)
            : base(businessGroup, ascanWindow, dataFilteringConfiguration, contextsAndGates, rayTracing, probe, pauseBeamGenerationWrapper)
        {
            // Increment steps offered for the angle; the end of the constructor selects the step
            // of 1.
            var angleChoices = new List<double> { 0.05, 1, 10 };
            this._refractedAngle = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>()
                .SetSourceValue(conventionalBeamGenerationParameters.RefractedAngle)
                .SetDelegatedSetter(ChangeRefractedAngle)
                .SetIncrementPreDefined(angleChoices)
                .SetDecimalDigits(1)
                .BuildResult("RefractedAngle_Group" + businessGroup.ID);
            this._refractedAngle.UpdateDebugInformation(GetType().FullName, ".ctor");

            // Bounded value with a minimum of 0 and unit type Length, reading and writing
            // _tofdTargetEntryPointDistanceValue, so the value lives in this object and not in the
            // business parameters.
            var tofdTargetEntryPointDistance =
                ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>()
                    .SetMinimumBoundary(0)
                    .SetValue(() => _tofdTargetEntryPointDistanceValue,
                              (v) => _tofdTargetEntryPointDistanceValue = v)
                    .SetUnitType(UnitType.Length)
                    .BuildResult();

            // The displayed unit follows the current global distance unit choice, and separate
            // increment lists are registered for time and distance units; the name is built from
            // the property name and the group ID.
            this._tofdTargetEntryPointDistance = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>()
                .SetSourceValue(tofdTargetEntryPointDistance)
                .SetUnit(Tool.Units.Instance.DistanceUnitType.ChoiceValue)
                .AddUnitParameters(UnitType.Time, new List<double>() { 0.01, 0.1, 1 }, 1.0, 2)
                .AddUnitParameters(UnitType.Distance, new List<double>() { 0.001, 0.01, 0.1, 1 }, 1.0, 3)
                .BuildResult(string.Format("{0}_Group{1}", nameof(this.TofdTargetEntryPointDistance), businessGroup.ID));
            this._tofdTargetEntryPointDistance.UpdateDebugInformation(GetType().FullName, ".ctor");


            // Same construction as the entry point distance, backed by
            // _tofdTargetBackWallDistanceValue.
            var distance =
                ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>()
                    .SetMinimumBoundary(0)
                    .SetValue(() => _tofdTargetBackWallDistanceValue,
                              (v) => _tofdTargetBackWallDistanceValue = v)
                    .SetUnitType(UnitType.Length)
                    .BuildResult();

            this._tofdTargetBackwallDistance = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>()
                .SetSourceValue(distance)
                .SetUnit(Tool.Units.Instance.DistanceUnitType.ChoiceValue)
                .AddUnitParameters(UnitType.Time, new List<double>() { 0.01, 0.1, 1 }, 1.0, 2)
                .AddUnitParameters(UnitType.Distance, new List<double>() { 0.001, 0.01, 0.1, 1 }, 1.0, 3)
                .BuildResult(string.Format("{0}_Group{1}", nameof(this.TofdTargetBackwallDistance), businessGroup.ID));
            this._tofdTargetBackwallDistance.UpdateDebugInformation(GetType().FullName, ".ctor");


            // Index and scan offsets use the same unit setup as the TOFD distances, but wrap
            // bounded values from the parameters object, which UpdateParameters can later replace.
            this._indexOffset = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>()
                .SetSourceValue(conventionalBeamGenerationParameters.BeamIndexOffset)
                .SetUnit(Tool.Units.Instance.DistanceUnitType.ChoiceValue)
                .AddUnitParameters(UnitType.Time, new List<double>() { 0.01, 0.1, 1 }, 1.0, 2)
                .AddUnitParameters(UnitType.Distance, new List<double>() { 0.001, 0.01, 0.1, 1 }, 1.0, 3)
                .BuildResult(string.Format("{0}_Group{1}", "IndexOffset", businessGroup.ID));
            this._indexOffset.UpdateDebugInformation(GetType().FullName, ".ctor");

            this._scanOffset = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>()
                .SetSourceValue(conventionalBeamGenerationParameters.BeamScanOffset)
                .SetUnit(Tool.Units.Instance.DistanceUnitType.ChoiceValue)
                .AddUnitParameters(UnitType.Time, new List<double>() { 0.01, 0.1, 1 }, 1.0, 2)
                .AddUnitParameters(UnitType.Distance, new List<double>() { 0.001, 0.01, 0.1, 1 }, 1.0, 3)
                .BuildResult(string.Format("{0}_Group{1}", "ScanOffset", businessGroup.ID));
            this._scanOffset.UpdateDebugInformation(GetType().FullName, ".ctor");
            
            // Choice property bound to the business group's technique;
            // OnInspectionTechniqueChanged runs when its value changes.
            this._inspectionTechnique =
                PropertyBuilderPool.Instance.GetChoicePropertyBuilderInstance<InspectionTechnique>()
                    .SetSourceValue(businessGroup.InspectionTechnique)
                    .SetValueChangedCallback(this.OnInspectionTechniqueChanged)
                    .BuildResult(string.Format("InspectionTechnique_Group{0}", businessGroup.ID));
            this._inspectionTechnique.UpdateDebugInformation(GetType().FullName, ".ctor");
            // Called once directly so the gate's read-only state matches the initial technique
            // instead of waiting for a first change.
            this.OnInspectionTechniqueChanged();
            // Whether read as a value or as an index into angleChoices, 1 selects the step of 1.
            this._refractedAngle.IncrementsChoice.Value = 1;
            // Subscribes last, once every property exists; Dispose removes this handler.
            this.RegisterToContextsChanged();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Points the angle and both offsets at the bounded values of a new parameters object; the
        /// technique and the TOFD distances stay unchanged.
        /// </summary>
        public void UpdateParameters(IConventionalBeamGenerationParameters conventionalBeamGenerationParameters)
        {
            this._refractedAngle.BoundedValue = conventionalBeamGenerationParameters.RefractedAngle;
            this._indexOffset.BoundedValue = conventionalBeamGenerationParameters.BeamIndexOffset;
            this._scanOffset.BoundedValue = conventionalBeamGenerationParameters.BeamScanOffset;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Removes the context handler before disposing the properties so that a context change can
        /// no longer reach this object while it is being torn down.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.UnregisterFromContextsChanged();
                this._refractedAngle.Dispose();
                this._indexOffset.Dispose();
                this._scanOffset.Dispose();
                this._inspectionTechnique.Dispose();
                this._tofdTargetEntryPointDistance.Dispose();
                this._tofdTargetBackwallDistance.Dispose();

                base.Dispose(disposing);
            }
        }

        #endregion



        #region Private Methods

        /// <summary>
        /// TOFD makes the current gate read-only; any other technique leaves it editable.
        /// </summary>
        private void OnInspectionTechniqueChanged()
        {
            this.ContextsAndGates.SetCurrentGateReadOnly(this.InspectionTechnique.Value == SingleElement.InspectionTechnique.TOFD);
        }

        /// <summary>
        /// newAngle comes in the property's unit; the event is raised only when SetBoundedValue
        /// reports that the stored value actually changed.
        /// </summary>
        private void ChangeRefractedAngle(double newAngle)
        {

                bool isBeamRegenerationNeeded = SetBoundedValue(this._refractedAngle, newAngle);

                if (isBeamRegenerationNeeded)
                {
                    if (this.BeamRegenerationRequested != null)
                    {
                        this.BeamRegenerationRequested(this, EventArgs.Empty);
                    }
                }
        }

        /// <summary>
        /// Converts newValue from the property's display unit to the bounded value's unit, and
        /// writes it only if it differs approximately; e.g. stored 45 and new 60 in the same unit
        /// stores 60 and returns true, while new 45 returns false with no write.
        /// </summary>
        private static bool SetBoundedValue(NumericProperty<double> property, double newValue)
        {
            var convertedValue = UnitUtils.Convert(newValue, property.Unit, property.BoundedValue.Unit);

            if (!BaseUtil.Net.Math.Comparison.AreApproximatelyEqual(property.BoundedValue.Value, convertedValue))
            {
                property.BoundedValue.Value = convertedValue;
                return true;
            }

            return false;
        }

        private void UnregisterFromContextsChanged()
        {
            this.Contexts.ContextSelector.Contexts.PropertyChanged -= this.OnCurrentContextChanged;
        }

        private void RegisterToContextsChanged()
        {
            this.Contexts.ContextSelector.Contexts.PropertyChanged += this.OnCurrentContextChanged;
        }

        /// <summary>
        /// Reacts only to changes of the context list's "Value"; the handler is detached while the
        /// A-scan window updates, so a notification raised during that update does not re-enter
        /// this method.
        /// </summary>
        private void OnCurrentContextChanged(object sender,
                                      PropertyChangedEventArgs args)
        {
            if (args.PropertyName != "Value")
            {
                return;
            }

            this.UnregisterFromContextsChanged();

            this.InternalAScanWindow.UpdateCurrentContext(this.Contexts.ContextSelector.SelectedContextID.Value);

            this.RegisterToContextsChanged();
        }

        #endregion
    }
}
