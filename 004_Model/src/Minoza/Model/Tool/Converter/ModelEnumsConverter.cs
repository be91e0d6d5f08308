/*
 * Translates enum values through a set of static two-way lookup tables, one per enum pair, mostly
 * between the business-core layer and the model layer. Most tables are filled by AutomaticFill,
 * while the rest list each pair with Add. The wave-type-set table maps a model enum onto pairs of
 * TFM wave-type sets. The Convert extension methods wrap selected tables, so callers write
 * value.Convert() and get the other enum, with the direction picked by the value's static type.
 * The using aliases fix which of several same-named enums each short name refers to.
 */
using System;
using BaseUtil.Net;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Alarm;
using Minoza.BusinessCore.FullMatrixCapture;
using Minoza.BusinessCore.Mechanical;
using Minoza.BusinessCore.PhasedArray;
using Minoza.BusinessCore.Specimen;
using Minoza.Model.Data;
using Minoza.Model.Inspection;
using Minoza.Model.Inspection.Encoder;
using Minoza.Model.Probe;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Gate;
using Minoza.Model.UltrasoundTechnology.MultiElement;
using Minoza.Model.UltrasoundTechnology.TotalFocusingMethod;
using GateConfigurationType = Minoza.BusinessCore.GateConfigurationType;
using Shape = Minoza.BusinessCore.Conventional.Shape;
using TransducerOrientation = Minoza.Model.Probe.TransducerOrientation;
using UltrasoundCorrectionType = Minoza.BusinessCore.UltrasoundCorrectionType;
using UltrasoundPositionCorrectionType = Minoza.BusinessCore.UltrasoundPositionCorrectionType;
using DataType = Minoza.Model.Data.DataType;
using Technology = Minoza.BusinessCore.Technology;
using WaveType = Minoza.BusinessCore.WaveType;
using GateEventType = Minoza.Model.UltrasoundTechnology.Gate.GateEventType;
using GatePeakType = Minoza.Model.UltrasoundTechnology.Gate.GatePeakType;
using ThicknessLimitType = Minoza.Model.Alarm.ThicknessLimitType;
using DirectionMode = Minoza.Model.Inspection.Encoder.DirectionMode;
using EncoderAxis = Minoza.Model.Inspection.EncoderAxis;
using EncoderType = Minoza.Model.Inspection.Encoder.EncoderType;
using Polarity = Minoza.Model.Inspection.Encoder.Polarity;
using DataStorageType = Minoza.Model.Data.DataStorageType;
using ZoneStatusType = Minoza.Model.UltrasoundTechnology.TotalFocusingMethod.ZoneStatusType;
using TotalFocusingMethod = Minoza.Model.UltrasoundTechnology.TotalFocusingMethod;

namespace Minoza.Model.Tool.Converter
{
    /// <summary>
    /// Every table is a static auto-property initializer, so all of them are built together once
    /// during type initialization; if any builder throws, each later access to this class fails
    /// with a TypeInitializationException.
    /// </summary>
    public static class ModelEnumsConverter
    {
        #region Properties

        /// <summary>
        /// The type parameters are ordered business first and model second, so Convert goes to the
        /// model enum and ConvertBack to the business one. Several later tables reverse this order,
        /// so check the order before choosing Convert or ConvertBack.
        /// </summary>
        private static BidirectionalDictionary<BusinessCore.Pipeline.RestartMode, Inspection.RestartMode> RestartModeConverter { get; } =
            new BidirectionalEnumDictionaryBuilder<BusinessCore.Pipeline.RestartMode, Inspection.RestartMode>().AutomaticFill().BuildBidirectionalDictionary();

        /// <summary>
        /// Technology resolves to the BusinessCore enum through the alias, so Convert yields
        /// UltrasoundTechnology.Technology.
        /// </summary>
        private static BidirectionalDictionary<Technology, UltrasoundTechnology.Technology> TechnologyTypeConverter { get; } =
            new BidirectionalEnumDictionaryBuilder<Technology, UltrasoundTechnology.Technology>().AutomaticFill().BuildBidirectionalDictionary();

