/*
 * Holds a fixed encoder preset as read-only data: the scan and index axes each get a type,
 * polarity, resolution, resolution per step, input and end value, plus a clicker flag and up to
 * four optional digital input commands. The constructor only stores what it is given and checks
 * nothing, so null properties or identifiers pass through unchanged. Equality and hashing depend
 * on the preset identifier alone, so two presets with the same identifier count as the same preset
 * in sets and dictionaries, even when their other settings differ.
 */
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.DigitalInput;

namespace Minoza.Model.Inspection.Encoder.Preset
{
    public class EncoderPreset : IEncoderPreset
    {
        #region Properties
        public EncoderPresetId Identifier { get; }
        public string DisplayName { get; }
        public EncoderType ScanType { get; }
        public Polarity ScanPolarity { get; }
        public INumericProperty<double> ScanResolutionPerStep { get; }
        public INumericProperty<double> ScanResolution { get; }
        public EncoderIdentifier ScanInput { get; }
        public INumericProperty<double> ScanEnd { get; }
        public bool DigitalOutputDriveEnabled { get; }
        public EncoderType IndexType { get; }
        public Polarity IndexPolarity { get; }
        public INumericProperty<double> IndexResolutionPerStep { get; }
        public INumericProperty<double> IndexResolution { get; }
        public EncoderIdentifier IndexInput { get; }
        public INumericProperty<double> IndexEnd { get; }
        public bool ClickerPreset { get; }
        /// <summary>
        /// Each of the four digital inputs is nullable, and the constructor defaults it to null, so
        /// a preset can leave any of them without a command.
        /// </summary>
        public DigitalInputCommand? DigitalInput1 { get; }
        public DigitalInputCommand? DigitalInput2 { get; }
        public DigitalInputCommand? DigitalInput3 { get; }
        public DigitalInputCommand? DigitalInput4 { get; }
        #endregion

        #region Methods
        /// <summary>
        /// The last four parameters are optional, so callers can build a preset from the scan and
        /// index settings and the clicker flag alone.
        /// </summary>
        public EncoderPreset(EncoderPresetId identifier, string displayName, EncoderType scanType, Polarity scanPolarity,
                             INumericProperty<double> scanResolutionPerStep, INumericProperty<double> scanResolution,
                             EncoderIdentifier scanInput, INumericProperty<double> scanEnd, EncoderType indexType,
                             Polarity indexPolarity, INumericProperty<double> indexResolutionPerStep,
                             INumericProperty<double> indexResolution, EncoderIdentifier indexInput,
                             INumericProperty<double> indexEnd, bool clickerPreset,
                             DigitalInputCommand? digitalInput1 = null, DigitalInputCommand? digitalInput2 = null,
                             DigitalInputCommand? digitalInput3 = null, DigitalInputCommand? digitalInput4 = null)
        {
            Identifier = identifier;
            DisplayName = displayName;
            ScanType = scanType;
            ScanPolarity = scanPolarity;
            ScanResolutionPerStep = scanResolutionPerStep;
            ScanResolution = scanResolution;
            ScanInput = scanInput;
            ScanEnd = scanEnd;
            IndexType = indexType;
            IndexPolarity = indexPolarity;
            IndexResolutionPerStep = indexResolutionPerStep;
            IndexResolution = indexResolution;
            IndexInput = indexInput;
            IndexEnd = indexEnd;
            DigitalInput1 = digitalInput1;
            DigitalInput2 = digitalInput2;
            DigitalInput3 = digitalInput3;
            DigitalInput4 = digitalInput4;
            ClickerPreset = clickerPreset;
        }

        /// <summary>
        /// Any object that is an EncoderPreset, including a subclass instance, is equal when its
        /// Identifier compares equal with ==. Null or any other type gives false, because the type
        /// test fails first.
        /// </summary>
        public override bool Equals(object obj)
        {
            return (obj is EncoderPreset) && (this.Identifier == (obj as EncoderPreset)?.Identifier);
        }

        /// <summary>
        /// Uses the same single field as Equals, so presets that compare equal always hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return Identifier.GetHashCode();
        }
        #endregion

    }
}
