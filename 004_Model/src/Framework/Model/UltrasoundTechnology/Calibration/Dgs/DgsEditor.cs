/*
 * Holds the editable parameters of a DGS (distance gain sizing) calibration for one group and runs
 * the curve calculation from them. The constructor first fills a shared DistanceGainSizingInput,
 * either from the group's stored DGS info when the group is already calibrated or from fixed
 * defaults. It then builds one property per parameter from that input, and each property's
 * callback writes user edits back into it. CalculateDgs builds a fresh input from the current
 * property values, gets an output from the calibration service, and either raises an event on
 * error or previews the output; AcceptCalibration later accepts the most recent output. Read-only
 * flags depend on the calibrated state, live mode, the editor state and the reflector type, and
 * are recomputed after construction, after a successful calculation and on reset.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Calibration;
using Minoza.BusinessCore.FocalLaws;
using Minoza.Model.Diagnostic;
using Minoza.Model.Probe;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Sizing;

namespace Minoza.Model.UltrasoundTechnology.Calibration.DGS
{
    /// <summary>
    ///     The DGS editor.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Normal for graphical with tons of parameters")]
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Normal for graphical with tons of parameters")]
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "Normal for graphical with tons of parameters")]
    [SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "Cal", Justification = "Cal is a legacy prefix for this kind of interface")]
    internal class DgsEditor : IDgsEditor, IDisposable
    {
        /// <summary>
        /// Reflector diameters in millimetres offered for dual probes;
        /// ReflectorDiameterAvailableValuesForProbeDual converts them through a UnitConverter each
        /// time it is read.
        /// </summary>
        private static readonly double[] ReflectorDiametersForProbeDualInMillimeters = { 1, 1.5, 2, 3, 5, 8 };
        /// <summary>
        /// Registration levels in millimetres offered for dual probes, converted the same way by
        /// RegistrationLevelAvailableValuesForProbeDual.
        /// </summary>
        private static readonly double[] RegistrationLevelsForProbeDualInMillimeters = { 1, 1.5, 2, 3, 5, 8 };
        /// <summary>
        /// Warning curve offset properties: curve N is built only when the compliance has at least
        /// N offsets, otherwise it stays null, so WarningCurveN can return null and Dispose uses
        /// null-conditional calls.
        /// </summary>
        private readonly NumericProperty<double> _warningCurve1;
        private readonly NumericProperty<double> _warningCurve2;
        private readonly NumericProperty<double> _warningCurve3;
        private readonly ChoiceProperty<DistanceGainSizingReflectorType> _reflectorType;
        private readonly NumericProperty<double> _reflectorDiameter;
        private readonly NumericProperty<double> _calibrationBlockAttenuation;
        private readonly NumericProperty<double> _deltaVk;
        private readonly NumericProperty<double> _registrationLevel;
        private readonly NumericProperty<double> _deltaV;
        private readonly NumericProperty<double> _specimenAttenuation;
        /// <summary>
        /// Working input seeded at construction and kept in step by the property callbacks;
        /// UpdateReadOnlyFromReflectorType reads its reflector type, while CalculateDgs builds its
        /// own separate input from the properties.
        /// </summary>
        private readonly DistanceGainSizingInput _input;
        /// <summary>
        /// Result of the latest CalculateDgs call; it is null until the first call and is replaced
        /// on every call, including calls whose output reports an error.
        /// </summary>
        private IDistanceGainSizingOutput _output;
        private readonly ICompliance _curveCompliance;
        /// <summary>
        /// Reflector types offered by the choice property, filled once by InitReflectorType from
        /// the probe configuration.
        /// </summary>
        private readonly LocalObservableList<DistanceGainSizingReflectorType> _availableReflectorTypes = new LocalObservableList<DistanceGainSizingReflectorType>();
        /// <summary>
        /// When true, the parameters stay editable even after the group is DGS-calibrated.
        /// </summary>
        private readonly bool _isLive;
        /// <summary>
        /// Editor state given at construction; while it is CalibratingDgs on an uncalibrated or
        /// live group, DeltaVt is read-only.
        /// </summary>
        private readonly State _currentState;

        /// <summary>
        /// Initialization order matters: InitializeDgs assigns _input, which every later Init
        /// reads, and InitReflectorType must run before InitDeltaVk and InitReflectorDiameter
        /// because their initial read-only flags are derived from _reflectorType.Value.
        /// </summary>
        public DgsEditor(ICalibrationService businessCalibration, IPhasedArrayConventionalContextGroup businessGroup, ICompliance compliance = null, bool isLive = false, State currentState = State.Idle)
        {
            BusinessGroup = businessGroup;
            _isLive = isLive;
            _currentState = currentState;

            // IsProbeDual is only computed for the PhasedArrayConventional formation; any other
            // formation leaves it false, so its defaults use a flat-bottom hole.
            if(BusinessGroup.BeamGenerationParameters.BeamFormationType == FormationType.PhasedArrayConventional)
            {
                // The cast relies on the formation check above.
                var group = (IConventionalBeamGenerationParameters)BusinessGroup.BeamGenerationParameters;
                IsProbeDual = group.Probe.ProbeConfigurationType == ProbeConfigurationType.NotchedProbeDual;
            }

            _curveCompliance = compliance;
            BusinessCalibration = businessCalibration;
            InitializeDgs(out _input, IsProbeDual);
            InitReflectorType(out _reflectorType);
            InitDeltaVk(out _deltaVk);
            InitReflectorDiameter(out _reflectorDiameter);
            InitCalibrationBlockAttenuation(out _calibrationBlockAttenuation);
            InitDeltaV(out _deltaV);
            InitSpecimenAttenuation(out _specimenAttenuation);
            InitRegistrationLevel(out _registrationLevel);

            // One warning curve per available compliance offset, up to three; for example, two
            // offsets create curves 1 and 2 and leave curve 3 null.
            if( _curveCompliance != null && _curveCompliance.Offsets.Count > 0 )
            {
                InitializeWarningCurve(0, SetCurve1Offset, out _warningCurve1);
            }


            if( _curveCompliance != null && _curveCompliance.Offsets.Count > 1 )
            {
                InitializeWarningCurve(1, SetCurve2Offset, out _warningCurve2);
            }


            if( _curveCompliance != null && _curveCompliance.Offsets.Count > 2 )
            {
                InitializeWarningCurve(2, SetCurve3Offset, out _warningCurve3);
            }

            // Applied last, once every property exists, so the flags set by the builders are
            // replaced by the rules based on state and reflector type.
            UpdateReadOnlyParametersStates();
        }

        /// <summary>
        /// A calibrated group that is not live locks all seven DGS parameters; otherwise they are
        /// unlocked, except DeltaVt while calibrating, and DeltaVk and the diameter, which follow
        /// the reflector type. The warning curves are not touched here.
        /// </summary>
        private void UpdateReadOnlyParametersStates()
        {
            if(BusinessGroup.CalibrationState.DistanceGainSizingCalibrated.Value && !_isLive)
            {
                // Calibrated
                _reflectorType.IsReadOnly = true;
                _deltaV.IsReadOnly = true;
                _calibrationBlockAttenuation.IsReadOnly = true;
                _specimenAttenuation.IsReadOnly = true;
                _registrationLevel.IsReadOnly = true;
                _deltaVk.IsReadOnly = true;
                _reflectorDiameter.IsReadOnly = true;
            }
            else
            {
                // Not calibrated
                _reflectorType.IsReadOnly = false;
                _deltaV.IsReadOnly = _currentState == State.CalibratingDgs;
                _calibrationBlockAttenuation.IsReadOnly = false;
                _specimenAttenuation.IsReadOnly = false;
                _registrationLevel.IsReadOnly = false;
                // DeltaVk and the reflector diameter are not simply unlocked: notch reflectors
                // unlock DeltaVk, and flat-bottom or side-drilled holes unlock the diameter.
                UpdateReadOnlyFromReflectorType();
            }
        }

        /// <summary>
        /// Calculates the DGS curve.
        /// </summary>
        /// <param name="echoPosition">The position of the echo.</param>
        /// <param name="echoAmplitude">The amplitude of the echo.</param>
        /// <returns><c>true</c> is the calculation was successful, <c>false</c> otherwise.</returns>
        public bool CalculateDgs(double echoPosition, double echoAmplitude)
        {
            // Lengths are converted from the property's own unit to metres; for example, a value
            // of 3 in millimetres becomes 0.003 m. Attenuations and gains are passed as read.
            DistanceGainSizingInput input = new DistanceGainSizingInput
            {
                EchoFullPathPositionInSecond = echoPosition,
                EchoAmplitudeInPercent = echoAmplitude,
                DeltaVIndB = DeltaVt.Value,
                CalibrationBlockAttenuationIndBPerMeter = CalibrationBlockAttenuation.Value,
                DeltaVkIndB = DeltaVk.Value,
                ReflectorDiameterInMeter = UnitUtils.Convert(ReflectorDiameter.Value, ReflectorDiameter.Unit, UnitType.DistanceMeter),
                ReflectorType = ReflectorType.Value,
                RegistrationLevelInMeter = UnitUtils.Convert(RegistrationLevel.Value, RegistrationLevel.Unit, UnitType.DistanceMeter),
                SpecimenAttenuationIndBPerMeter = SpecimenAttenuation.Value,
                TargetGroup = BusinessGroup
            };

            // Goes through the virtual hook rather than the service directly, so a subclass can
            // supply the output.
            _output = CalculateDistanceGainSizingCurve(input);

            // A GainMaximumExceeded status has its own event, and any other error status raises
            // CalibrationFailed; both paths return false without previewing or recomputing
            // read-only flags.
            if(_output.HasError())
            {
                if(_output.Status == DistanceGainSizingStatus.GainMaximumExceeded)
                {
                    GainMaximumExceeded?.Invoke();
                }
                else
                {
                    CalibrationFailed?.Invoke();
                }
                return false;
            }

            // Preview comes first, then the read-only flags are recomputed, which locks the
            // parameters if the group now reports DGS calibrated and the editor is not live.
            _output.Preview();
            UpdateReadOnlyParametersStates();
            return true;
        }

        /// <summary>
        /// Calculates the distance gain sizing curve.
        /// </summary>
        /// <param name="input">The input.</param>
        protected virtual IDistanceGainSizingOutput CalculateDistanceGainSizingCurve(DistanceGainSizingInput input)
        {
            // Default calculation delegates to the calibration service with the input built by
            // CalculateDgs.
            return BusinessCalibration.CalculateDistanceGainSizingCurve(input);
        }

        /// <summary>
        /// Accepts the latest output; does nothing if CalculateDgs has never run.
        /// </summary>
        public void AcceptCalibration()
        {
            _output?.Accept();
        }

        /// <summary>
        /// Only recomputes the read-only flags; property values, _input and _output are left as
        /// they are.
        /// </summary>
        public void ResetCalibration()
        {
            UpdateReadOnlyParametersStates();
        }


        protected ICalibrationService BusinessCalibration { get; }

        protected IPhasedArrayConventionalContextGroup BusinessGroup { get; }

        /// <summary>
        /// Curve numbers written to the compliance are 1-based while InitializeWarningCurve's index
        /// is 0-based, so index 0 pairs with this setter. The curve is selected before the offset
        /// is written, and previousValue is unused.
        /// </summary>
        private void SetCurve1Offset(double value, double previousValue)
        {
            _curveCompliance.CurrentCurve.Value = 1;
            _curveCompliance.CurrentCurveOffSet.Value = value;
        }

        /// <summary>
        /// Same as SetCurve1Offset but selects curve 2, paired with offset index 1.
        /// </summary>
        private void SetCurve2Offset(double value, double previousValue)
        {
            _curveCompliance.CurrentCurve.Value = 2;
            _curveCompliance.CurrentCurveOffSet.Value = value;
        }

        /// <summary>
        /// Same as SetCurve1Offset but selects curve 3, paired with offset index 2.
        /// </summary>
        private void SetCurve3Offset(double value, double previousValue)
        {
            _curveCompliance.CurrentCurve.Value = 3;
            _curveCompliance.CurrentCurveOffSet.Value = value;
        }

        /// <summary>
        /// A calibrated group restores its stored values; otherwise defaults are used, and isDual
        /// only affects the default reflector type.
        /// </summary>
        private void InitializeDgs(out DistanceGainSizingInput input, bool isDual = false)
        {
            if(BusinessGroup.CalibrationState.DistanceGainSizingCalibrated.Value)
            {
                InitializeDgsWithSetupValues(out input);
            }
            else
            {
                InitializeDgsWithDefaultValues(out input,isDual);
            }
        }

        /// <summary>
        /// Group-level values come from the group's DgsInfo, while per-context values come from the
        /// first context only; First throws if the group has no contexts.
        /// </summary>
        private void InitializeDgsWithSetupValues(out DistanceGainSizingInput input)
        {
            input = new DistanceGainSizingInput
            {
                TargetGroup = BusinessGroup,
                EchoAmplitudeInPercent = BusinessGroup.Contexts.First().DgsInfo.EchoAmplitude,
                EchoFullPathPositionInSecond = BusinessGroup.Contexts.First().DgsInfo.EchoPosition,
                ReflectorDiameterInMeter = BusinessGroup.DgsInfo.ReflectorDiameter,
                CalibrationBlockAttenuationIndBPerMeter = BusinessGroup.Contexts.First().DgsInfo.CalibrationBlockAttenuation,
                DeltaVIndB = BusinessGroup.DgsInfo.DeltaVt,
                SpecimenAttenuationIndBPerMeter = BusinessGroup.Contexts.First().DgsInfo.SpecimenAttenuation,
                RegistrationLevelInMeter = BusinessGroup.DgsInfo.RegistrationLevel,
                ReflectorType = BusinessGroup.DgsInfo.ReflectorType,
                DeltaVkIndB = BusinessGroup.Contexts.First().DgsInfo.DeltaVk
            };
        }

        /// <summary>
        /// Defaults are a 3 mm (0.003 m) reflector diameter and registration level, with zero echo,
        /// gain and attenuations; dual probes default to a side-drilled hole, others to a
        /// flat-bottom hole.
        /// </summary>
        private void InitializeDgsWithDefaultValues(out DistanceGainSizingInput input, bool isDual)
        {
            input = new DistanceGainSizingInput
            {
                TargetGroup = BusinessGroup,
                EchoAmplitudeInPercent = 0.0,
                EchoFullPathPositionInSecond = 0.0,
                ReflectorDiameterInMeter = 0.003,
                CalibrationBlockAttenuationIndBPerMeter = 0.0,
                DeltaVIndB = 0.0,
                SpecimenAttenuationIndBPerMeter = 0.0,
                RegistrationLevelInMeter = 0.003,
                ReflectorType = isDual? DistanceGainSizingReflectorType.SideDrilledHole: DistanceGainSizingReflectorType.FlatBottomHole
            };

            // A 2 dB DeltaVk is only for notch reflectors; since the defaults above pick
            // SideDrilledHole or FlatBottomHole, this path always yields 0.
            input.DeltaVkIndB = input.ReflectorType == DistanceGainSizingReflectorType.ExteriorNotch ||
                                input.ReflectorType == DistanceGainSizingReflectorType.InteriorNotch ? 2 : 0;
        }

        private void InitReflectorDiameter(out NumericProperty<double> reflectorDiameter)
        {
            // Stored in metres and bounded to 0.5 mm to 100 mm; editable at build time only for
            // flat-bottom or side-drilled holes, and offered in millimetres or inches.
            reflectorDiameter = PropertyBuilderPool.Instance
                                .GetLocalNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging, nameof(InitReflectorDiameter))
                                .SetValue(_input.ReflectorDiameterInMeter)
                                .SetCallback((value, previousValue) => _input.ReflectorDiameterInMeter = value)
                                .SetBoundary(0.0005, 0.1)
                                .SetReadOnly(_reflectorType.Value != DistanceGainSizingReflectorType.FlatBottomHole
                                             && _reflectorType.Value != DistanceGainSizingReflectorType.SideDrilledHole)
                                .SetUnit(UnitType.DistanceMeter, Units.Instance.DistanceUnitType.ChoiceValue)
                                .AddUnitParameters(UnitType.DistanceMillimeter, UnitProperties.GetDefaultIncrementList(UnitType.DistanceMillimeter), UnitProperties.GetDefaultIncrement(UnitType.DistanceMillimeter), UnitProperties.GetDefaultDecimalDigitCount(UnitType.DistanceMillimeter))
                                .AddUnitParameters(UnitType.DistanceInch, UnitProperties.GetDefaultIncrementList(UnitType.DistanceInch), UnitProperties.GetDefaultIncrement(UnitType.DistanceInch), UnitProperties.GetDefaultDecimalDigitCount(UnitType.DistanceInch))
                                .BuildResult("ReflectorDiameter");
        }

        private void InitCalibrationBlockAttenuation(out NumericProperty<double> calibrationBlockAttenuation)
        {
            // Bounded to 0 to 500 dB/m, with dB/m and dB/inch display options.
            calibrationBlockAttenuation = PropertyBuilderPool.Instance
                                          .GetLocalNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging, nameof(InitCalibrationBlockAttenuation))
                                          .SetValue(_input.CalibrationBlockAttenuationIndBPerMeter)
                                          // This value cannot be changed if DGS has been already calibrated
                                          .SetCallback((value, previousValue) => _input.CalibrationBlockAttenuationIndBPerMeter = value)
                                          .SetBoundary(0, 500)
                                          .SetUnit(UnitType.AttenuationDecibelPerMeter, Units.Instance.AttenuationPerDistanceUnitType.ChoiceValue)
                                          .AddUnitParameters(UnitType.AttenuationDecibelPerMeter, UnitProperties.GetDefaultIncrementList(UnitType.AttenuationDecibelPerMeter), UnitProperties.GetDefaultIncrement(UnitType.AttenuationDecibelPerMeter), UnitProperties.GetDefaultDecimalDigitCount(UnitType.AttenuationDecibelPerMeter))
                                          .AddUnitParameters(UnitType.AttenuationDecibelPerInch, UnitProperties.GetDefaultIncrementList(UnitType.AttenuationDecibelPerInch), UnitProperties.GetDefaultIncrement(UnitType.AttenuationDecibelPerInch), UnitProperties.GetDefaultDecimalDigitCount(UnitType.AttenuationDecibelPerInch))
                                          .BuildResult("_calibrationBlockAttenuation");
        }

        private void InitDeltaV(out NumericProperty<double> deltaV)
        {
            // The bounds are given as functions, so they track the group's current acquisition
            // gain instead of being fixed at construction.
            deltaV = PropertyBuilderPool.Instance
                     .GetLocalNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging, nameof(InitDeltaV))
                     .SetValue(_input.DeltaVIndB)
                     .SetCallback(SetDeltaVtCallback)
                     .SetBoundary(GetMinimumDeltaVt, GetMaximumDeltaVt)
                     .SetUnit(UnitType.Gain)
                     .AddUnitParameters(UnitType.Gain, UnitProperties.GetDefaultIncrementList(UnitType.Gain), UnitProperties.GetDefaultIncrement(UnitType.Gain), UnitProperties.GetDefaultDecimalDigitCount(UnitType.Gain))
                     .BuildResult("DeltaVt");
        }

        /// <summary>
        /// Besides updating _input, this pushes the new DeltaVt to the group at once, so edits take
        /// effect before any calculation.
        /// </summary>
        protected virtual void SetDeltaVtCallback(double value, double previousValue)
        {
            _input.DeltaVIndB = value;
            BusinessGroup.SetDeltaVt(value);
        }

        /// <summary>
        /// Lowest DeltaVt is the headroom below the current acquisition gain, floored at -20 dB;
        /// for example, minimum 0 and value 30 gives -30, clamped to -20, and value 10 gives -10.
        /// </summary>
        protected double GetMinimumDeltaVt()
        {
            double maximumOffset = BusinessGroup.GroupGain.AcquisitionGain.Minimum - BusinessGroup.GroupGain.AcquisitionGain.Value;
            return maximumOffset < -20.0 ? -20.0 : maximumOffset;
        }

        /// <summary>
        /// Highest DeltaVt is the headroom above the current acquisition gain, capped at 60 dB; for
        /// example, maximum 80 and value 10 gives 70, capped to 60, and value 50 gives 30.
        /// </summary>
        protected double GetMaximumDeltaVt()
        {
            double maximumOffset = BusinessGroup.GroupGain.AcquisitionGain.Maximum - BusinessGroup.GroupGain.AcquisitionGain.Value;
            return maximumOffset > 60 ? 60 : maximumOffset;
        }

        private void InitDeltaVk(out NumericProperty<double> deltaVk)
        {
            // Bounded to ±20 dB; editable at build time only for exterior or interior notch
            // reflectors.
            deltaVk = PropertyBuilderPool.Instance
                      .GetLocalNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging, nameof(InitDeltaVk))
                      .SetValue(_input.DeltaVkIndB)
                      .SetCallback((value, previousValue) => _input.DeltaVkIndB = value)
                      .SetBoundary(-20, 20)
                      .SetUnit(UnitType.Gain)
                      .SetReadOnly(_reflectorType.Value != DistanceGainSizingReflectorType.ExteriorNotch &&
                                   _reflectorType.Value != DistanceGainSizingReflectorType.InteriorNotch)
                      .AddUnitParameters(UnitType.Gain, UnitProperties.GetDefaultIncrementList(UnitType.Gain), UnitProperties.GetDefaultIncrement(UnitType.Gain), UnitProperties.GetDefaultDecimalDigitCount(UnitType.Gain))
                      .BuildResult("_deltaVk");
        }

        private void InitSpecimenAttenuation(out NumericProperty<double> specimenAttenuation)
        {
            // Bounded to 0 to 500 dB/m; edits go through an overridable callback.
            specimenAttenuation = PropertyBuilderPool.Instance
                                  .GetLocalNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging, nameof(InitSpecimenAttenuation))
                                  .SetValue(_input.SpecimenAttenuationIndBPerMeter)
                                  .SetCallback(SetSpecimenAttenuationCallback)
                                  .SetBoundary(0, 500)
                                  .SetUnit(UnitType.AttenuationDecibelPerMeter, Units.Instance.AttenuationPerDistanceUnitType.ChoiceValue)
                                  .AddUnitParameters(UnitType.AttenuationDecibelPerMeter, UnitProperties.GetDefaultIncrementList(UnitType.AttenuationDecibelPerMeter), UnitProperties.GetDefaultIncrement(UnitType.AttenuationDecibelPerMeter), UnitProperties.GetDefaultDecimalDigitCount(UnitType.AttenuationDecibelPerMeter))
                                  .AddUnitParameters(UnitType.AttenuationDecibelPerInch, UnitProperties.GetDefaultIncrementList(UnitType.AttenuationDecibelPerInch), UnitProperties.GetDefaultIncrement(UnitType.AttenuationDecibelPerInch), UnitProperties.GetDefaultDecimalDigitCount(UnitType.AttenuationDecibelPerInch))
                                  .BuildResult("SpecimenAttenuation");
        }

        protected virtual void SetSpecimenAttenuationCallback(double value, double previousValue)
        {
            // Only updates _input; the value reaches the calculation when CalculateDgs reads the
            // property.
            _input.SpecimenAttenuationIndBPerMeter = value;
        }

        private void InitRegistrationLevel(out NumericProperty<double> registrationLevel)
        {
            // Stored in metres and bounded to 0.5 mm to 25.4 mm, with millimetre and inch display
            // options.
            registrationLevel = PropertyBuilderPool.Instance
                                .GetLocalNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging, nameof(InitRegistrationLevel))
                                .SetValue(_input.RegistrationLevelInMeter)
                                .SetCallback(SetRegistrationLevelCallback)
                                .SetBoundary(0.0005, 0.0254)
                                .SetUnit(UnitType.DistanceMeter, Units.Instance.DistanceUnitType.ChoiceValue)
                                .AddUnitParameters(UnitType.DistanceMillimeter, UnitProperties.GetDefaultIncrementList(UnitType.DistanceMillimeter), UnitProperties.GetDefaultIncrement(UnitType.DistanceMillimeter), UnitProperties.GetDefaultDecimalDigitCount(UnitType.DistanceMillimeter))
                                .AddUnitParameters(UnitType.DistanceInch, UnitProperties.GetDefaultIncrementList(UnitType.DistanceInch), UnitProperties.GetDefaultIncrement(UnitType.DistanceInch), UnitProperties.GetDefaultDecimalDigitCount(UnitType.DistanceInch))
                                .BuildResult("RegistrationLevel");
        }

        protected virtual void SetRegistrationLevelCallback(double value, double previousValue)
        {
            // Only updates _input; subclasses may override to add behaviour.
            _input.RegistrationLevelInMeter = value;
        }

        private void InitializeWarningCurve(int curveIndex, Action<double, double> setter, out NumericProperty<double> warningCurve)
        {
            // The bounds are copied as numbers at construction, so later changes to the
            // compliance's offset range are not reflected in this property.
            double minvalue = _curveCompliance.CurrentCurveOffSet.Minimum;
            double maxvalue = _curveCompliance.CurrentCurveOffSet.Maximum;
            UnitType digitalgain = UnitType.Gain;
            var digitalWarningAvailableIncrements = _curveCompliance.CurrentCurveOffSet.IncrementsChoice.AvailableValues;
            var digitalWarningCurrentIncrement = _curveCompliance.CurrentCurveOffSet.IncrementsChoice.Value;

            // The initial value is the compliance's stored offset for this index, and the display
            // uses one decimal digit with the compliance's increment choices.
            warningCurve =PropertyBuilderPool.Instance.GetLocalNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging, nameof(InitializeWarningCurve))
          .SetUnit(digitalgain)
          .SetCallback(setter)

          .SetBoundary(minvalue, maxvalue)

          .SetValue(_curveCompliance.Offsets[curveIndex])
          .AddUnitParameters(digitalgain, digitalWarningAvailableIncrements, digitalWarningCurrentIncrement, 1)
          .BuildResult("WaringCurve");
        }

        private void InitReflectorType(out ChoiceProperty<DistanceGainSizingReflectorType> reflectorType)
        {
            // Offered types: a dual probe gets side-drilled hole and generic; a non-dual probe
            // with a zero wedge angle gets flat-bottom, side-drilled and generic; an angled wedge
            // gets flat-bottom, side-drilled and both notches; any other formation gets every enum
            // value.
            if(BusinessGroup.BeamGenerationParameters.BeamFormationType == FormationType.PhasedArrayConventional)
            {
                var group = (IConventionalBeamGenerationParameters)BusinessGroup.BeamGenerationParameters;
                if (group.Probe.ProbeConfigurationType == ProbeConfigurationType.NotchedProbeDual)
                {
                    _availableReflectorTypes.Add(DistanceGainSizingReflectorType.SideDrilledHole);
                    _availableReflectorTypes.Add(DistanceGainSizingReflectorType.Generic);
                }
                else
                {
                    // Only a wedge angle within double.Epsilon of zero counts as straight; any
                    // measurable angle takes the notch branch.
                    if (Math.Abs(group.Probe.Wedge.Angle) < double.Epsilon)
                    {
                        _availableReflectorTypes.Add(DistanceGainSizingReflectorType.FlatBottomHole);
                        _availableReflectorTypes.Add(DistanceGainSizingReflectorType.SideDrilledHole);
                        _availableReflectorTypes.Add(DistanceGainSizingReflectorType.Generic);
                    }
                    else
                    {
                        _availableReflectorTypes.Add(DistanceGainSizingReflectorType.FlatBottomHole);
                        _availableReflectorTypes.Add(DistanceGainSizingReflectorType.SideDrilledHole);
                        _availableReflectorTypes.Add(DistanceGainSizingReflectorType.ExteriorNotch);
                        _availableReflectorTypes.Add(DistanceGainSizingReflectorType.InteriorNotch);
                    }
                }
            }
            else
            {
                _availableReflectorTypes.AddRange(Enum.GetValues(typeof(DistanceGainSizingReflectorType)).Cast<DistanceGainSizingReflectorType>());
            }

            // Built editable; UpdateReadOnlyParametersStates sets its final flag at the end of the
            // constructor.
            reflectorType = PropertyBuilderPool.Instance.GetLocalChoicePropertyBuilderInstance<DistanceGainSizingReflectorType>(DiagnosticSingleton.HandlePropertyLogging, nameof(InitReflectorType))
                                                 .Reset()
                                                 .SetValue(_input.ReflectorType)
                                                 .SetCallback(ReflectorTypeSetter)
                                                 .SetAvailableItems(_availableReflectorTypes)
                                                 .SetReadOnly(false)
                                                 .BuildResult("");
        }

        /// <summary>
        /// Stores the new type and re-evaluates the DeltaVk and diameter locks at once, so
        /// switching to a notch unlocks DeltaVk and locks the diameter.
        /// </summary>
        private void ReflectorTypeSetter(DistanceGainSizingReflectorType value, DistanceGainSizingReflectorType previousValue)
        {
            _input.ReflectorType = value;
            UpdateReadOnlyFromReflectorType();
        }

        /// <summary>
        /// These return null when the compliance has fewer offsets than the curve number.
        /// </summary>
        public INumericProperty<double> WarningCurve1 => _warningCurve1;
        public INumericProperty<double> WarningCurve2 => _warningCurve2;
        public INumericProperty<double> WarningCurve3 => _warningCurve3;

        public IChoiceProperty<DistanceGainSizingReflectorType> ReflectorType => _reflectorType;

        public INumericProperty<double> ReflectorDiameter => _reflectorDiameter;

        /// <summary>
        /// Builds a converter between the property's current unit and millimetres on each read, so
        /// the values follow unit changes; Select is lazy, so the conversion runs when the caller
        /// enumerates.
        /// </summary>
        public IEnumerable<double> ReflectorDiameterAvailableValuesForProbeDual
        {
            get
            {
                UnitConverter<double> unitConverter = new UnitConverter<double>(ReflectorDiameter.Unit, UnitType.DistanceMillimeter);
                return ReflectorDiametersForProbeDualInMillimeters.Select(x => unitConverter.Convert(x));
            }
        }

        public INumericProperty<double> RegistrationLevel => _registrationLevel;

        /// <summary>
        /// Same pattern as the diameter list, using the registration level's current unit.
        /// </summary>
        public IEnumerable<double> RegistrationLevelAvailableValuesForProbeDual
        {
            get
            {
                UnitConverter<double> unitConverter = new UnitConverter<double>(RegistrationLevel.Unit, UnitType.DistanceMillimeter);
                return RegistrationLevelsForProbeDualInMillimeters.Select(x => unitConverter.Convert(x));
            }
        }

        public INumericProperty<double> DeltaVt => _deltaV;

        public INumericProperty<double> SpecimenAttenuation => _specimenAttenuation;

        public INumericProperty<double> CalibrationBlockAttenuation => _calibrationBlockAttenuation;

        public INumericProperty<double> DeltaVk => _deltaVk;

        /// <summary>
        /// Set once in the constructor, and true only for a PhasedArrayConventional group whose
        /// probe is a notched dual.
        /// </summary>
        public bool IsProbeDual { get; }

        /// <summary>
        /// Raised by CalculateDgs when the output status is GainMaximumExceeded.
        /// </summary>
        public event Action GainMaximumExceeded;
        /// <summary>
        /// Raised by CalculateDgs for any other error status.
        /// </summary>
        public event Action CalibrationFailed;

        /// <summary>
        /// Null-conditional calls cover warning curves that were never created.
        /// </summary>
        public void Dispose()
        {
            _warningCurve1?.Dispose();
            _warningCurve2?.Dispose();
            _warningCurve3?.Dispose();
            _reflectorDiameter?.Dispose();
            _calibrationBlockAttenuation?.Dispose();
            _deltaVk?.Dispose();
            _registrationLevel?.Dispose();
            _deltaV?.Dispose();
            _specimenAttenuation?.Dispose();
        }

        /// <summary>
        /// The null guards let this run before DeltaVk or the diameter property has been built.
        /// </summary>
        private void UpdateReadOnlyFromReflectorType()
        {
            if (_deltaVk != null)
            {
                // Non-notch types lock DeltaVk, and the flag is written only when it changes;
                // notch types always unlock it.
                if (_input.ReflectorType != DistanceGainSizingReflectorType.ExteriorNotch &&
                    _input.ReflectorType != DistanceGainSizingReflectorType.InteriorNotch)
                {
                    if (!_deltaVk.IsReadOnly)
                    {
                        _deltaVk.IsReadOnly = true;
                    }
                }
                else
                {
                    _deltaVk.IsReadOnly = false;
                }
            }

            if (_reflectorDiameter != null)
            {
                // Only flat-bottom and side-drilled holes have an editable diameter; other types
                // lock it, and the flag is written only when it changes.
                if (_input.ReflectorType != DistanceGainSizingReflectorType.FlatBottomHole &&
                    _input.ReflectorType != DistanceGainSizingReflectorType.SideDrilledHole)
                {
                    if (!_reflectorDiameter.IsReadOnly)
                    {
                        _reflectorDiameter.IsReadOnly = true;
                    }
                }
                else
                {
                    _reflectorDiameter.IsReadOnly = false;
                }
            }
        }
    }
}