        /// <summary>
        /// WaveType is aliased to BusinessCore.WaveType, which makes this table business to model
        /// like the two above.
        /// </summary>
        private static BidirectionalDictionary<WaveType, UltrasoundTechnology.WaveType> WaveTypeConverter { get; } =
            new BidirectionalEnumDictionaryBuilder<WaveType, UltrasoundTechnology.WaveType>().AutomaticFill().BuildBidirectionalDictionary();

        /// <summary>
        /// Model comes first and business second, the opposite of the tables above, which is why
        /// the extension that takes the business value calls ConvertBack.
        /// </summary>
        public static IConverter<Inspection.InspectionTechnique, Minoza.BusinessCore.FullMatrixCapture.InspectionTechnique> TfmInspectionTechniqueConverter { get; } =
            new BidirectionalEnumDictionaryBuilder<Inspection.InspectionTechnique, Minoza.BusinessCore.FullMatrixCapture.InspectionTechnique>().AutomaticFill().BuildBidirectionalDictionary();

        /// <summary>
        /// Only the model-to-business direction is wrapped by an extension below, and it uses
        /// ConvertBack.
        /// </summary>
        private static BidirectionalDictionary<UltrasoundPositionCorrectionType, UltrasoundTechnology.UltrasoundPositionCorrectionType>
            UltrasoundPositionCorrectionTypeTypeConverter { get; } = new BidirectionalEnumDictionaryBuilder<UltrasoundPositionCorrectionType, UltrasoundTechnology.UltrasoundPositionCorrectionType>().AutomaticFill()
                .BuildBidirectionalDictionary();

        /// <summary>
        /// Shape resolves to BusinessCore.Conventional.Shape through the alias and is paired with
        /// the differently named GeometryType by AutomaticFill.
        /// </summary>
        private static BidirectionalDictionary<Shape, GeometryType> GeometryTypeConverter { get; } =
            new BidirectionalEnumDictionaryBuilder<Shape, GeometryType>().AutomaticFill().BuildBidirectionalDictionary();

        /// <summary>
        /// Pairs the phased-array probe orientation with TransducerOrientation; the enum names
        /// differ on the two sides.
        /// </summary>
        private static BidirectionalDictionary<BusinessCore.PhasedArray.ProbeOrientation, TransducerOrientation> ProbeOrientationConverter { get; } =
            new BidirectionalEnumDictionaryBuilder<BusinessCore.PhasedArray.ProbeOrientation, TransducerOrientation>().AutomaticFill().BuildBidirectionalDictionary();

        /// <summary>
        /// BooleanOperator is on the left and AlarmOperator on the right, so an AlarmOperator value
        /// is converted with ConvertBack.
        /// </summary>
        private static BidirectionalDictionary<BooleanOperator, BusinessCore.Alarm.AlarmOperator> BooleanOperatorConverter { get; } =
            new BidirectionalEnumDictionaryBuilder<BooleanOperator, BusinessCore.Alarm.AlarmOperator>().AutomaticFill().BuildBidirectionalDictionary();

        /// <summary>
        /// ThicknessLimitType is the model alarm enum through the alias, so a LimitType input goes
        /// through ConvertBack.
        /// </summary>
        private static BidirectionalDictionary<ThicknessLimitType, LimitType> ThicknessLimitTypeConverter { get; } =
            new BidirectionalEnumDictionaryBuilder<ThicknessLimitType, LimitType>().AutomaticFill().BuildBidirectionalDictionary();

        /// <summary>
        /// This table is public and typed as the concrete dictionary. This class defines no
        /// extension method for it, so callers use Convert (business to model) and ConvertBack
        /// directly.
        /// </summary>
        public static BidirectionalDictionary<BusinessCore.DataType, DataType> DataTypeConverter { get; } =
            new BidirectionalEnumDictionaryBuilder<BusinessCore.DataType, DataType>().AutomaticFill().BuildBidirectionalDictionary();

