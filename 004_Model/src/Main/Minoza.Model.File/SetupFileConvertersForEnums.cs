/*
 * Converts each enum stored in setup files, taken from the Enums alias or the scan Descriptors
 * alias, to its counterpart in the model and back again. Each pair of enums has one private static
 * BidirectionalDictionary whose initializer builds it. Each pair also has two Convert extension
 * overloads: the one taking the setup value calls the dictionary's Convert, and the one taking the
 * model value calls ConvertBack. Most dictionaries are filled by AutomaticFill alone. The rest are
 * filled from an explicit table returned by a private Build or Create method, and the ReadingType
 * dictionary uses both steps.
 */
using BaseUtil.Net;
using System;
using System.Collections.Generic;
using Descriptors = Minoza.Model.Setup.Layout.Scan.Descriptors;
using Enums = Minoza.Model.Setup.Enums;

namespace Minoza.Model.File
{
    /// <summary>
    /// The class is internal and static, and it is not partial, so its private table builders can
    /// only be called from the field initializers below. Every dictionary is a static readonly
    /// field that its initializer assigns once. Those initializers have finished before any Convert
    /// overload reads a field.
    /// </summary>
    internal static class SetupEnumsConverter
    {
        /// <summary>
        /// Each pair of lines holds a forward overload and its inverse. The overload whose
        /// parameter is the setup type reads the dictionary forward through Convert. The one whose
        /// parameter is the model type reads it backward through ConvertBack. Callers write
        /// value.Convert(), and C# picks the overload from the static type of value. So
        /// x.Convert().Convert() goes to the model type and returns to the setup type.
        /// </summary>
        internal static Version. ApplicationType      Convert(this Enums.            ApplicationType value) { return ApplicationTypeConverter      .Convert(value);     }
        internal static Enums.   ApplicationType      Convert(this Version.          ApplicationType value) { return ApplicationTypeConverter      .ConvertBack(value); }
        /// <summary>
        /// The names differ here: AscanAppearanceType on the setup side, SignalAppearanceType under
        /// Display. Even so, this dictionary is filled by AutomaticFill alone, so no table in this
        /// class states how the members pair up.
        /// </summary>
        internal static Display. SignalAppearanceType Convert(this Enums.      AscanAppearanceType value) { return AscanAppearanceTypeConverter.Convert(value);     }
        internal static Enums.      AscanAppearanceType  Convert(this Display.SignalAppearanceType value) { return AscanAppearanceTypeConverter.ConvertBack(value); }
        /// <summary>
        /// Both enums are called AscanGridColorType. Only the Enums and Display.Colors prefixes
        /// make these two signatures differ, and the type of the caller's argument decides which
        /// one runs.
        /// </summary>
        internal static Display.Colors.  AscanGridColorType Convert(this Enums.        AscanGridColorType value) { return AscanGridColorTypeConverter.Convert(value);     }
        internal static Enums.        AscanGridColorType  Convert(this Display.Colors.AscanGridColorType value) { return AscanGridColorTypeConverter.ConvertBack(value); }
        /// <summary>
        /// CursorMovingMode and DataSourceType have the same short name on both sides. Their model
        /// types sit in the Data namespace, and both pairs use AutomaticFill-only dictionaries.
        /// </summary>
        internal static Data.          CursorMovingMode Convert(this Enums.      CursorMovingMode value) { return CursorMovingModeConverter       . Convert(value); }
        internal static Enums.CursorMovingMode Convert(this Data.                CursorMovingMode value) { return CursorMovingModeConverter       . ConvertBack(value); }
        internal static Data.           DataSourceType Convert(this Enums.   DataSourceType value) { return DataSourceTypeConverter        . Convert(value); }
        internal static Enums.DataSourceType Convert(this Data.                 DataSourceType value) { return DataSourceTypeConverter        . ConvertBack(value); }
        /// <summary>
        /// The three gate enums (GateID, GateEventType, GatePeakType) convert to types under
        /// UltrasoundTechnology.Gate. Each has its own AutomaticFill-only dictionary.
        /// </summary>
        internal static Minoza. Model.UltrasoundTechnology. Gate.GateID Convert(this Enums.             GateID value) { return GateIdConverter        .Convert(value);     }
        internal static Enums.         GateID  Convert(this Minoza.Model.UltrasoundTechnology. Gate.GateID value) { return GateIdConverter        .ConvertBack(value); }
        internal static Minoza. Model.UltrasoundTechnology. Gate.GateEventType Convert(this Enums.                GateEventType value) { return GateEventTypeConverter      .Convert(value);     }
        internal static Enums.        GateEventType  Convert(this Minoza.Model.UltrasoundTechnology. Gate.GateEventType value) { return GateEventTypeConverter      .ConvertBack(value); }
        internal static Minoza. Model.UltrasoundTechnology. Gate.GatePeakType Convert(this Enums.                 GatePeakType value) { return GatePeakTypeConverter       .Convert(value);     }
        internal static Enums.         GatePeakType  Convert(this Minoza.Model.UltrasoundTechnology. Gate.GatePeakType value) { return GatePeakTypeConverter       .ConvertBack(value); }
        /// <summary>
        /// The three Display layout enums (group mode, screen mode and layout type) convert through
        /// dictionaries filled by AutomaticFill alone. The same holds for ThemeType and UnitSystem
        /// further down.
        /// </summary>
        internal static Display. LayoutGroupMode Convert(this Enums.           LayoutGroupMode value) { return LayoutGroupModeConverter.Convert(value);     }
        internal static Enums.LayoutGroupMode Convert(this Display.        LayoutGroupMode value) { return LayoutGroupModeConverter.ConvertBack(value); }
        internal static Display. LayoutScreenMode Convert(this Enums.          LayoutScreenMode value) { return LayoutScreenModeConverter.Convert(value);     }
        internal static Enums.LayoutScreenMode Convert(this Display.        LayoutScreenMode value) { return LayoutScreenModeConverter.ConvertBack(value); }
        internal static Display.          LayoutType Convert(this Enums.              LayoutType value) { return LayoutTypeConverter.             Convert(value);     }
        internal static Enums.         LayoutType Convert(this Display.           LayoutType value) { return LayoutTypeConverter.             ConvertBack(value); }
        /// <summary>
        /// ModuleType, PlatformType and ApplicationType all convert to types under Version. Each
        /// goes through its own dictionary filled by AutomaticFill alone.
        /// </summary>
        internal static Version.           ModuleType Convert(this Enums.                  ModuleType value) { return ModuleTypeConverter.              Convert(value);     }
        internal static Enums.            ModuleType Convert(this Version.           ModuleType value) { return ModuleTypeConverter.              ConvertBack(value); }
        internal static Version.PlatformType Convert(this Enums.               PlatformType value) { return PlatformTypeConverter            . Convert(value); }
        internal static Enums.         PlatformType  Convert(this Version.         PlatformType value) { return PlatformTypeConverter            . ConvertBack(value); }
        /// <summary>
        /// ReadingType is the only pair whose dictionary runs both AutomaticFill and an explicit
        /// table. ReadingTypeConverter shows the order of the two steps.
        /// </summary>
        internal static Reading.ReadingType Convert(this Enums.                ReadingType value) { return ReadingTypeConverter        . Convert(value); }
        internal static Enums.ReadingType Convert(this Reading.                ReadingType value) { return ReadingTypeConverter        . ConvertBack(value); }
        internal static Display.          ThemeType Convert(this Enums.              ThemeType value) { return ThemeTypeConverter.            Convert(value);     }
        internal static Enums.         ThemeType Convert(this Display.           ThemeType value) { return ThemeTypeConverter.            ConvertBack(value); }
        internal static Display. UnitSystem Convert(this Enums. UnitSystem  value) { return UnitSystemConverter .Convert(value);     }
        internal static Enums.  UnitSystem  Convert(this Display.UnitSystem  value) { return UnitSystemConverter .ConvertBack(value); }
        /// <summary>
        /// The correction and unit types convert to enums directly under UltrasoundTechnology, not
        /// under its Gate namespace. Both use AutomaticFill only.
        /// </summary>
        internal static Minoza. Model.UltrasoundTechnology. UltrasoundCorrectionType Convert(this Enums.   UltrasoundCorrectionType value) { return UltrasoundCorrectionTypeConverter.Convert(value);     }
        internal static Enums.        UltrasoundCorrectionType  Convert(this Minoza.Model.UltrasoundTechnology. UltrasoundCorrectionType value) { return UltrasoundCorrectionTypeConverter.ConvertBack(value); }
        internal static Minoza. Model.UltrasoundTechnology. UltrasoundUnitType Convert(this Enums.        UltrasoundUnitType value) { return UltrasoundUnitTypeConverter.Convert(value);     }
        internal static Enums.         UltrasoundUnitType  Convert(this Minoza.Model.UltrasoundTechnology. UltrasoundUnitType value) { return UltrasoundUnitTypeConverter.ConvertBack(value); }
        /// <summary>
        /// The setup LayoutItemType and the model Layout.NodeType have different names. They are
        /// linked only through the table from BuildLayoutNodeTypeConverterMap, which lists just
        /// Scan and Ruler.
        /// </summary>
        internal static Layout.     NodeType Convert(this Enums.      LayoutItemType value) { return LayoutNodeTypeConverter.Convert(value);     }
        internal static Enums.LayoutItemType Convert(this Layout.       NodeType value) { return LayoutNodeTypeConverter.ConvertBack(value); }
        /// <summary>
        /// This pair uses the explicit table from BuildScanTypeConverterMap, where two members
        /// change name. Enums Sectorial becomes Layout Sector, and Layout Raw converts back to
        /// Enums Linear.
        /// </summary>
        internal static Layout.   ScanType Convert(this Enums.                ScanType value) { return ScanTypeConverter.            Convert(value);     }
        internal static Enums.        ScanType Convert(this Layout.  ScanType value) { return ScanTypeConverter.            ConvertBack(value); }
        /// <summary>
        /// The orientation table crosses the two orientations. Enums Horizontal converts to Layout
        /// Vertical, and Layout Horizontal converts back to Enums Vertical. Code that compares the
        /// two enums by member name therefore gets the opposite member.
        /// </summary>
        internal static Layout.  Orientation Convert(this Enums.      OrientationType value) { return OrientationConverter.      Convert(value);     }
        internal static Enums.OrientationType Convert(this Layout.   Orientation value) { return OrientationConverter.      ConvertBack(value); }
        /// <summary>
        /// Axis types go through BuildAxisTypeConverterMap. From Encoder1 onward, setup members
        /// pair with model members of other names. For example, Enums Encoder3 becomes Data Scan,
        /// and Data Scan converts back to Enums Encoder3.
        /// </summary>
        internal static Data.     AxisType Convert(this Enums.      AxisType value) { return AxisTypeConverter      .Convert(value); }
        internal static Enums.AxisType Convert(this Data.      AxisType value) { return AxisTypeConverter      .ConvertBack(value); }
        /// <summary>
        /// Cursor types use BuildCursorUsageConverterMap, where Index becomes Reference and
        /// Selection becomes Measure. Both Selector and AScan map to CursorUsage.Selector, so a
        /// ConvertBack of Selector can yield only one of the two.
        /// </summary>
        internal static Data.   CursorUsage Convert(this Enums.CursorType  value) { return CursorUsageConverter.Convert(value); }
        internal static Enums.CursorType  Convert(this Data.CursorUsage value) { return CursorUsageConverter.ConvertBack(value); }
        /// <summary>
        /// BooleanOperator, ThicknessLimitType and DigitalInputCommand keep their names on both
        /// sides and use AutomaticFill only. Their model types sit in the Tool, Alarm and
        /// DigitalInput namespaces.
        /// </summary>
        internal static Tool.     BooleanOperator Convert(this Enums.      BooleanOperator value) { return BooleanOperatorConverter.Convert(value);     }
        internal static Enums.BooleanOperator Convert(this Tool.      BooleanOperator value) { return BooleanOperatorConverter.ConvertBack(value); }
        internal static Alarm.   ThicknessLimitType Convert(this Enums.   ThicknessLimitType value) { return ThicknessLimitTypeConverter.Convert(value);     }
        internal static Enums.   ThicknessLimitType Convert(this Alarm.   ThicknessLimitType value) { return ThicknessLimitTypeConverter.ConvertBack(value); }
        internal static DigitalInput.DigitalInputCommand Convert(this Enums.DigitalInputCommand value) { return DigitalInputCommandConverter.Convert(value); }
        internal static Enums.DigitalInputCommand Convert(this DigitalInput.DigitalInputCommand value) { return DigitalInputCommandConverter.ConvertBack(value); }
        /// <summary>
        /// These three pairs take their setup type from the scan Descriptors alias, not from Enums.
        /// The descriptor type is still the parameter of the forward Convert, and all three
        /// dictionaries are filled by AutomaticFill alone.
        /// </summary>
        internal static Display.Palette.     PaletteType Convert(this Descriptors.PaletteType value) { return PaletteTypeConverter.Convert(value);     }
        internal static Descriptors.  PaletteType Convert(this Display.Palette.    PaletteType value) { return PaletteTypeConverter.ConvertBack(value); }
        internal static Data.      DataType Convert(this Descriptors.      DataType value) { return DataTypeConverter    .Convert(value);     }
        internal static Descriptors.DataType Convert(this Data.             DataType value) { return DataTypeConverter    .ConvertBack(value); }
        internal static Layout.Scans.TotalFocusingMethodProjectionType Convert(this Descriptors.TotalFocusingMethodProjectionType value) { return TotalFocusingMethodProjectionTypeConverter.Convert(value); }
        internal static Descriptors.TotalFocusingMethodProjectionType Convert(this Layout.Scans.TotalFocusingMethodProjectionType value) { return TotalFocusingMethodProjectionTypeConverter.ConvertBack(value); }
        /// <summary>
        /// PositionType converts through the three-entry table from BuildPositionTypeConverterMap
        /// (None, Gate0 and Gate1), with no AutomaticFill step.
        /// </summary>
        internal static Position.PositionType Convert(this Enums.      PositionType value) { return PositionTypeConverter           .Convert(value);     }
        internal static Enums.PositionType Convert(this Position.     PositionType value) { return PositionTypeConverter           .ConvertBack(value); }
        /// <summary>
        /// Encoder preset ids and weld template types keep their names on both sides and use
        /// AutomaticFill-only dictionaries.
        /// </summary>
        internal static Inspection.Encoder.Preset.EncoderPresetId     Convert(this Enums.   EncoderPresetId value) { return EncoderPresetIdConverter      .Convert(value);     }
        internal static Enums.   EncoderPresetId      Convert(this Inspection.Encoder.Preset.EncoderPresetId value) { return EncoderPresetIdConverter      .ConvertBack(value); }
        internal static Specimen.WeldTemplateType     Convert(this Enums.WeldTemplateType value) { return  WeldTemplateTypeConverter     .Convert(value); }
        internal static Enums.WeldTemplateType Convert(this Specimen.WeldTemplateType     value) { return  WeldTemplateTypeConverter     .ConvertBack(value); }
        /// <summary>
        /// Most fields follow this pattern. A new builder is typed setup first and model second,
        /// AutomaticFill is its only fill step, and the chain ends with
        /// BuildBidirectionalDictionary(false). The order of the type arguments is what makes
        /// Convert run from setup to model. If the order were reversed, the Convert overloads above
        /// would pass a setup value where the model type is expected and would not compile.
        /// </summary>
        private static readonly BidirectionalDictionary<Enums.   ApplicationType, Version. ApplicationType> ApplicationTypeConverter =
                         new BidirectionalEnumDictionaryBuilder<Enums.   ApplicationType, Version. ApplicationType>().AutomaticFill().BuildBidirectionalDictionary(false);
        private static readonly BidirectionalDictionary<Enums.         AscanAppearanceType, Display. SignalAppearanceType> AscanAppearanceTypeConverter =
                         new BidirectionalEnumDictionaryBuilder<Enums.         AscanAppearanceType, Display. SignalAppearanceType>().AutomaticFill().BuildBidirectionalDictionary(false);
        private static readonly BidirectionalDictionary<Enums.           AscanGridColorType, Display.Colors.  AscanGridColorType> AscanGridColorTypeConverter =
                         new BidirectionalEnumDictionaryBuilder<Enums.           AscanGridColorType, Display.Colors.  AscanGridColorType>().AutomaticFill().BuildBidirectionalDictionary(false);
        private static readonly BidirectionalDictionary<Enums.        CursorMovingMode,            Data.CursorMovingMode>           CursorMovingModeConverter =
                         new BidirectionalEnumDictionaryBuilder<Enums.        CursorMovingMode,            Data.CursorMovingMode           >().AutomaticFill().BuildBidirectionalDictionary(false);
        private static readonly BidirectionalDictionary<Enums.         DataSourceType,                      Data.DataSourceType>             DataSourceTypeConverter =
               new BidirectionalEnumDictionaryBuilder<Enums.           DataSourceType,                      Data.DataSourceType>().AutomaticFill().BuildBidirectionalDictionary(false);
        /// <summary>
        /// The field type spells the model GateID with its full Minoza.Model namespace. The builder
        /// spells it as UltrasoundTechnology.Gate.GateID, resolved from the enclosing
        /// Minoza.Model.File namespace. Both name the same type, or the assignment would not
        /// compile.
        /// </summary>
        private static readonly BidirectionalDictionary<Enums.              GateID,     Minoza. Model.UltrasoundTechnology.     Gate.GateID> GateIdConverter =
                         new BidirectionalEnumDictionaryBuilder<Enums.              GateID,                          UltrasoundTechnology.Gate.   GateID>().AutomaticFill().BuildBidirectionalDictionary(false);
        private static readonly BidirectionalDictionary<Enums.         GateEventType,UltrasoundTechnology.Gate.   GateEventType> GateEventTypeConverter =
                         new BidirectionalEnumDictionaryBuilder<Enums.         GateEventType,UltrasoundTechnology.Gate.   GateEventType>().AutomaticFill().BuildBidirectionalDictionary(false);
        private static readonly BidirectionalDictionary<Enums.          GatePeakType, UltrasoundTechnology.Gate.    GatePeakType> GatePeakTypeConverter =
                         new BidirectionalEnumDictionaryBuilder<Enums.          GatePeakType, UltrasoundTechnology.Gate.    GatePeakType>().AutomaticFill().BuildBidirectionalDictionary(false);
        private static readonly BidirectionalDictionary<Enums.            LayoutGroupMode,             Display.LayoutGroupMode>            LayoutGroupModeConverter =
               new BidirectionalEnumDictionaryBuilder<Enums.            LayoutGroupMode,             Display.LayoutGroupMode>()            .AutomaticFill().BuildBidirectionalDictionary(false);
        private static readonly BidirectionalDictionary<Enums.           LayoutScreenMode,             Display.LayoutScreenMode>           LayoutScreenModeConverter =
               new BidirectionalEnumDictionaryBuilder<Enums.           LayoutScreenMode,             Display.LayoutScreenMode>()           .AutomaticFill().BuildBidirectionalDictionary(false);
        private static readonly BidirectionalDictionary<Enums.               LayoutType,              Display.LayoutType>                 LayoutTypeConverter =
                         new BidirectionalEnumDictionaryBuilder<Enums.               LayoutType,              Display.LayoutType>()                 .AutomaticFill().BuildBidirectionalDictionary(false);
        private static readonly BidirectionalDictionary<Enums.                  ModuleType,              Version.            ModuleType> ModuleTypeConverter =
                 new BidirectionalEnumDictionaryBuilder<Enums.                  ModuleType, Version.           ModuleType>().AutomaticFill().BuildBidirectionalDictionary(false);
        private static readonly BidirectionalDictionary<Enums.          PlatformType, Version.         PlatformType>               PlatformTypeConverter =
                         new BidirectionalEnumDictionaryBuilder<Enums.          PlatformType, Version.         PlatformType>()               .AutomaticFill().BuildBidirectionalDictionary(false);
        /// <summary>
        /// This chain runs AutomaticFill first and then FillFromMap with the table from
        /// CreateReadingTypeMap. The explicit pairs are therefore applied after the automatic step,
        /// and only then is the dictionary built.
        /// </summary>
        private static readonly BidirectionalDictionary<Enums.               ReadingType,              Reading.            ReadingType>  ReadingTypeConverter =
                         new BidirectionalEnumDictionaryBuilder<Enums.               ReadingType,              Reading.            ReadingType>()      .
                         AutomaticFill().FillFromMap(CreateReadingTypeMap())                                                        .
                         BuildBidirectionalDictionary(false);
        private static readonly BidirectionalDictionary<Enums.                 ThemeType, Display.            ThemeType>                  ThemeTypeConverter =
                         new BidirectionalEnumDictionaryBuilder<Enums.                 ThemeType, Display.            ThemeType>()                 .AutomaticFill().BuildBidirectionalDictionary(false);
        private static readonly BidirectionalDictionary<Enums.                  UnitSystem, Display. UnitSystem>                           UnitSystemConverter =
                         new BidirectionalEnumDictionaryBuilder<Enums.                  UnitSystem, Display. UnitSystem>()                           .AutomaticFill().BuildBidirectionalDictionary(false);
        private static readonly BidirectionalDictionary<Enums.    UltrasoundCorrectionType, Minoza. Model.UltrasoundTechnology. UltrasoundCorrectionType> UltrasoundCorrectionTypeConverter =
                         new BidirectionalEnumDictionaryBuilder<Enums.    UltrasoundCorrectionType, Minoza. Model.UltrasoundTechnology. UltrasoundCorrectionType>()      .AutomaticFill().BuildBidirectionalDictionary(false);
        private static readonly BidirectionalDictionary<Enums.         UltrasoundUnitType, Minoza. Model.UltrasoundTechnology. UltrasoundUnitType> UltrasoundUnitTypeConverter =
                         new BidirectionalEnumDictionaryBuilder<Enums.         UltrasoundUnitType, Minoza. Model.UltrasoundTechnology. UltrasoundUnitType>()           .AutomaticFill().BuildBidirectionalDictionary(false);
        /// <summary>
        /// This chain has no AutomaticFill step. The dictionary is filled from the
        /// BuildLayoutNodeTypeConverterMap table alone, and that method is called once here while
        /// the class initializes.
        /// </summary>
        private static readonly BidirectionalDictionary<Enums.       LayoutItemType,    Layout.NodeType> LayoutNodeTypeConverter =
                         new BidirectionalEnumDictionaryBuilder<Enums.       LayoutItemType,    Layout.NodeType>().
                         FillFromMap(BuildLayoutNodeTypeConverterMap()).
                         BuildBidirectionalDictionary(false);
        /// <summary>
        /// ScanType also skips AutomaticFill. It relies only on BuildScanTypeConverterMap, whose
        /// four entries rename two members.
        /// </summary>
        private static readonly BidirectionalDictionary<Enums.             ScanType,                        Layout.ScanType> ScanTypeConverter =
                         new BidirectionalEnumDictionaryBuilder<Enums.             ScanType,                        Layout.ScanType>()
                             .FillFromMap(BuildScanTypeConverterMap())
                             .BuildBidirectionalDictionary(false);
        /// <summary>
        /// Orientation is filled from BuildOrientationConverterMap alone. Its two entries swap
        /// Horizontal and Vertical between the setup side and the model side.
        /// </summary>
        private static readonly  BidirectionalDictionary<Enums.      OrientationType,     Layout.Orientation> OrientationConverter =
                         new BidirectionalEnumDictionaryBuilder<Enums.      OrientationType,     Layout.Orientation>()
                     .FillFromMap(BuildOrientationConverterMap())
                             .BuildBidirectionalDictionary(false);
        /// <summary>
        /// AxisType is filled only from BuildAxisTypeConverterMap. For its 22 entries, the pairing
        /// is decided entirely by that table, not by member names.
        /// </summary>
        private static readonly BidirectionalDictionary<Enums.       AxisType,     Data.AxisType> AxisTypeConverter =
                         new BidirectionalEnumDictionaryBuilder<Enums.       AxisType,     Data.AxisType>()
                             .FillFromMap(BuildAxisTypeConverterMap())
                             .BuildBidirectionalDictionary(false);
        /// <summary>
        /// The key type is Enums.CursorType and the value type is Data.CursorUsage, even though the
        /// names differ. The dictionary is filled only from BuildCursorUsageConverterMap, in which
        /// the value Selector appears twice.
        /// </summary>
        private static readonly BidirectionalDictionary<Enums.CursorType, Data.CursorUsage> CursorUsageConverter =
                         new BidirectionalEnumDictionaryBuilder<Enums.CursorType, Data.CursorUsage>()
                             .FillFromMap(BuildCursorUsageConverterMap())
                             .BuildBidirectionalDictionary(false);
        private static readonly BidirectionalDictionary<Enums.BooleanOperator,           Tool.BooleanOperator>    BooleanOperatorConverter =
                         new BidirectionalEnumDictionaryBuilder<Enums.BooleanOperator,           Tool.BooleanOperator>()   .AutomaticFill().BuildBidirectionalDictionary(false);
        private static readonly BidirectionalDictionary<Enums.ThicknessLimitType,      Alarm.ThicknessLimitType> ThicknessLimitTypeConverter =
                         new BidirectionalEnumDictionaryBuilder<Enums.ThicknessLimitType,      Alarm.ThicknessLimitType>()                .AutomaticFill().BuildBidirectionalDictionary(false);
        private static readonly BidirectionalDictionary<Enums.DigitalInputCommand,DigitalInput.DigitalInputCommand> DigitalInputCommandConverter =
                         new BidirectionalEnumDictionaryBuilder<Enums.DigitalInputCommand,DigitalInput.DigitalInputCommand>().AutomaticFill().BuildBidirectionalDictionary(false);
        /// <summary>
        /// In this field and the next two, a descriptor enum is the first type argument in place of
        /// an Enums type. Their Convert overloads therefore take the descriptor value and return
        /// the model value.
        /// </summary>
        private static readonly           BidirectionalDictionary<Descriptors.     PaletteType,     Display.Palette.     PaletteType>     PaletteTypeConverter =
                        new BidirectionalEnumDictionaryBuilder<Descriptors.     PaletteType,     Display.Palette.     PaletteType>().AutomaticFill().BuildBidirectionalDictionary(false);
        private static readonly                   BidirectionalDictionary<Descriptors.     DataType,     Data.     DataType>              DataTypeConverter =
                        new BidirectionalEnumDictionaryBuilder<Descriptors.     DataType,     Data.     DataType>().AutomaticFill().BuildBidirectionalDictionary(false);
        private static readonly         BidirectionalDictionary<Descriptors.TotalFocusingMethodProjectionType, Layout.Scans.TotalFocusingMethodProjectionType> TotalFocusingMethodProjectionTypeConverter =
                        new BidirectionalEnumDictionaryBuilder<Descriptors.TotalFocusingMethodProjectionType, Layout.Scans.TotalFocusingMethodProjectionType>().AutomaticFill().BuildBidirectionalDictionary(false);
        /// <summary>
        /// This chain uses the explicit three-entry table from BuildPositionTypeConverterMap and
        /// has no AutomaticFill step.
        /// </summary>
        private static readonly                   BidirectionalDictionary<Enums.     PositionType,      Position.     PositionType>      PositionTypeConverter =
                        new BidirectionalEnumDictionaryBuilder<Enums.     PositionType,      Position.     PositionType>()     .FillFromMap(BuildPositionTypeConverterMap()).BuildBidirectionalDictionary(false);
        private static readonly                   BidirectionalDictionary<Enums.     EncoderPresetId,                 Inspection.Encoder.Preset.   EncoderPresetId>    EncoderPresetIdConverter =
                        new BidirectionalEnumDictionaryBuilder<Enums.     EncoderPresetId,                 Inspection.Encoder.Preset.   EncoderPresetId>()    .AutomaticFill().BuildBidirectionalDictionary(false);
        private static readonly           BidirectionalDictionary<Enums.     WeldTemplateType,                              Specimen.    WeldTemplateType>   WeldTemplateTypeConverter = 
                        new BidirectionalEnumDictionaryBuilder<Enums.     WeldTemplateType,                              Specimen.    WeldTemplateType>()   .AutomaticFill().BuildBidirectionalDictionary(false);
        /// <summary>
        /// Returns the only pairs used for layout item types: Scan to Scan and Ruler to Ruler. A
        /// new Dictionary is made on each call, and the only caller is the LayoutNodeTypeConverter
        /// initializer.
        /// </summary>
        private static IReadOnlyDictionary<Enums.LayoutItemType, Layout.NodeType> BuildLayoutNodeTypeConverterMap()
        {
            // A new layout item type needs its pair added to this table, because this dictionary
            // is filled from the table alone. Add is used by the collection initializer, so a key
            // listed twice would throw while the class initializes.
            return new Dictionary<Enums.LayoutItemType, Layout.NodeType>
                {
                    {Enums.LayoutItemType.Scan, Layout.NodeType.Scan},
                    {Enums.LayoutItemType.Ruler, Layout.NodeType.Ruler}
                    
                };
        }

