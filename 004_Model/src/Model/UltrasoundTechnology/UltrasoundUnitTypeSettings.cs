/*
 * Holds a group's ultrasound unit settings: the correction type (None, HalfPath, FullPath) and the
 * unit kind (Ultrasound or Inspection), each published as an observable value wrapped in a
 * property. The two setters keep these consistent with each other. Ultrasound goes with FullPath,
 * and FullPath goes with Ultrasound. After each change the setters refresh the unit color and the
 * published UnitType, then run caller-supplied handlers. Four unit converters share the
 * correction-type value and the group's total velocity. The group's inspection technique decides
 * which correction types are offered and whether the choice is read-only. Dispose detaches from
 * the technique event.
 */
using BaseUtil.Net.Collections;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore;
using Minoza.Model.Display.Colors;
using Minoza.Model.File;
using Minoza.Model.Setup;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology.SingleElement;
using System;
using System.Collections.Generic;
using UltrasoundFoundation;

using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using Minoza.Model.Diagnostic;
using BaseUtil.Net.Value.Builder;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Value.Presentation.Builder;

using CorrectionType = Minoza.Model.UltrasoundTechnology.UltrasoundCorrectionType;
using UltrasoundUnitKind = Minoza.Model.UltrasoundTechnology.UltrasoundUnitType;
using InspectionTechnique = Minoza.Model.UltrasoundTechnology.SingleElement.InspectionTechnique;

namespace Minoza.Model.UltrasoundTechnology
{
    internal sealed class UltrasoundUnitTypeSettings : IInternalUltrasoundUnitTypeSettings
    {
        /// <summary>
        /// Business group the settings read velocity, angle, the first context and the inspection
        /// technique from; nulled on Dispose.
        /// </summary>
        private IPhasedArrayConventionalContextGroup        _businessContextGroup;
                                          
        /// <summary>
        /// Unit used for ascan, gate, distance ruler... 
        /// <remarks>
        /// We keep a separate unit type from UltrasoundUnitConverters to avoid un-needed ValueChanged notifications
        /// </remarks>
        /// </summary>
        private readonly ObservableValue<    UnitType>            _unitType;
        private readonly ObservableValue<    Color>               _unitColor;
        /// <summary>
        /// User-facing choice property wrapping _ultrasoundCorrectionTypeValue; its read-only state
        /// comes from _ultrasoundCorrectionTypeReadOnly and its color is kept equal to _unitColor
        /// by UpdateColor.
        /// </summary>
        private readonly ChoiceProperty<     UltrasoundCorrectionType>                     _ultrasoundCorrectionTypeProperty;
        private readonly ChoiceValue<        UltrasoundCorrectionType> _ultrasoundCorrectionTypeValue;
        /// <summary>
        /// Computed read-only flag whose getter is IsUltrasoundCorrectionTypeReadOnly; it has no
        /// stored state, so it is re-notified whenever an input of that method changes.
        /// </summary>
        private readonly ObservableValue<    bool>                                         _ultrasoundCorrectionTypeReadOnly;
        private readonly ObservableValue<    UltrasoundUnitType>                           _ultrasoundUnitTypeValue;
        private readonly ValueProperty<      UltrasoundUnitType>                           _ultrasoundUnitTypeProperty;

        // UltrasoundUnitConverters to convert units from Model to UI
        private readonly ModelUltrasoundUnitConverter        _ascanWindowUnitConverter;
        private readonly ModelUltrasoundUnitConverter        _readingUnitConverter;
        private readonly ModelUltrasoundUnitConverter        _depthCursorUnitConverter;
        private readonly ModelUltrasoundUnitConverter        _sizingUnitConverter;
        private readonly ObservableList<                     UltrasoundCorrectionType> _availableCorrectionTypes;
        /// <summary>
        /// External read-only flag from the caller; it is one of the inputs to
        /// IsUltrasoundCorrectionTypeReadOnly.
        /// </summary>
        private readonly IObservableValue<                   bool> _isReadOnly;