        /// <summary>
        /// Model comes first here, so Convert produces BusinessCore.RectificationType, and callers
        /// see only the IConverter surface.
        /// </summary>
        public static IConverter<UltrasoundTechnology.RectificationType, BusinessCore.RectificationType> RectificationTypeConverter { get; } =
            new BidirectionalEnumDictionaryBuilder<UltrasoundTechnology.RectificationType, BusinessCore.RectificationType>().AutomaticFill().BuildBidirectionalDictionary();

        /// <summary>
        /// Runs business to model, and is used directly because no extension method here wraps it.
        /// </summary>
        public static BidirectionalDictionary<BusinessCore.UltrasoundUnitType, UltrasoundTechnology.UltrasoundUnitType> UltrasoundUnitTypeConverter { get; } = new BidirectionalEnumDictionaryBuilder<BusinessCore.UltrasoundUnitType, UltrasoundTechnology.UltrasoundUnitType>().AutomaticFill().BuildBidirectionalDictionary();

        /// <summary>
        /// UltrasoundCorrectionType is the BusinessCore enum through the alias, so Convert goes to
        /// the UltrasoundTechnology enum.
        /// </summary>
        public static BidirectionalDictionary<UltrasoundCorrectionType, UltrasoundTechnology.UltrasoundCorrectionType> UltrasoundCorrectionTypeConverter { get; } =
            new BidirectionalEnumDictionaryBuilder<UltrasoundCorrectionType, UltrasoundTechnology.UltrasoundCorrectionType>().AutomaticFill().BuildBidirectionalDictionary();

        /// <summary>
        /// Runs model to business for transceiver mode and is exposed as IConverter.
        /// </summary>
        public static IConverter<UltrasoundTechnology.TransceiverMode, BusinessCore.TransceiverMode> TransceiverModeConverter { get; } =
            new BidirectionalEnumDictionaryBuilder<UltrasoundTechnology.TransceiverMode, BusinessCore.TransceiverMode>().AutomaticFill().BuildBidirectionalDictionary();

        /// <summary>
        /// Both type parameters are the same UltrasoundFoundation enum, so this table relates that
        /// enum to itself through the same builder as the other enum tables.
        /// </summary>
        public static BidirectionalDictionary<UltrasoundFoundation.PathCorrectionType, UltrasoundFoundation.PathCorrectionType> PathCorrectionTypeConverter { get; } =
            new BidirectionalEnumDictionaryBuilder<UltrasoundFoundation.PathCorrectionType, UltrasoundFoundation.PathCorrectionType>().AutomaticFill()
                .BuildBidirectionalDictionary();

        /// <summary>
        /// Has the same single-enum form as the path correction table above, here for angle
        /// correction.
        /// </summary>
        public static BidirectionalDictionary<UltrasoundFoundation.AngleCorrectionType, UltrasoundFoundation.AngleCorrectionType> AngleCorrectionTypeConverter { get; } =
            new BidirectionalEnumDictionaryBuilder<UltrasoundFoundation.AngleCorrectionType, UltrasoundFoundation.AngleCorrectionType>().AutomaticFill()
                .BuildBidirectionalDictionary();

        /// <summary>
        /// GateEventType is aliased to the model's Gate enum, so Convert goes model to business,
        /// which matches the extension pair below.
        /// </summary>
        public static BidirectionalDictionary<GateEventType, BusinessCore.GateEventType> GateEventTypeConverter { get; } =
            new BidirectionalEnumDictionaryBuilder<GateEventType, BusinessCore.GateEventType>().AutomaticFill().BuildBidirectionalDictionary();

        /// <summary>
        /// Runs in the same direction as the gate-event table: model first,
        /// BusinessCore.GatePeakType second.
        /// </summary>
        public static BidirectionalDictionary<GatePeakType, BusinessCore.GatePeakType> GatePeakTypeConverter { get; } =
            new BidirectionalEnumDictionaryBuilder<GatePeakType, BusinessCore.GatePeakType>().AutomaticFill().BuildBidirectionalDictionary();