        /// <summary>
        /// Pairs four setup scan types with layout scan types. Sectorial and Linear take the model
        /// names Sector and Raw, while TotalFocusingMethod and Depth0 keep their names.
        /// </summary>
        private static IReadOnlyDictionary<Enums.ScanType,Layout.ScanType> BuildScanTypeConverterMap()
        {
            // Each key and each value appears once, so the pairing is one-to-one. For example,
            // Enums Linear becomes Layout Raw, and Layout Raw has no other setup partner.
            return new Dictionary<Enums.ScanType, Layout.ScanType>
                {
                    {Enums.ScanType.Sectorial,             Layout.ScanType.Sector},
                    {Enums.ScanType.Linear,                 Layout.ScanType.Raw},
                    {Enums.ScanType.TotalFocusingMethod, Layout.ScanType.TotalFocusingMethod},
                    {Enums.ScanType.Depth0,              Layout.ScanType.Depth0}
                };
        }

        /// <summary>
        /// Maps Enums Horizontal to Layout Vertical and Enums Vertical to Layout Horizontal. Both
        /// keys and both values are distinct, so the map is one-to-one and Layout Vertical pairs
        /// back with Enums Horizontal.
        /// </summary>
        private static IReadOnlyDictionary<Enums.OrientationType, Layout.Orientation> BuildOrientationConverterMap()
        {
            return new Dictionary<Enums.OrientationType, Layout.Orientation>
            {
                {Enums.OrientationType.Horizontal, Layout.Orientation.Vertical},
                {Enums.OrientationType.Vertical,   Layout.Orientation.Horizontal},

            };
        }