        /// <summary>
        /// Backing fields read by the getters of the two observable values and written only by
        /// their setter callbacks.
        /// </summary>
        private UltrasoundCorrectionType ultrasoundCorrectionType;
        private UltrasoundUnitType       ultrasoundUnitType;

        public IObservableValue<UnitType>        UnitType                    { get { return _unitType; } }
        public IChoiceProperty< UltrasoundCorrectionType> UltrasoundCorrectionType { get { return _ultrasoundCorrectionTypeProperty; } }
        public IValueProperty<  UltrasoundUnitType>       UltrasoundUnitType       { get { return _ultrasoundUnitTypeProperty; } }
        public IObservableValue<Color>           UnitColor                   { get { return _unitColor; } }

        // Unit Converters
        //-----------------

        /// <summary>
        /// UnitConverter to be used for Ascan : Use current correctionType and full path for angle
        /// </summary>
        public IUnitConverter<double> AscanWindowUnitConverter  { get { return _ascanWindowUnitConverter.UltrasoundUnitConverter; } }
        public IUnitConverter<double> ReadingUnitConverter      { get { return _readingUnitConverter.UltrasoundUnitConverter; } }
        public IUnitConverter<double> DepthCursorUnitConverter  { get { return _depthCursorUnitConverter.UltrasoundUnitConverter; } }
        public IUnitConverter<double> SizingUnitConverter       { get { return _sizingUnitConverter.UltrasoundUnitConverter; } }

        /// <summary>
        /// UltrasoundCorrectionType setProperty.
        /// </summary>
        public IObservableValue<UltrasoundCorrectionType> UltrasoundCorrectionTypeValue { get { return _ultrasoundCorrectionTypeValue; } }

        /// <summary>
        /// Reads the angle from the A-scan converter. Writes go to the A-scan, reading and sizing
        /// converters but not to the depth cursor converter, which keeps its fixed zero angle and
        /// applies no angle correction.
        /// </summary>
        public double ContextRefractedAngle
        {
            get { return this._ascanWindowUnitConverter.UltrasoundUnitConverter.Angle; }
            set
            {
                this._ascanWindowUnitConverter.UltrasoundUnitConverter.Angle = value;
                this._readingUnitConverter.UltrasoundUnitConverter.Angle = value;
                this._sizingUnitConverter.UltrasoundUnitConverter.Angle = value;
            }
        }

        /// <summary>
        /// Each handler is called with the new value at the end of every setter call, after color
        /// and UnitType are refreshed, in list order.
        /// </summary>
        public IList<Action<UltrasoundCorrectionType>> AdditionalCorrectionTypeHandlers { get; }
        public IList<Action<UltrasoundUnitType>> AdditionalUnitTypeHandlers { get; }