        /// <summary>
        /// The alias makes the left side BusinessCore.GateConfigurationType, so here Convert runs
        /// business to model, the opposite of the two gate tables above.
        /// </summary>
        public static BidirectionalDictionary<GateConfigurationType, UltrasoundTechnology.Gate.GateConfigurationType> GateConfigurationTypeConverter { get; } =
            new BidirectionalEnumDictionaryBuilder<GateConfigurationType, UltrasoundTechnology.Gate.GateConfigurationType>().AutomaticFill()
                .BuildBidirectionalDictionary();

        /// <summary>
        /// The model specimen scan orientation comes first and the business one second.
        /// </summary>
        public static IConverter<Model.Specimen.ScanOrientation, BusinessCore.Specimen.ScanOrientation> ScanOrientationConverter { get; } =
            new BidirectionalEnumDictionaryBuilder<Model.Specimen.ScanOrientation, BusinessCore.Specimen.ScanOrientation>().AutomaticFill()
                .BuildBidirectionalDictionary();

        /// <summary>
        /// Runs model to business for AscanExtraRangeType and is public as the concrete dictionary.
        /// </summary>
        public static BidirectionalDictionary<UltrasoundTechnology.AscanExtraRangeType, BusinessCore.AscanExtraRangeType> AscanExtraRangeConverter { get; } =
            new BidirectionalEnumDictionaryBuilder<UltrasoundTechnology.AscanExtraRangeType, BusinessCore.AscanExtraRangeType>().AutomaticFill().BuildBidirectionalDictionary();

        /// <summary>
        /// The weld type table and the weld symmetry table below both run model to business and are
        /// exposed only as IConverter.
        /// </summary>
        public static IConverter<Minoza.Model.Specimen.WeldType, Minoza.BusinessCore.Specimen.WeldType> WeldTypeConverter { get; } =
            new BidirectionalEnumDictionaryBuilder<Minoza.Model.Specimen.WeldType, Minoza.BusinessCore.Specimen.WeldType>().AutomaticFill().BuildBidirectionalDictionary();

        public static IConverter<Minoza.Model.Specimen.WeldSymmetry, Minoza.BusinessCore.Specimen.WeldSymmetry> WeldSymmetryConverter { get; } =
            new BidirectionalEnumDictionaryBuilder<Minoza.Model.Specimen.WeldSymmetry, Minoza.BusinessCore.Specimen.WeldSymmetry>().AutomaticFill()
                .BuildBidirectionalDictionary();

        /// <summary>
        /// FocusingType is paired with the differently named BusinessCore.FocusingDepthType, and
        /// AutomaticFill decides the pairing.
        /// </summary>
        public static BidirectionalDictionary<FocusingType, Minoza.BusinessCore.FocusingDepthType> FocusingTypeConverter { get; } =
            new BidirectionalEnumDictionaryBuilder<FocusingType, Minoza.BusinessCore.FocusingDepthType>().AutomaticFill().BuildBidirectionalDictionary();

        /// <summary>
        /// Built with explicit Add calls instead of AutomaticFill: Automatic maps only to Automatic
        /// and Fixed only to Fixed, so any other UpdateMode value has no entry in either direction.
        /// </summary>
        public static IConverter<UpdateMode, SumGainMode> SumGainModeConverter { get; } = new BidirectionalEnumDictionaryBuilder<UpdateMode, BusinessCore.SumGainMode>()
            .Add(UpdateMode.Automatic, BusinessCore.SumGainMode.Automatic).Add(UpdateMode.Fixed, BusinessCore.SumGainMode.Fixed).BuildBidirectionalDictionary();

        /// <summary>
        /// Only Manual and Encoded are paired.
        /// </summary>
        public static IConverter<Inspection.InspectionType, BusinessCore.Mechanical.InspectionType> InspectionTypeConverter { get; } = new BidirectionalEnumDictionaryBuilder<Inspection.InspectionType, BusinessCore.Mechanical.InspectionType>()
            .Add(Inspection.InspectionType.Manual, BusinessCore.Mechanical.InspectionType.Manual).Add(Inspection.InspectionType.Encoded, BusinessCore.Mechanical.InspectionType.Encoded).BuildBidirectionalDictionary();