        /// <summary>
        /// Pairs the 22 setup axis types with model axis types. The first twelve, TimeOfFlight
        /// through Hardness, match by name. From Encoder1 on, the pairing rests on this table
        /// alone: Encoder1 to Amplitude, Speed2 to ZoomAxis, XCoordinate to
        /// VolumetricDepthFromSkip.
        /// </summary>
        private static IReadOnlyDictionary<Enums.AxisType, Data.AxisType> BuildAxisTypeConverterMap()
        {
            // Every value in this table is distinct, so each model axis type listed here has
            // exactly one setup partner. Reusing a value already on the right-hand side would give
            // that model value two setup candidates, as happens with Selector in the cursor table.
            return new Dictionary<Enums.AxisType, Data.AxisType>()
                             {
                                 {Enums.AxisType.TimeOfFlight, Data.AxisType.TimeOfFlight},
                                 {Enums.AxisType.PathIn,       Data.AxisType.PathIn      },
                                 {Enums.AxisType.PathOut,      Data.AxisType.PathOut     },
                                 {Enums.AxisType.Depth,        Data.AxisType.Depth       },
                                 {Enums.AxisType.PathInUser,   Data.AxisType.PathInUser  },
                                 {Enums.AxisType.Angle,        Data.AxisType.Angle       },
                                 {Enums.AxisType.Skip,         Data.AxisType.Skip        },
                                 {Enums.AxisType.Surface,      Data.AxisType.Surface     },
                                 {Enums.AxisType.SkewAngle,    Data.AxisType.SkewAngle   },
                                 {Enums.AxisType.Slice,        Data.AxisType.Slice       },
                                 {Enums.AxisType.Intensity,    Data.AxisType.Intensity   },
                                 {Enums.AxisType.Hardness,     Data.AxisType.Hardness    },
                                 {Enums.AxisType.Encoder1,     Data.AxisType.Amplitude   },
                                 {Enums.AxisType.Encoder2,     Data.AxisType.Ultrasound  },
                                 {Enums.AxisType.Encoder3,     Data.AxisType.Scan        },
                                 {Enums.AxisType.Encoder4,     Data.AxisType.Index       },
                                 {Enums.AxisType.Speed1,       Data.AxisType.Gate3Axis   },
                                 {Enums.AxisType.Speed2,       Data.AxisType.ZoomAxis    },
                                 {Enums.AxisType.ColumnIndex,  Data.AxisType.VirtualProbeAppertureAxisType},
                                 {Enums.AxisType.ScanDepth,    Data.AxisType.IndexProbe  },
                                 {Enums.AxisType.XCoordinate,  Data.AxisType.VolumetricDepthFromSkip},
                                 {Enums.AxisType.YCoordinate,  Data.AxisType.ScanProbe   },
                             };
        }