        /// <summary>
        /// Construction order matters. The available-types list is filled before the correction
        /// value that uses it. The read-only flag is built before the property that consumes it.
        /// The correction property exists before GetUnitType and GetUnitColor read it. The
        /// correction value exists before the converters are created.
        /// </summary>
        public UltrasoundUnitTypeSettings(UltrasoundCorrectionType ultrasoundCorrectionType, 
            UltrasoundUnitType       ultrasoundUnitType,
            IPhasedArrayConventionalContextGroup businessContextGroup, 
            IObservableValue<bool> isReadOnly)
        {
            this.ultrasoundCorrectionType = ultrasoundCorrectionType;
            this.ultrasoundUnitType = ultrasoundUnitType;
            this._businessContextGroup = businessContextGroup;
            this._isReadOnly = isReadOnly;
            // The read-only flag of the correction property depends on isReadOnly.Value, so a
            // change there must trigger a re-notification.
            this._isReadOnly.ValueChanged += IsReadOnly_ValueChanged; ;

            this.AdditionalCorrectionTypeHandlers = new List<Action<UltrasoundCorrectionType>>();
            this.AdditionalUnitTypeHandlers = new List<Action<UltrasoundUnitType>>();

            _availableCorrectionTypes = new LocalObservableList<UltrasoundCorrectionType>();
            // Needs _businessContextGroup already assigned, since the offered types depend on its
            // inspection technique.
            UpdateCorrectionTypesAvailability();

            // UltrasoundCorrectionType read-only construct
            this._ultrasoundCorrectionTypeReadOnly = new ObservableValueBuilder<bool>("_ultrasoundCorrectionTypeReadOnly")
                                                        .SetReadOnly()
                                                        .SetValue(IsUltrasoundCorrectionTypeReadOnly)
                                                        .BuildResult("_ultrasoundCorrectionTypeReadOnly");

            // UltrasoundCorrectionTypeValue construct
            this._ultrasoundCorrectionTypeValue = ValueBuilderPool.Instance
                                                    .GetChoiceValueBuilderInstance<UltrasoundCorrectionType>(
                                                        DiagnosticSingleton.HandlePropertyLogging, ".ctor")
                                                    .SetValue(() => this.ultrasoundCorrectionType, SetUltrasoundCorrectionType)
                                                    .SetAvailableItemsExternal(_availableCorrectionTypes)
                                                    .BuildResult("UltrasoundCorrectionType_Value");
            // The property starts with the None ruler color; UpdateColor replaces it on later
            // correction or unit changes.
            this._ultrasoundCorrectionTypeProperty = PropertyBuilderPool.Instance
                                                    .GetChoicePropertyBuilderInstance<UltrasoundCorrectionType>(
                                                        DiagnosticSingleton.HandlePropertyLogging, ".ctor")
                                                    .SetSourceValue(this._ultrasoundCorrectionTypeValue)
                                                    .SetColor(UltrasoundColors.UltrasoundTrueDepthRulerColor)
                                                    .SetExternalReadOnly(this._ultrasoundCorrectionTypeReadOnly)
                                                    .BuildResult("UltrasoundCorrectionType_Property");
            this._ultrasoundCorrectionTypeProperty.UpdateDebugInformation(this.GetType().FullName, ".ctor");


            this._ultrasoundUnitTypeValue = ValueBuilderPool.Instance
                                                .GetObservableValueBuilderInstance<UltrasoundUnitType>(
                                                    DiagnosticSingleton.HandlePropertyLogging, ".ctor")
                                                .SetValue(() => this.ultrasoundUnitType, SetUltrasoundUnitType)
                                                .BuildResult("UltrasoundUnitType_Value");
            this._ultrasoundUnitTypeProperty = PropertyBuilderPool.Instance
                                                .GetValuePropertyBuilderInstance<UltrasoundUnitType>(
                                                    DiagnosticSingleton.HandlePropertyLogging, ".ctor")
                                                .SetSourceValue(this._ultrasoundUnitTypeValue)
                                                .BuildResult("UltrasoundUnitType_Property");

            // UnitType construct
            this._unitType = ValueBuilderPool.Instance
                                .GetObservableValueBuilderInstance<UnitType>(
                                    DiagnosticSingleton.HandlePropertyLogging, ".ctor")
                                .SetValue(GetUnitType())
                                .BuildResult("UnitType");

            // UnitColor construct
            this._unitColor = ValueBuilderPool.Instance
                                .GetObservableValueBuilderInstance<Color>(
                                    DiagnosticSingleton.HandlePropertyLogging, ".ctor")
                                .SetReadOnly()
                                .SetValue(GetUnitColor())
                                .BuildResult("UnitColor_Value");

            // Unit converters
            InitializeUnitConverters(out this._ascanWindowUnitConverter, out this._readingUnitConverter, out this._depthCursorUnitConverter, out this._sizingUnitConverter);

            // Subscribes to technique changes only after the list and read-only flag that the
            // handler refreshes exist.
            RegisterBusinessGroupEvents();
        }

