using System.Collections.Generic;
using Minoza.Model.File;
using Minoza.Model.Validation;

namespace Minoza.FileAccess.LegacyFile
{
    /// <summary>
    /// What opening a legacy setup or data file gives: the setup converted into the current setup, what was adjusted
    /// to convert it, or why it could not be converted.
    /// </summary>
    public class LegacyFileOpenResult
    {
        /// <summary>
        /// Gets or sets the setup converted; its parts are null when the file could not be converted.
        /// </summary>
        public Setup Setup { get; set; }

        /// <summary>
        /// Gets or sets what was adjusted to convert the setup.
        /// </summary>
        public HashSet<AdjustmentType> Adjustments { get; set; } = new HashSet<AdjustmentType>();

        /// <summary>
        /// Gets or sets why the file could not be converted; null when it was.
        /// </summary>
        public LegacyConversionErrorCode? ErrorCode { get; set; }
    }
}