        /// <summary>
        /// Lists six setup cursor types using index initializers. Layout and Gate keep their names,
        /// Index becomes Reference, Selection becomes Measure, and Selector and AScan both become
        /// Selector.
        /// </summary>
        private static IReadOnlyDictionary<Enums.CursorType, Data.CursorUsage> BuildCursorUsageConverterMap()
        {
            // Index initializers assign through the indexer rather than calling Add, so a repeated
            // key would overwrite the earlier entry instead of throwing. Here all six keys differ.
            // The values do not, because Selector is used twice, so that model value has two setup
            // candidates.
            return new Dictionary<Enums.CursorType, Data.CursorUsage>()
                {
                    [Enums.CursorType.Index] = Data.CursorUsage.Reference,
                    [Enums.CursorType.Selection] = Data.CursorUsage.Measure,
                    [Enums.CursorType.Selector] = Data.CursorUsage.Selector,
                    [Enums.CursorType.Layout] = Data.CursorUsage.Layout,
                    [Enums.CursorType.Gate] = Data.CursorUsage.Gate,
                    [Enums.CursorType.AScan] = Data.CursorUsage.Selector
                };
        }

        /// <summary>
        /// Returns the explicit ReadingType table that is applied after AutomaticFill. Every entry
        /// pairs a setup member with the model member of the same name, so the table is one-to-one.
        /// </summary>
        private static IReadOnlyDictionary<Enums.ReadingType, Reading.ReadingType> CreateReadingTypeMap()
        {
            // The collection initializer calls Add for each entry. A key listed twice would throw
            // ArgumentException during the ReadingTypeConverter initializer. That exception would
            // reach callers as a TypeInitializationException on first use of the class.
            return new Dictionary<Enums.ReadingType, Reading.ReadingType>
                       {
                           {Enums.ReadingType.None,                  Reading.ReadingType.None},
                           {Enums.ReadingType.WearRate,              Reading.ReadingType.WearRate},
                           {Enums.ReadingType.Velocity,              Reading.ReadingType.Velocity},
                           {Enums.ReadingType.CrossCorrelation,      Reading.ReadingType.CrossCorrelation},
                           {Enums.ReadingType.LastBackWalls,         Reading.ReadingType.LastBackWalls},
                           {Enums.ReadingType.MinThickness,          Reading.ReadingType.MinThickness},
                           {Enums.ReadingType.Corrosion,             Reading.ReadingType.Corrosion},
                           {Enums.ReadingType.ColorHighThickness,    Reading.ReadingType.ColorHighThickness},
                           {Enums.ReadingType.CorrosionRate,         Reading.ReadingType.CorrosionRate},
                           {Enums.ReadingType.Flaw1DimensionER2,     Reading.ReadingType.Flaw1DimensionER2},
                           {Enums.ReadingType.ColorLowThickness,     Reading.ReadingType.ColorLowThickness},
                           {Enums.ReadingType.Skew,                  Reading.ReadingType.Skew},
                           {Enums.ReadingType.Flaw1GapH,             Reading.ReadingType.Flaw1GapH},
                           {Enums.ReadingType.Flaw1EindHp,           Reading.ReadingType.Flaw1EindHp},
                           {Enums.ReadingType.Flaw1BindHHp,          Reading.ReadingType.Flaw1BindHHp},
                           {Enums.ReadingType.Flaw1CindHm,           Reading.ReadingType.Flaw1CindHm},
                           {Enums.ReadingType.NdBindHHm,             Reading.ReadingType.NdBindHHm},
                           {Enums.ReadingType.Flaw1CindHp,           Reading.ReadingType.Flaw1CindHp},
                           {Enums.ReadingType.ColorTm,               Reading.ReadingType.ColorTm},
                           {Enums.ReadingType.ColorTp,               Reading.ReadingType.ColorTp},
                           {Enums.ReadingType.Pl1,                   Reading.ReadingType.Pl1},
                           {Enums.ReadingType.Pl2,                   Reading.ReadingType.Pl2},
                           {Enums.ReadingType.Pl3,                   Reading.ReadingType.Pl3},
                           {Enums.ReadingType.Flaw1DimensionER1,     Reading.ReadingType.Flaw1DimensionER1},
                           {Enums.ReadingType.TimeOrPath1,           Reading.ReadingType.TimeOrPath1},
                           {Enums.ReadingType.TimeOrPath2,           Reading.ReadingType.TimeOrPath2},
                           {Enums.ReadingType.TimeOrPath3,           Reading.ReadingType.TimeOrPath3},
                           {Enums.ReadingType.Flaw1GapV,             Reading.ReadingType.Flaw1GapV},
                           {Enums.ReadingType.TimeOrPath4,           Reading.ReadingType.TimeOrPath4},
                           {Enums.ReadingType.Flaw1DimensionER3,     Reading.ReadingType.Flaw1DimensionER3},
                           {Enums.ReadingType.Flaw1LengthL,          Reading.ReadingType.Flaw1LengthL},
                           {Enums.ReadingType.Flaw1BindVP,           Reading.ReadingType.Flaw1BindVP},
                           {Enums.ReadingType.Flaw1BindVM,           Reading.ReadingType.Flaw1BindVM},
                           {Enums.ReadingType.Flaw1LengthLM,         Reading.ReadingType.Flaw1LengthLM},
                           {Enums.ReadingType.PlF1,                  Reading.ReadingType.PlF1},
                           {Enums.ReadingType.Flaw1BindHP,           Reading.ReadingType.Flaw1BindHP},
                           {Enums.ReadingType.Flaw1BindHM,           Reading.ReadingType.Flaw1BindHM},
                           {Enums.ReadingType.Flaw1PintHp,           Reading.ReadingType.Flaw1PintHp},
                           {Enums.ReadingType.Flaw1PintHm,           Reading.ReadingType.Flaw1PintHm},
                           {Enums.ReadingType.Flaw1PextVm,           Reading.ReadingType.Flaw1PextVm},
                           {Enums.ReadingType.Flaw1EindVp,           Reading.ReadingType.Flaw1EindVp},
                           {Enums.ReadingType.PlK,                   Reading.ReadingType.PlK},
                           {Enums.ReadingType.Flaw1EindVm,           Reading.ReadingType.Flaw1EindVm},
                           {Enums.ReadingType.Flaw1DindVp,           Reading.ReadingType.Flaw1DindVp},
                           {Enums.ReadingType.Flaw1DindVm,           Reading.ReadingType.Flaw1DindVm},
                           {Enums.ReadingType.Flaw1CSindVm,          Reading.ReadingType.Flaw1CSindVm},
                           {Enums.ReadingType.Flaw1CindVp,           Reading.ReadingType.Flaw1CindVp},
                           {Enums.ReadingType.Flaw1LengthM,          Reading.ReadingType.Flaw1LengthM},
                           {Enums.ReadingType.Flaw1CindVm,           Reading.ReadingType.Flaw1CindVm},
                           {Enums.ReadingType.ErAbsolute,            Reading.ReadingType.ErAbsolute},
                           {Enums.ReadingType.Flaw1PintVp,           Reading.ReadingType.Flaw1PintVp},
                           {Enums.ReadingType.Flaw1PintVm,           Reading.ReadingType.Flaw1PintVm},
                           {Enums.ReadingType.Flaw1PextVp,           Reading.ReadingType.Flaw1PextVp},
                           {Enums.ReadingType.Flaw1PextHp,           Reading.ReadingType.Flaw1PextHp},
                           {Enums.ReadingType.Flaw1PextHm,           Reading.ReadingType.Flaw1PextHm},
                           {Enums.ReadingType.PlFComp,               Reading.ReadingType.PlFComp},
                           {Enums.ReadingType.Fl1Vp,                 Reading.ReadingType.Fl1Vp},
                           {Enums.ReadingType.Flaw1DimensionER4,     Reading.ReadingType.Flaw1DimensionER4},
                           {Enums.ReadingType.FlKSpecial,            Reading.ReadingType.FlKSpecial},
                           {Enums.ReadingType.Flaw1LengthLp,         Reading.ReadingType.Flaw1LengthLp},
                           {Enums.ReadingType.TimeOrPath5,           Reading.ReadingType.TimeOrPath5},
                           {Enums.ReadingType.TimeOrPath6,           Reading.ReadingType.TimeOrPath6},
                           {Enums.ReadingType.MinMaxThickness,       Reading.ReadingType.MinMaxThickness},
                           {Enums.ReadingType.NdCircBindHM,          Reading.ReadingType.NdCircBindHM},
                           {Enums.ReadingType.NdBindVP,              Reading.ReadingType.NdBindVP},
                           {Enums.ReadingType.NdBindVM,              Reading.ReadingType.NdBindVM},
                           {Enums.ReadingType.NdBindHP,              Reading.ReadingType.NdBindHP},
                           {Enums.ReadingType.Filler1,               Reading.ReadingType.Filler1},
                           {Enums.ReadingType.Flaw1LengthH,          Reading.ReadingType.Flaw1LengthH},
                           {Enums.ReadingType.Flaw1LengthV,          Reading.ReadingType.Flaw1LengthV},
                           {Enums.ReadingType.Velocity1,             Reading.ReadingType.Velocity1},
                           {Enums.ReadingType.Velocity2,             Reading.ReadingType.Velocity2},
                           {Enums.ReadingType.MaterialAttenuation1,  Reading.ReadingType.MaterialAttenuation1},
                           {Enums.ReadingType.WallLoss1,             Reading.ReadingType.WallLoss1},
                           {Enums.ReadingType.SimpleWallThickness,   Reading.ReadingType.SimpleWallThickness},
                           {Enums.ReadingType.WallLoss2,             Reading.ReadingType.WallLoss2},
                           {Enums.ReadingType.MaterialAttenuation2,  Reading.ReadingType.MaterialAttenuation2},
                           {Enums.ReadingType.StandardWallThickness, Reading.ReadingType.StandardWallThickness},
                           {Enums.ReadingType.TracedWallThickness,   Reading.ReadingType.TracedWallThickness},
                           {Enums.ReadingType.CorrosionPit,          Reading.ReadingType.CorrosionPit},
                           {Enums.ReadingType.WallThicknessLimits,   Reading.ReadingType.WallThicknessLimits},
                           {Enums.ReadingType.TimeOfFlight,          Reading.ReadingType.TimeOfFlight},
                           {Enums.ReadingType.ThicknessFromTOF,      Reading.ReadingType.ThicknessFromTOF},
                           {Enums.ReadingType.Velocity3,             Reading.ReadingType.Velocity3},
                           {Enums.ReadingType.Velocity4,             Reading.ReadingType.Velocity4},
                           {Enums.ReadingType.Velocity5,             Reading.ReadingType.Velocity5},
                           {Enums.ReadingType.Velocity6,             Reading.ReadingType.Velocity6},
                           {Enums.ReadingType.MaterialAttenuation3,  Reading.ReadingType.MaterialAttenuation3},
                           {Enums.ReadingType.ThicknessAngleCS,      Reading.ReadingType.ThicknessAngleCS},
                           {Enums.ReadingType.WearRateBackward,      Reading.ReadingType.WearRateBackward},
                           {Enums.ReadingType.WRExtended,            Reading.ReadingType.WRExtended},
                           {Enums.ReadingType.TORQUENT,              Reading.ReadingType.TORQUENT},
                           {Enums.ReadingType.TORQUET,               Reading.ReadingType.TORQUET},
                           {Enums.ReadingType.YieldTensileWelds,     Reading.ReadingType.YieldTensileWelds},
                           {Enums.ReadingType.HardnessHB,            Reading.ReadingType.HardnessHB},
                           {Enums.ReadingType.SimpleHardness,        Reading.ReadingType.SimpleHardness},
                           {Enums.ReadingType.MinMaxWallThickness,   Reading.ReadingType.MinMaxWallThickness},
                           {Enums.ReadingType.ToFThickness,Reading.ReadingType.ToFThickness},
                           {Enums.ReadingType.ToFVelocity, Reading.ReadingType.ToFVelocity},
                           {Enums.ReadingType.CI, Reading.ReadingType.CI},
                           {Enums.ReadingType.PitThickness,Reading.ReadingType.PitThickness},
                       };
        }

        /// <summary>
        /// Returns the whole position table: None, Gate0 and Gate1, each mapped to the model member
        /// of the same name. PositionTypeConverter has no AutomaticFill step, so these three are
        /// all it is filled with.
        /// </summary>
        private static IReadOnlyDictionary<Enums.PositionType, Position.PositionType> BuildPositionTypeConverterMap()
        {
            // A new gate position needs its own entry here to be part of the table the dictionary
            // is filled from. Keys must stay unique, because Add throws on a repeated key while
            // the class initializes.
            return new Dictionary<Enums.PositionType, Position.PositionType>
                {
                    {Enums.PositionType.None,  Position.PositionType.None},
                    {Enums.PositionType.Gate0, Position.PositionType.Gate0},
                    {Enums.PositionType.Gate1, Position.PositionType.Gate1}
                };
        }
    }
}