        /// <summary>
        /// Re-raises the computed read-only flag so the correction property re-reads
        /// IsUltrasoundCorrectionTypeReadOnly.
        /// </summary>
        private void IsReadOnly_ValueChanged(object sender, EventArgs e)
        {
            this._ultrasoundCorrectionTypeReadOnly.NotifyValuePropertyChanged();
        }

        private void InitializeUnitConverters(out ModelUltrasoundUnitConverter ascanWindowUnitConverter, out ModelUltrasoundUnitConverter readingUnitConverter, out ModelUltrasoundUnitConverter depthCursorUnitConverter, out ModelUltrasoundUnitConverter sizingUnitConverter)
        {
            // Assumes the group has at least one context; only the first context's window unit and
            // refracted angle are used.
            Minoza.BusinessCore.IContext reference = _businessContextGroup.Contexts[0];

            IBoundedValue<double> velocity = _businessContextGroup.Velocity.TotalVelocity;
            IBoundedValue<double> angle    = _businessContextGroup.Contexts[0].BeamPositioning.RefractedAngle;

            // Fixed zero-degree angle with a zero-width range, given to the depth cursor converter
            // so that it never follows the context's refracted angle.
            var unitConverterAngle = ValueBuilderPool.Instance
                                     .GetBoundedValueBuilderInstance<double>(null, "InitializeUnitConverters")
                                     .SetUnitType(BaseUtil.Net.Unit.UnitType.Degrees)
                                     .SetValue(0)
                                     .SetFullBoundary(0, 0)
                                     .SetReadOnly()
                                     .BuildResult();

            // A-scan and reading converters apply no path correction and full-path angle
            // correction with the live refracted angle; they differ only in target unit (the
            // A-scan window's depth unit versus microseconds).
            ascanWindowUnitConverter = new ModelUltrasoundUnitConverter(_ultrasoundCorrectionTypeValue, velocity, reference.AscanWindow.StartInDepth.Unit, UltrasoundFoundation.PathCorrectionType.None, UltrasoundFoundation.AngleCorrectionType.FullPath, angle); //only first group unit converters used in UI
            readingUnitConverter = new ModelUltrasoundUnitConverter(_ultrasoundCorrectionTypeValue, velocity, UltrasoundFoundation.Unit.UltrasoundUnit.Microsecond, UltrasoundFoundation.PathCorrectionType.None, UltrasoundFoundation.AngleCorrectionType.FullPath, angle); //only first group unit converters used in UI
            // Depth cursor and sizing converters apply full-path correction and no angle
            // correction; depth targets millimeters with the fixed zero angle, sizing targets
            // milliseconds with the live angle.
            depthCursorUnitConverter = new ModelUltrasoundUnitConverter(_ultrasoundCorrectionTypeValue, velocity, BaseUtil.Net.Unit.UnitType.Millimeters, UltrasoundFoundation.PathCorrectionType.FullPath, UltrasoundFoundation.AngleCorrectionType.None, unitConverterAngle); //only first group unit converters used in UI
            sizingUnitConverter = new ModelUltrasoundUnitConverter(_ultrasoundCorrectionTypeValue, velocity, UltrasoundFoundation.Unit.UltrasoundUnit.Millisecond, UltrasoundFoundation.PathCorrectionType.FullPath, UltrasoundFoundation.AngleCorrectionType.None, angle); //only first group unit converters used in UI
        }

        /// <summary>
        /// Get ConversionFactor between unitConverter and the destination units selected
        /// </summary>
        /// <param name="destinationUnit"></param>
        /// <param name="destinationPathCorrection"></param>
        /// <param name="destinationAngleCorrection"></param>
        /// <returns></returns>
        public double GetUnitConverterConversionFactor(UnitType destinationUnit, PathCorrectionType destinationPathCorrection,
            AngleCorrectionType destinationAngleCorrection)
        {
            // The source side of the conversion is the A-scan converter's current target unit,
            // corrections, velocity and angle, so the factor follows changes to any of them.
            var converter = _ascanWindowUnitConverter.UltrasoundUnitConverter;
            return ConversionUtils.GetConversionFactor(converter.TargetUnit, converter.TargetPathCorrection,
                converter.TargetAngleCorrection, destinationUnit, destinationPathCorrection, destinationAngleCorrection, converter.Velocity,
                converter.VelocityUnit, converter.Angle, converter.AngleUnit);
        }