        /// <summary>
        /// Three explicit pairs; a DirectionMode other than UniDirectional, BiDirectional or
        /// Quadrature has no entry.
        /// </summary>
        public static IConverter<DirectionMode, BusinessCore.Mechanical.DirectionMode> EncoderDirectionModeConverter { get; } = new BidirectionalEnumDictionaryBuilder<DirectionMode, BusinessCore.Mechanical.DirectionMode>()
            .Add(DirectionMode.UniDirectional, BusinessCore.Mechanical.DirectionMode.UniDirectional).Add(DirectionMode.BiDirectional, BusinessCore.Mechanical.DirectionMode.BiDirectional).Add(DirectionMode.Quadrature, BusinessCore.Mechanical.DirectionMode.Quadrature).BuildBidirectionalDictionary();

        public static IConverter<EncoderAxis, BusinessCore.Mechanical.EncoderAxis> EncoderAxisConverter { get; } = new BidirectionalEnumDictionaryBuilder<EncoderAxis, BusinessCore.Mechanical.EncoderAxis>()
            .Add(EncoderAxis.Primary, BusinessCore.Mechanical.EncoderAxis.Primary).Add(EncoderAxis.Secondary, BusinessCore.Mechanical.EncoderAxis.Secondary).BuildBidirectionalDictionary();

        /// <summary>
        /// Four explicit pairs including None, so None maps to None in both directions.
        /// </summary>
        public static IConverter<EncoderType, BusinessCore.Mechanical.EncoderType> EncoderTypeConverter { get; } = new BidirectionalEnumDictionaryBuilder<EncoderType, BusinessCore.Mechanical.EncoderType>()
            .Add(EncoderType.Angular, BusinessCore.Mechanical.EncoderType.Angular).Add(EncoderType.Line, BusinessCore.Mechanical.EncoderType.Line).Add(EncoderType.Hall, BusinessCore.Mechanical.EncoderType.Hall).Add(EncoderType.None, BusinessCore.Mechanical.EncoderType.None).BuildBidirectionalDictionary();

        public static IConverter<Polarity, BusinessCore.Mechanical.Polarity> EncoderPolarityConverter { get; } = new BidirectionalEnumDictionaryBuilder<Polarity, BusinessCore.Mechanical.Polarity>()
            .Add(Polarity.Forward, BusinessCore.Mechanical.Polarity.Forward).Add(Polarity.Backward, BusinessCore.Mechanical.Polarity.Backward).BuildBidirectionalDictionary();

        /// <summary>
        /// Only Ram and Disk are paired.
        /// </summary>
        public static IConverter<DataStorageType, BusinessCore.DataStorageType> ScanStorageTypeConverter { get; } =
            new BidirectionalEnumDictionaryBuilder<DataStorageType, BusinessCore.DataStorageType>().Add(DataStorageType.Ram, BusinessCore.DataStorageType.Ram)
                .Add(DataStorageType.Disk, BusinessCore.DataStorageType.Disk).BuildBidirectionalDictionary();

