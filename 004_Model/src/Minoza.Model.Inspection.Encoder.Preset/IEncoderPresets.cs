using System.Collections.Generic;

namespace Minoza.Model.Inspection.Encoder.Preset
{
    /// <summary>
    /// The encoder presets of the scanners and the one in use.
    /// </summary>
    public interface IEncoderPresets
    {
        /// <summary>
        /// Gets the default preset.
        /// </summary>
        IEncoderPreset DefaultPreset { get; }

        /// <summary>
        /// Gets the presets.
        /// </summary>
        IEnumerable<IEncoderPreset> Presets { get; }

        /// <summary>
        /// Gets or sets the preset in use.
        /// </summary>
        IEncoderPreset CurrentPreset { get; set; }
    }
}
