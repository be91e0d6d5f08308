using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// The A-scan window of a formation: start, range, synchronization, correction.
    /// </summary>
    public interface IAScanWindow
    {
        /// <summary>
        /// Gets the automatic point quantity.
        /// </summary>
        IValueProperty<bool> AutomaticPointQuantity { get; }

        /// <summary>
        /// Gets the delay.
        /// </summary>
        INumericProperty<double> Delay { get; }

        /// <summary>
        /// Gets the extra range.
        /// </summary>
        IChoiceProperty<AscanExtraRangeType> ExtraRange { get; }

        /// <summary>
        /// Gets the point quantity.
        /// </summary>
        INumericProperty<int> PointQuantity { get; }

        /// <summary>
        /// Gets the programmed range.
        /// </summary>
        INumericProperty<double> ProgrammedRange { get; }

        /// <summary>
        /// Gets the programmed start.
        /// </summary>
        INumericProperty<double> ProgrammedStart { get; }

        /// <summary>
        /// Gets the range.
        /// </summary>
        INumericProperty<double> Range { get; }

        /// <summary>
        /// Gets the scale factor.
        /// </summary>
        IReadOnlyNumericProperty<int> ScaleFactor { get; }

        /// <summary>
        /// Gets the source synchronization.
        /// </summary>
        IChoiceProperty<AScanSynchronizationType> SourceSynchronization { get; }

        /// <summary>
        /// Gets the start.
        /// </summary>
        INumericProperty<double> Start { get; }

        /// <summary>
        /// Gets the ultrasound correction type.
        /// </summary>
        IChoiceProperty<UltrasoundCorrectionType> UltrasoundCorrectionType { get; }

        /// <summary>
        /// Gets the ultrasound unit type.
        /// </summary>
        IValueProperty<UltrasoundUnitType> UltrasoundUnitType { get; }

        /// <summary>
        /// Gets the ascan time resolution.
        /// </summary>
        double AscanTimeResolution { get; }
    }
}