        /// <summary>
        /// Uses the general BidirectionalDictionaryBuilder because the right side is a Tuple, not
        /// an enum. Each WaveTypeSets value maps to an ordered pair: for example TtL becomes (Tt,
        /// L) and TtTtt becomes (Tt, Ttt). All ten pairs are distinct, so a reverse lookup finds
        /// one value. Tuple compares by its items, so under default equality ConvertBack of a new
        /// Tuple.Create(Tt, L) matches TtL. Order inside the pair matters, and (L, Tt) has no
        /// entry.
        /// </summary>
        public static IConverter<WaveTypeSets, Tuple<TotalFocusingMethod.WaveTypeSet, TotalFocusingMethod.WaveTypeSet>> WaveTypeSetsConverter { get; } =new BidirectionalDictionaryBuilder<WaveTypeSets, Tuple<TotalFocusingMethod.WaveTypeSet, TotalFocusingMethod.WaveTypeSet>>()
            .Add(WaveTypeSets.Tt, Tuple.Create(TotalFocusingMethod.WaveTypeSet.T, TotalFocusingMethod.WaveTypeSet.T))
            .Add(WaveTypeSets.Ll, Tuple.Create(TotalFocusingMethod.WaveTypeSet.L, TotalFocusingMethod.WaveTypeSet.L))
            .Add(WaveTypeSets.TtTt, Tuple.Create(TotalFocusingMethod.WaveTypeSet.Tt, TotalFocusingMethod.WaveTypeSet.Tt))
            .Add(WaveTypeSets.TtL, Tuple.Create(TotalFocusingMethod.WaveTypeSet.Tt, TotalFocusingMethod.WaveTypeSet.L))
            .Add(WaveTypeSets.TlL, Tuple.Create(TotalFocusingMethod.WaveTypeSet.Tl, TotalFocusingMethod.WaveTypeSet.L))
            .Add(WaveTypeSets.TlT, Tuple.Create(TotalFocusingMethod.WaveTypeSet.Tl, TotalFocusingMethod.WaveTypeSet.T))
            .Add(WaveTypeSets.LtT, Tuple.Create(TotalFocusingMethod.WaveTypeSet.Lt, TotalFocusingMethod.WaveTypeSet.T))
            .Add(WaveTypeSets.LlL, Tuple.Create(TotalFocusingMethod.WaveTypeSet.Ll, TotalFocusingMethod.WaveTypeSet.L))
            .Add(WaveTypeSets.TtT, Tuple.Create(TotalFocusingMethod.WaveTypeSet.Tt, TotalFocusingMethod.WaveTypeSet.T))
            .Add(WaveTypeSets.TtTtt, Tuple.Create(TotalFocusingMethod.WaveTypeSet.Tt, TotalFocusingMethod.WaveTypeSet.Ttt))
            .BuildBidirectionalDictionary();

        /// <summary>
        /// Four explicit statuses; only business to model is wrapped below, and it uses ConvertBack
        /// because the model enum is on the left side.
        /// </summary>
        public static IConverter<ZoneStatusType, Minoza.BusinessCore.FullMatrixCapture.ZoneStatusType> ComputationZoneStatusConverter { get; } =
            new BidirectionalEnumDictionaryBuilder<ZoneStatusType, Minoza.BusinessCore.FullMatrixCapture.ZoneStatusType>().Add(ZoneStatusType.Ok, BusinessCore.FullMatrixCapture.ZoneStatusType.Ok)
                .Add(ZoneStatusType.Warning, BusinessCore.FullMatrixCapture.ZoneStatusType.Warning).Add(ZoneStatusType.SmartScanToRefine, BusinessCore.FullMatrixCapture.ZoneStatusType.SmartScanToRefine)
                .Add(ZoneStatusType.SmartScanToCompute, BusinessCore.FullMatrixCapture.ZoneStatusType.SmartScanToCompute).BuildBidirectionalDictionary();

        #endregion

        #region Conversions

        /// <summary>
        /// Each Convert overload extends a different enum type, so value.Convert() picks its table
        /// and direction at compile time from the value's static type.
        /// </summary>
        internal static Inspection.RestartMode Convert(this BusinessCore.Pipeline.RestartMode value)
        {
            return RestartModeConverter.Convert(value);
        }

        /// <summary>
        /// This is the reverse of the overload above, and it uses ConvertBack because
        /// RestartModeConverter lists business first.
        /// </summary>
        internal static BusinessCore.Pipeline.RestartMode Convert(this Inspection.RestartMode value)
        {
            return RestartModeConverter.ConvertBack(value);
        }

        internal static UltrasoundTechnology.Technology Convert(this Technology value)
        {
            return TechnologyTypeConverter.Convert(value);
        }

        /// <summary>
        /// Both overloads read one table, so a paired value converted there and back returns
        /// itself.
        /// </summary>
        internal static Technology Convert(this UltrasoundTechnology.Technology value)
        {
            return TechnologyTypeConverter.ConvertBack(value);
        }

