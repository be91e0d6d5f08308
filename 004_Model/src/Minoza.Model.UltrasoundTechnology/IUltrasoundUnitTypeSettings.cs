using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using UltrasoundFoundation;

namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// The ultrasound correction and unit types of an A-scan window.
    /// </summary>
    public interface IUltrasoundUnitTypeSettings
    {
        /// <summary>
        /// Gets the ascan window unit converter.
        /// </summary>
        IUnitConverter<double> AscanWindowUnitConverter { get; }

        /// <summary>
        /// Gets or sets the context refracted angle.
        /// </summary>
        double ContextRefractedAngle { get; set; }

        /// <summary>
        /// Gets the depth cursor unit converter.
        /// </summary>
        IUnitConverter<double> DepthCursorUnitConverter { get; }

        /// <summary>
        /// Gets unit converter conversion factor.
        /// </summary>
        double GetUnitConverterConversionFactor(UnitType destinationUnit, PathCorrectionType destinationPathCorrection, AngleCorrectionType destinationAngleCorrection);

        /// <summary>
        /// Gets the reading unit converter.
        /// </summary>
        IUnitConverter<double> ReadingUnitConverter { get; }

        /// <summary>
        /// Gets the sizing unit converter.
        /// </summary>
        IUnitConverter<double> SizingUnitConverter { get; }

        /// <summary>
        /// Gets the ultrasound correction type.
        /// </summary>
        IChoiceProperty<UltrasoundCorrectionType> UltrasoundCorrectionType { get; }

        /// <summary>
        /// Gets the ultrasound unit type.
        /// </summary>
        IValueProperty<UltrasoundUnitType> UltrasoundUnitType { get; }

        /// <summary>
        /// Gets the unit color.
        /// </summary>
        IObservableValue<Color> UnitColor { get; }

        /// <summary>
        /// Gets the unit type.
        /// </summary>
        IObservableValue<UnitType> UnitType { get; }
    }
}