        /// <summary>
        /// Required to satisfy the IDispose interface
        /// </summary>
        public void Dispose()
        {
            // Detaches from the technique event before the group reference is nulled, since
            // unregistering goes through it.
            UnregisterBusinessGroupEvents();

            this._ultrasoundCorrectionTypeProperty?.Dispose();
            this._ultrasoundUnitTypeProperty?.Dispose();

            this._ascanWindowUnitConverter?.Dispose();
            this._readingUnitConverter?.Dispose();
            this._depthCursorUnitConverter?.Dispose();

            this._businessContextGroup = null;
        }

        public void UpdateDistanceUnit()
        {
            // In Ultrasound unit kind the published unit is left unchanged; otherwise it is
            // refreshed from the A-scan converter's target unit.
            if (ultrasoundUnitType == UltrasoundUnitKind.Ultrasound)
            {
                return;
            }
            this._unitType.Value = this._ascanWindowUnitConverter.UltrasoundUnitConverter.TargetUnit;
        }

        /// <summary>
        /// Apply setup to current group
        /// </summary>
        /// <param name="groupSetup"></param>
        public void ApplySetup(GroupSetup groupSetup)
        {
            // Correction type is applied before unit kind, so the unit kind from the setup wins.
            // For example, a setup with None and Ultrasound first sets None, which switches the
            // kind to Inspection. Setting Ultrasound then forces FullPath.
            this._ultrasoundCorrectionTypeValue.SetValue(SetupEnumsConverter.Convert(groupSetup.UltrasoundCorrectionType));
            this._ultrasoundUnitTypeValue.Value = SetupEnumsConverter.Convert(groupSetup.UltrasoundUnitType);
        }

        #region Private 
        //--------------------

        private void RegisterBusinessGroupEvents()
        {
            this._businessContextGroup.InspectionTechnique.ValueChanged += OnInspectionTechniqueChanged;
        }

        private void UnregisterBusinessGroupEvents()
        {
            this._businessContextGroup.InspectionTechnique.ValueChanged -= OnInspectionTechniqueChanged;
        }

        private void OnInspectionTechniqueChanged(object sender, EventArgs e)
        {
            // Both the offered correction types and the read-only state depend on the technique,
            // so both are refreshed.
            UpdateCorrectionTypesAvailability();
            this._ultrasoundCorrectionTypeReadOnly.NotifyValuePropertyChanged();
        }

        private void UpdateCorrectionTypesAvailability()
        {
            // Thickness offers FullPath alone; any other technique offers None, HalfPath and
            // FullPath.
            if (_businessContextGroup.InspectionTechnique.Value == InspectionTechnique.Thickness)
            {
                _availableCorrectionTypes.Swap(CorrectionType.FullPath);
            }
            else
            {
                _availableCorrectionTypes.Swap(CorrectionType.None, CorrectionType.HalfPath, CorrectionType.FullPath);
            }
        }

        private void SetUltrasoundCorrectionType(UltrasoundCorrectionType ultrasoundCorrectionType)
        {
            // The field is assigned before the unit kind is set, so when SetUltrasoundUnitType
            // sets the correction type back, the getter already reports the new value.
            this.ultrasoundCorrectionType = ultrasoundCorrectionType;
            // FullPath switches the kind to Ultrasound; None or HalfPath switch it to Inspection.
            if (ultrasoundCorrectionType == CorrectionType.FullPath)
            {
                this._ultrasoundUnitTypeValue.SetValue(UltrasoundUnitKind.Ultrasound);
            }
            else
            {
                this._ultrasoundUnitTypeValue.SetValue(UltrasoundUnitKind.Inspection);
            }
            this.UpdateColor();
            this.UpdateUltrasoundUnitConversion();

            // Handlers receive the field, which may have been changed again by the nested
            // unit-kind setter before this loop runs.
            foreach (Action<UltrasoundCorrectionType> action in this.AdditionalCorrectionTypeHandlers)
            {
                action(this.ultrasoundCorrectionType);
            }
        }