        /// <summary>
        /// WaveType here is the BusinessCore alias.
        /// </summary>
        internal static UltrasoundTechnology.WaveType Convert(this WaveType value)
        {
            return WaveTypeConverter.Convert(value);
        }

        internal static WaveType Convert(this UltrasoundTechnology.WaveType value)
        {
            return WaveTypeConverter.ConvertBack(value);
        }

        /// <summary>
        /// TfmInspectionTechniqueConverter holds the model enum on the left, so the business input
        /// goes through ConvertBack.
        /// </summary>
        internal static Inspection.InspectionTechnique Convert(this Minoza.BusinessCore.FullMatrixCapture.InspectionTechnique value)
        {
            return TfmInspectionTechniqueConverter.ConvertBack(value);
        }

        internal static Minoza.BusinessCore.FullMatrixCapture.InspectionTechnique Convert(this Inspection.InspectionTechnique value)
        {
            return TfmInspectionTechniqueConverter.Convert(value);
        }

        /// <summary>
        /// Runs model to business only, and uses ConvertBack because the table's left side is the
        /// BusinessCore enum.
        /// </summary>
        internal static UltrasoundPositionCorrectionType Convert(this UltrasoundTechnology.UltrasoundPositionCorrectionType value)
        {
            return UltrasoundPositionCorrectionTypeTypeConverter.ConvertBack(value);
        }

        /// <summary>
        /// Converts the business Shape to GeometryType through Convert.
        /// </summary>
        internal static GeometryType Convert(this Shape value)
        {
            return GeometryTypeConverter.Convert(value);
        }

        internal static Shape Convert(this GeometryType value)
        {
            return GeometryTypeConverter.ConvertBack(value);
        }

        internal static TransducerOrientation Convert(this BusinessCore.PhasedArray.ProbeOrientation value)
        {
            return ProbeOrientationConverter.Convert(value);
        }

        internal static BusinessCore.PhasedArray.ProbeOrientation Convert(this TransducerOrientation value)
        {
            return ProbeOrientationConverter.ConvertBack(value);
        }

        /// <summary>
        /// AlarmOperator sits on the table's right side, so this overload uses ConvertBack while
        /// its partner below uses Convert.
        /// </summary>
        internal static BooleanOperator Convert(this BusinessCore.Alarm.AlarmOperator value)
        {
            return BooleanOperatorConverter.ConvertBack(value);
        }

        internal static BusinessCore.Alarm.AlarmOperator Convert(this BooleanOperator value)
        {
            return BooleanOperatorConverter.Convert(value);
        }

        /// <summary>
        /// Follows the same reversed layout as the alarm operator pair, so a LimitType input goes
        /// through ConvertBack.
        /// </summary>
        internal static ThicknessLimitType Convert(this LimitType value)
        {
            return ThicknessLimitTypeConverter.ConvertBack(value);
        }

        internal static LimitType Convert(this ThicknessLimitType value)
        {
            return ThicknessLimitTypeConverter.Convert(value);
        }

        /// <summary>
        /// The gate event and gate peak tables hold the model enum on the left, so the
        /// model-to-business overloads use Convert.
        /// </summary>
        internal static BusinessCore.GateEventType Convert(this GateEventType value)
        {
            return GateEventTypeConverter.Convert(value);
        }

        internal static  GateEventType Convert(this BusinessCore.GateEventType value)
        {
            return GateEventTypeConverter.ConvertBack(value);
        }

        internal static BusinessCore.GatePeakType Convert(this GatePeakType value)
        {
            return GatePeakTypeConverter.Convert(value);
        }

        internal static GatePeakType Convert(this BusinessCore.GatePeakType value)
        {
            return GatePeakTypeConverter.ConvertBack(value);
        }

        /// <summary>
        /// Runs business to model only, over the four statuses listed in
        /// ComputationZoneStatusConverter; a business status outside them has no entry.
        /// </summary>
        internal static ZoneStatusType Convert(this BusinessCore.FullMatrixCapture.ZoneStatusType value)
        {
            return ComputationZoneStatusConverter.ConvertBack(value);
        }

        #endregion
    }
}
