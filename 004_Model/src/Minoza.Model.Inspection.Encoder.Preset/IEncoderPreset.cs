using BaseUtil.Net.Value.Presentation;
using Minoza.Model.DigitalInput;

namespace Minoza.Model.Inspection.Encoder.Preset
{
    /// <summary>
    /// The encoder settings of a scanner.
    /// </summary>
    public interface IEncoderPreset
    {
        /// <summary>
        /// Gets the identifier.
        /// </summary>
        EncoderPresetId Identifier { get; }

        /// <summary>
        /// Gets the name shown.
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// Gets the kind of the scan encoder.
        /// </summary>
        EncoderType ScanType { get; }

        /// <summary>
        /// Gets the polarity of the scan encoder.
        /// </summary>
        Polarity ScanPolarity { get; }

        /// <summary>
        /// Gets the resolution per step of the scan encoder, or null.
        /// </summary>
        INumericProperty<double> ScanResolutionPerStep { get; }

        /// <summary>
        /// Gets the resolution of the scan encoder, or null.
        /// </summary>
        INumericProperty<double> ScanResolution { get; }

        /// <summary>
        /// Gets the input of the scan encoder.
        /// </summary>
        EncoderIdentifier ScanInput { get; }

        /// <summary>
        /// Gets the end of the scan, or null.
        /// </summary>
        INumericProperty<double> ScanEnd { get; }

        /// <summary>
        /// Gets whether the digital output drives the scanner.
        /// </summary>
        bool DigitalOutputDriveEnabled { get; }

        /// <summary>
        /// Gets the kind of the index encoder.
        /// </summary>
        EncoderType IndexType { get; }

        /// <summary>
        /// Gets the polarity of the index encoder.
        /// </summary>
        Polarity IndexPolarity { get; }

        /// <summary>
        /// Gets the resolution per step of the index encoder, or null.
        /// </summary>
        INumericProperty<double> IndexResolutionPerStep { get; }

        /// <summary>
        /// Gets the resolution of the index encoder, or null.
        /// </summary>
        INumericProperty<double> IndexResolution { get; }

        /// <summary>
        /// Gets the input of the index encoder.
        /// </summary>
        EncoderIdentifier IndexInput { get; }

        /// <summary>
        /// Gets the end of the index, or null.
        /// </summary>
        INumericProperty<double> IndexEnd { get; }

        /// <summary>
        /// Gets whether the scanner has a clicker.
        /// </summary>
        bool ClickerPreset { get; }

        /// <summary>
        /// Gets the command of the digital input 1, or null.
        /// </summary>
        DigitalInputCommand? DigitalInput1 { get; }

        /// <summary>
        /// Gets the command of the digital input 2, or null.
        /// </summary>
        DigitalInputCommand? DigitalInput2 { get; }

        /// <summary>
        /// Gets the command of the digital input 3, or null.
        /// </summary>
        DigitalInputCommand? DigitalInput3 { get; }

        /// <summary>
        /// Gets the command of the digital input 4, or null.
        /// </summary>
        DigitalInputCommand? DigitalInput4 { get; }
    }
}