        private bool IsUltrasoundCorrectionTypeReadOnly()
        {
            // The debug option makes the choice editable regardless of technique, group or
            // external read-only state.
            if (DebugOptions.EnableUltrasoundMode)
            {
                return false;
            }

            // Otherwise read-only when there is no group, when the technique is anything other
            // than the enum's default value, or when the external flag is set.
            return _businessContextGroup == null || _businessContextGroup.InspectionTechnique.Value != default(InspectionTechnique) || this._isReadOnly.Value;
        }

        private void SetUltrasoundUnitType(UltrasoundUnitType ultrasoundUnitType)
        {
            this.ultrasoundUnitType = ultrasoundUnitType;
            // Ultrasound forces FullPath. Inspection only changes FullPath to None and keeps
            // HalfPath or None as they are; for example, Inspection while HalfPath stays HalfPath.
            if (ultrasoundUnitType == UltrasoundUnitKind.Ultrasound)
            {
                // Ultrasound should always be full path correction type
                this._ultrasoundCorrectionTypeValue.SetValue(CorrectionType.FullPath);
            }
            else
            {
                if (this._ultrasoundCorrectionTypeValue.Value == CorrectionType.FullPath)
                {
                    // Inspection should not be full path correction type
                    this._ultrasoundCorrectionTypeValue.SetValue(CorrectionType.None);
                }
            }
            this.UpdateColor();
            this.UpdateUltrasoundUnitConversion();

            // Handlers run after color and UnitType reflect the final correction type chosen
            // above.
            foreach (Action<UltrasoundUnitType> action in this.AdditionalUnitTypeHandlers)
            {
                action(this.ultrasoundUnitType);
            }        
        }

        private UnitType GetUnitType()
        {
            // Used only for the initial UnitType: FullPath gives millimeters, and any other type
            // gives the global distance unit. Later updates copy the A-scan converter's target
            // unit instead.
            return this.UltrasoundCorrectionType.Value != CorrectionType.FullPath ? Units.Instance.DistanceUnitType.Value : BaseUtil.Net.Unit.UnitType.Millimeters;
        }

        /// <summary>
        /// Update unitConverter correction type
        /// </summary>
        private void UpdateUltrasoundUnitConversion()
        {
            // Unlike UpdateDistanceUnit, this copies the target unit regardless of unit kind.
            this._unitType.Value = this._ascanWindowUnitConverter.UltrasoundUnitConverter.TargetUnit;
        }

        /// <summary>
        /// Update Unit Color
        /// </summary>
        private void UpdateColor()
        {
            // Writes the same color to the read-only color value and to the correction property so
            // the two never differ after a change.
            Color unitColor = GetUnitColor();
            _unitColor.SetValue(unitColor);
            this._ultrasoundCorrectionTypeProperty.Color = unitColor;
        }

        private Color GetUnitColor()
        {
            // None maps to the true-depth ruler color, HalfPath to the half-path color, and any
            // other value, FullPath included, to the full-path color.
            if (this.UltrasoundCorrectionType.Value == CorrectionType.None)
            {
                return UltrasoundColors.UltrasoundTrueDepthRulerColor;
            }
            else if (this.UltrasoundCorrectionType.Value == CorrectionType.HalfPath)
            {
                return UltrasoundColors.UltrasoundHalfPathRulerColor;
            }
            return UltrasoundColors.UltrasoundFullPathRulerColor;
        }

        #endregion
    }
}
