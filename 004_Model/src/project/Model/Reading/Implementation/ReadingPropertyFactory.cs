/*
 * Builds read-only numeric properties for reading values, picking unit and conversion by reading
 * type. Percent, decibel and unitless readings store the value directly with a fixed unit.
 * Gate-position and ultrasound-cursor readings keep the value in a bounded source value and
 * convert it through a converter taken from the current group's A-scan window settings. Position
 * and cursor readings keep a bounded source value in UsPoint or millimeters and show it in the
 * global distance unit. The group must be set, and replaced with UpdateGroup, before
 * converter-based properties are created.
 */
using System.Collections.Generic;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Reading
{
    internal class ReadingPropertyFactory
    {
        /// <summary>
        /// Every property built here uses SuperMin to SuperMax, close to plus or minus 1e12, as its
        /// boundary, either on the property itself or on its bounded source value.
        /// </summary>
        private const double SuperMin = -9.99999999999E+11;
        private const double SuperMax = 9.99999999999E+11;

        private const int DefaultIncrement = 1;
        /// <summary>
        /// Holds only DefaultIncrement (1.0); the same static list and default are passed to every
        /// unit parameter set built here.
        /// </summary>
        private static readonly List<double> Increments = new List<double>() { DefaultIncrement };

        /// <summary>
        /// Only read by GetUltrasoundUnitTypeSettings, so only gate-position and ultrasound-cursor
        /// properties depend on it; UpdateGroup affects properties created afterwards, and nothing
        /// here revisits earlier ones.
        /// </summary>
        private IInternalGroup _group;

        public ReadingPropertyFactory(IInternalGroup group)
        {
            _group = group;
        }

        internal void UpdateGroup(IInternalGroup group)
        {
            _group = group;
        }

        /// <summary>
        /// Picks a builder by reading type; any type not named in a case, such as Gate6Thickness,
        /// Gate7Thickness or Gate4AbsolutePosition, falls through to a unitless property.
        /// decimalDigits sets display precision for the main unit, while color and lock are passed
        /// through unchanged.
        /// </summary>
        internal NumericProperty<double> Create(ReadingType type, double value, int decimalDigits, Color color, NotificationLock readingLock)
        {
            switch (type)
            {
                case ReadingType.AmplitudeA:
                case ReadingType.AmplitudeB:
                case ReadingType.Amplitude0:
                case ReadingType.Amplitude1:
                case ReadingType.Amplitude2:
                case ReadingType.Amplitude3:
                case ReadingType.PorosityPeak:
                case ReadingType.PorosityAge:
                case ReadingType.DrPeakPosition:
                case ReadingType.DrPeakAmp:
                case ReadingType.DrBackWallAmp:
                    return CreatePercentReadingProperty(value, decimalDigits, color, readingLock);

                case ReadingType.TgcDbAtPeak:
                case ReadingType.PeakDbGateA:
                case ReadingType.PeakDbGateB:
                case ReadingType.TgcDbRateAmplitude:
                case ReadingType.Gate2FlawAmplitude:
                case ReadingType.Gate3FlawAmplitude:
                case ReadingType.Gate4FlawAmplitude:
                    return CreateDecibelReadingProperty(value, decimalDigits, color, readingLock);

                // Gate thickness types are split between this branch, which converts through the
                // group's reading converter, and the next, which stores UsPoint and shows the
                // global distance unit; Gate3Thickness lands here and Gate4Thickness below.
                case ReadingType.Gate0AbsolutePosition:
                case ReadingType.Gate1AbsolutePosition:
                case ReadingType.Gate2AbsolutePosition:
                case ReadingType.Gate3AbsolutePosition:
                case ReadingType.Gate5AbsolutePosition:
                case ReadingType.Gate6AbsolutePosition:
                case ReadingType.GateAThickness:
                case ReadingType.GateBThickness:
                case ReadingType.Gate0Thickness:
                case ReadingType.Gate1Thickness:
                case ReadingType.Gate2Thickness:
                case ReadingType.Gate3Thickness:
                case ReadingType.Gate14Thickness:
                case ReadingType.Gate19Thickness:
                    return CreateGatePositionReadingProperty(value, decimalDigits, color, readingLock);

                case ReadingType.Gate4Thickness:
                case ReadingType.Gate5Thickness:
                case ReadingType.Gate8Thickness:
                case ReadingType.Gate9Thickness:
                case ReadingType.Gate10Thickness:
                case ReadingType.Gate11Thickness:
                case ReadingType.Gate12Thickness:
                case ReadingType.Gate13Thickness:
                case ReadingType.Gate15Thickness:
                case ReadingType.Gate16Thickness:
                case ReadingType.Gate17Thickness:
                case ReadingType.Gate18Thickness:
                case ReadingType.Gate2FlawPositionX:
                case ReadingType.Gate2FlawPositionY:
                case ReadingType.Gate2FlawPositionZ:
                    return CreatePositionReadingProperty(value, decimalDigits, color, readingLock);

                case ReadingType.CursorInSpecimen:
                case ReadingType.CursorInSound:
                case ReadingType.CursorInDegree:
                    return CreateUltrasoundCursorReadingProperty(value, decimalDigits, color, readingLock);
                
                // These readings go to a source value held in millimeters and shown in the global
                // distance unit.
                case ReadingType.CursorScanAxis:
                case ReadingType.CursorIndexAxis:
                case ReadingType.CursorScanOffset:
                case ReadingType.CursorIndexOffset:
                case ReadingType.CursorSkew:
                case ReadingType.CursorAMag:
                case ReadingType.CursorBMag:
                case ReadingType.WeldOffset:
                case ReadingType.WeldMagnitude:
                case ReadingType.EncoderZMean:
                case ReadingType.StackLayer:
                case ReadingType.CursorCFocus:
                case ReadingType.CursorDFocus:
                case ReadingType.RfProbeSkew:
                case ReadingType.CursorScanLength:
                case ReadingType.CursorIndexLength:
                case ReadingType.CursorScanSpacing:
                case ReadingType.CursorIndexSpacing:
                case ReadingType.CursorArea:
                case ReadingType.ProbeScanOffset:
                case ReadingType.ProbeIndexOffset:
                    return CreateCursorReadingProperty(value, decimalDigits, color, readingLock);
            }
            return CreateUnitlessReadingProperty(value, decimalDigits, color, readingLock);
        }

        /// <summary>
        /// The value is held directly with a fixed Percent unit and one unit parameter set; the
        /// using block disposes the builder handle after BuildResult has returned the property.
        /// </summary>
        private static NumericProperty<double> CreatePercentReadingProperty(
            double value, 
            int decimalDigits, 
            Color color,
            INotificationLock readingLock)
        {
            using (BuilderUtils.CreateLocalNumericPropertyBuilder(out LocalNumericPropertyBuilder<double> builder, readingLock))
                return builder.
                    SetValue(value).
                    SetBoundary(SuperMin, SuperMax).
                    SetUnit(UnitType.Percent).
                    SetReadOnly(true).
                    SetColor(color).
                    AddUnitParameters(UnitType.Percent, Increments, DefaultIncrement, decimalDigits).
                    BuildResult();
        }

        private NumericProperty<double> CreateGatePositionReadingProperty(double value, int decimalDigits, Color color, NotificationLock notificationLock)
        {
            // The converter comes from the group's A-scan window settings, so the displayed unit
            // follows that group's settings at creation time.
            IUnitConverter<double> unitConverter = 
                GetUltrasoundUnitTypeSettings().
                    ReadingUnitConverter;

            return CreateReadingProperty(value, decimalDigits, color, notificationLock, unitConverter);
        }

        private NumericProperty<double> CreateUltrasoundCursorReadingProperty(double value, int decimalDigits, Color color, NotificationLock notificationLock)
        {
            // Same path as gate positions but with the depth-cursor converter instead of the
            // reading converter.
            IUnitConverter<double> unitConverter =
                GetUltrasoundUnitTypeSettings().
                    DepthCursorUnitConverter;

            return CreateReadingProperty(value, decimalDigits, color, notificationLock, unitConverter);
        }

        private NumericProperty<double> CreateReadingProperty(
            double value, 
            int decimalDigits,
            Color color,
            NotificationLock notificationLock,
            IUnitConverter<double> unitConverter)
        {
            // The value sits in a bounded source value in the converter's source unit, and the
            // property shows it in the target unit through the converter.
            IBoundedValue<double> boundedValue = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>().
                SetFullBoundary(SuperMin, SuperMax).
                SetUnitType(unitConverter.SourceUnit).
                SetValue(value).
                BuildResult();

            // Millimeter and PercentScreenHeight use decimalDigits, while Sample is fixed at 3;
            // with decimalDigits 2, millimeters show 2 digits and samples 3.
            using (BuilderUtils.CreateNumericPropertyBuilder(out NumericPropertyBuilder<double> builder, notificationLock))
                return builder.
                    SetSourceValue(boundedValue).
                    SetColor(color).
                    SetUnit(unitConverter.TargetUnit).
                    SetUnitConverter(unitConverter).
                    AddUnitParameters(UnitType.Millimeter, Increments, DefaultIncrement, decimalDigits).
                    AddUnitParameters(UnitType.Sample, Increments, DefaultIncrement, 3).
                    AddUnitParameters(UnitType.PercentScreenHeight, Increments, DefaultIncrement, decimalDigits).
                    BuildResult();
        }

        private IInternalUltrasoundUnitTypeSettings GetUltrasoundUnitTypeSettings()
        {
            // Walks from the group to its ultrasound formation's A-scan window, so the group must
            // be set and have an ultrasound formation for this chain to resolve.
            return _group.InternalFormationSettings.GetInternalUltrasoundFormation().InternalAScanWindow.UltrasoundUnitTypeSettings;
        }

        /// <summary>
        /// Source value in UsPoint, displayed in the distance unit chosen in Units when the
        /// property is built, since ChoiceValue is read once here; no converter is given.
        /// </summary>
        private static NumericProperty<double> CreatePositionReadingProperty(double value, int decimalDigits, Color color, NotificationLock readingLock)
        {
            IBoundedValue<double> boundedValue = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>().
                    SetValue(value).
                    SetUnitType(UnitType.UsPoint).
                    SetFullBoundary(SuperMin, SuperMax).
                    BuildResult();

            using (BuilderUtils.CreateNumericPropertyBuilder(out NumericPropertyBuilder<double> builder, readingLock))
                return builder.
                    SetSourceValue(boundedValue).
                    SetUnit(Units.Instance.DistanceUnitType.ChoiceValue).
                    SetReadonly(true).
                    SetColor(color).
                    AddUnitParameters(UnitType.Millimeter, Increments, DefaultIncrement, decimalDigits).
                    AddUnitParameters(UnitType.Sample, Increments, DefaultIncrement, 3).
                    BuildResult();
        }

        /// <summary>
        /// Same as the position property except the source value is in millimeters.
        /// </summary>
        private static NumericProperty<double> CreateCursorReadingProperty(double value, int decimalDigits, Color color, NotificationLock readingLock)
        {
            IBoundedValue<double> boundedValue = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>().
                    SetValue(value).
                    SetUnitType(UnitType.Millimeter).
                    SetFullBoundary(SuperMin, SuperMax).
                    BuildResult();

            using (BuilderUtils.CreateNumericPropertyBuilder(out NumericPropertyBuilder<double> builder, readingLock))
                return builder.
                    SetSourceValue(boundedValue).
                    SetUnit(Units.Instance.DistanceUnitType.ChoiceValue).
                    SetReadonly(true).
                    SetColor(color).
                    AddUnitParameters(UnitType.Millimeter, Increments, DefaultIncrement, decimalDigits).
                    AddUnitParameters(UnitType.Sample, Increments, DefaultIncrement, 3).
                    BuildResult();
        }

        private static NumericProperty<double> CreateUnitlessReadingProperty(double value, int decimalDigits, Color color, NotificationLock readingLock)
        {
            return CreateSimpleReadingProperty(value, decimalDigits, color, readingLock, UnitType.Unitless);
        }

        private static NumericProperty<double> CreateDecibelReadingProperty(double value, int decimalDigits, Color color, NotificationLock readingLock)
        {
            return CreateSimpleReadingProperty(value, decimalDigits, color, readingLock, UnitType.LevelDecibel);
        }

        /// <summary>
        /// Shared by unitless and decibel readings: the value is held directly, with unitType used
        /// both as the unit and for its single parameter set.
        /// </summary>
        private static NumericProperty<double> CreateSimpleReadingProperty(double value, int decimalDigits, Color color, NotificationLock readingLock, UnitType unitType)
        {
            using (BuilderUtils.CreateLocalNumericPropertyBuilder(out LocalNumericPropertyBuilder<double> builder, readingLock))
                return builder.
                    SetValue(value).
                    SetBoundary(SuperMin, SuperMax).
                    SetUnit(unitType).
                    SetReadOnly(true).
                    SetColor(color).
                    AddUnitParameters(unitType, Increments, DefaultIncrement, decimalDigits).
                    BuildResult();
        }
    }
}
