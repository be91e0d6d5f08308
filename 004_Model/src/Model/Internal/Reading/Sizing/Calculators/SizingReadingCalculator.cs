/*
 * Shared base for the sizing reading calculators. It tracks the group's selected business context,
 * total velocity and amplitude gain settings, and keeps BusinessContext, the position conversion
 * factor and the gain correction current through PropertyChanged subscriptions. Subclasses supply
 * UpdateSizingCurve and Calculate. Calculate combines these derived values with
 * CalculateReadingValue to set ReadingValue and ReadingStatus. Dispose removes the subscriptions
 * the constructor made.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Sizing;
using UltrasoundFoundation;
using ConversionUtils = UltrasoundFoundation.ConversionUtils;
using IContext = Minoza.BusinessCore.IContext;

namespace Minoza.Model.Reading.SizingCalculators
{
    /// <summary>
    /// Summarize the common properties and methods for the DAC/DGS
    /// sizing calculators.
    /// </summary>
    /// <example> Instructions to use this class :
    /// => Inherite the class for your specific calculator
    /// => Override the Calculate method to calculate the reading value
    /// </example>
    /// <seealso cref="Minoza.Model.Reading.ISizingReadingCalculator" />
    public abstract class SizingReadingCalculator : ISizingReadingCalculator
    {
        #region Fields

        /// <summary>
        /// Indexed by the selected context ID, so ID values are used directly as positions in this
        /// list.
        /// </summary>
        private readonly IReadOnlyList<IContext> _contextList;
        private readonly  BaseUtil.Net.Value.IObservableValue<double> _velocity;
        private readonly IValueProperty<int> _selectedContextId;
        private readonly UnitType _readingUnitType;
        private readonly IAmplitudeSettings _amplitudeSettings;

        #endregion

        #region Properties

        public double ReadingValue { get; protected set; }

        /// <summary>
        /// Stays NotComputed until a subclass's Calculate sets it.
        /// </summary>
        public ReadingStatus ReadingStatus { get; protected set; } = ReadingStatus.NotComputed;

        protected IContext BusinessContext { get; private set; }

        /// <summary>
        /// A C-scan position reading is multiplied by this factor to get the position used for
        /// curve lookups. It is recomputed on every velocity or context change.
        /// </summary>
        protected double CscanPositionToSizingPositionFactor { get; private set; }

        protected IReadOnlyChoiceProperty<CurveType> CurveType { get; }

        protected double GainCorrection { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Order matters: BusinessContext must be chosen before UpdateConversionFactor reads its
        /// refracted angle, and the settings and velocity fields must be set before their update
        /// methods read them. UpdateSizingCurve is not called here, so each subclass calls it in
        /// its own constructor.
        /// </summary>
        internal SizingReadingCalculator(UnitType readingUnitType, IInternalGroup group)
        {
            group.ThrowIfNull(nameof(group));
            _readingUnitType = readingUnitType;

            _contextList = group.BusinessPhasedArrayConventionalGroup.Contexts;
            InitializeSelectedContextId(group, out _selectedContextId);

            // The SelectedContexId will be set before the creation of SizingReadingCalculator
            BusinessContext = _contextList[_selectedContextId.Value];

            CurveType = group.Sizing.Compliance.CurveType;

            InitializeAmplitudeSettings(group, out _amplitudeSettings);
            UpdateGainCorrection();

            InitializeVelocity(group, out _velocity);
            UpdateConversionFactor();
        }

        #endregion

        #region Abstract/Virtual

        /// <summary>
        /// Calculate the reading value and reading status
        /// based on the position reading value and cscan amplitude value.
        /// </summary>
        /// <param name="positionReadingValue">The position reading value.</param>
        /// <param name="cscanAmplitudePercent">The cscan amplitude percent.</param>
        public abstract void Calculate(double positionReadingValue, double cscanAmplitudePercent);

        public virtual void Dispose()
        {
            _selectedContextId.PropertyChanged -= OnContextChanged;
            _velocity.PropertyChanged -= OnVelocityChanged;

            // The null check only guards the unsubscription; InitializeAmplitudeSettings always
            // assigns this field in the constructor.
            if (_amplitudeSettings is not null)
            {
                _amplitudeSettings.IsReferenceGainActivated.PropertyChanged -= AdjustmentGainPropertyChanged;
                _amplitudeSettings.AdjustmentGain.PropertyChanged -= AdjustmentGainPropertyChanged;
            }
        }

        protected abstract void UpdateSizingCurve();
        #endregion

        /// <summary>
        /// Percentage readings are a plain difference, so 60 and 40 give 20. Any other unit uses
        /// Decibel.CalculateGain of the two amplitudes.
        /// </summary>
        protected double CalculateReadingValue(double amplitudePercent, double referenceAmplitudePercent)
        {
            if (_readingUnitType == UnitType.Percentage)
            {
                return amplitudePercent - referenceAmplitudePercent;
            }

            return Decibel.CalculateGain(amplitudePercent, referenceAmplitudePercent);
        }

        #region Private Methods

        [Obsolete("To remove when BusinessContext is removed from the group")]
        private void InitializeSelectedContextId(IInternalGroup group, out IValueProperty<int> selectedContextId)
        {
            selectedContextId = group.InternalContexts.ContextSelector.SelectedContextID;
            // Unsubscribed in Dispose.
            selectedContextId.PropertyChanged += OnContextChanged;
        }

        private void InitializeVelocity(IInternalGroup group, out IObservableValue<double> velocity)
        {
            velocity = group.BusinessPhasedArrayConventionalGroup.Velocity.TotalVelocity;
            velocity.PropertyChanged += OnVelocityChanged;
        }

        private void UpdateBusinessContext(IContext businessContext)
        {
            BusinessContext = businessContext;
        }

        private void UpdateConversionFactor()
        {
            // Builds the factor from a millimetre apparent-position value to a microsecond value
            // along the part-to-VT-axis path. It uses the total velocity in metres per second and
            // the current context's refracted angle, with no angle correction on either side.
            CscanPositionToSizingPositionFactor = ConversionUtils.GetConversionFactor(UnitType.Millimeter,
                                                                                      PathCorrectionType.ApparentPosition                  ,
                                                                                      AngleCorrectionType.Uncorrected,
                                                                                      UnitType.Microsecond,
                                                                                      PathCorrectionType.ApparentPositionPartToVtAxis,
                                                                                      AngleCorrectionType.Uncorrected,
                                                                                      _velocity.Value,
                                                                                      UnitType.MeterPerSecond,
                                                                                      BusinessContext.BeamPositioning.RefractedAngle.Value,
                                                                                      BusinessContext.BeamPositioning.RefractedAngle.Unit);
        }

        private void OnContextChanged(Object sender, PropertyChangedEventArgs e)
        {
            // Only changes to Value trigger an update; other property notifications are ignored.
            if (e.PropertyName != "Value")
            {
                return;
            }

            // The context is switched first because UpdateSizingCurve and UpdateConversionFactor
            // both read BusinessContext.
            UpdateBusinessContext(_contextList[_selectedContextId.Value]);
            UpdateSizingCurve();
            UpdateConversionFactor();
        }

        private void OnVelocityChanged(Object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Value")
            {
                return;
            }

            UpdateConversionFactor();
        }

        private void InitializeAmplitudeSettings(IInternalGroup group, out IAmplitudeSettings amplitudeSettings)
        {
            amplitudeSettings = group.AmplitudeSettings;

            amplitudeSettings.IsReferenceGainActivated.PropertyChanged += AdjustmentGainPropertyChanged;
            amplitudeSettings.AdjustmentGain.PropertyChanged += AdjustmentGainPropertyChanged;
        }

        /// <summary>
        /// The same handler serves both IsReferenceGainActivated and AdjustmentGain, so a change to
        /// either recomputes GainCorrection.
        /// </summary>
        private void AdjustmentGainPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Value")
            {
                return;
            }

            UpdateGainCorrection();
        }

        private void UpdateGainCorrection()
        {
            bool isReferenceGainActivated = _amplitudeSettings.IsReferenceGainActivated.Value;
            double adjustmentGain = _amplitudeSettings.AdjustmentGain.Value;

            // Subclasses apply GainCorrection to C-scan amplitudes through
            // ApplyGainCorrectionToCScanAmplitude before comparing them.
            GainCorrection = ReadingCalculationsUtils.GetGainCorrection(isReferenceGainActivated, adjustmentGain);
        }

        #endregion
    }
}
