using System;
using Minoza.BusinessCore.Utils;
using Minoza.Model.Tool;

namespace Minoza.Model.File.Export
{
    /// <summary>
    /// What an export of C-scan data needs: the common settings, the gates exported and the converter of positions.
    /// </summary>
    public class ExportCScanDataSettings : ExportDataSettings
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExportCScanDataSettings"/> class.
        /// </summary>
        public ExportCScanDataSettings(string filePath, string dataFileName, DateTime dataFileDate, int amplitudeMultipier)
            : base(filePath, dataFileName, dataFileDate, amplitudeMultipier)
        {
        }

        /// <summary>
        /// Gets or sets the first gate exported.
        /// </summary>
        public GateSettings FirstGate { get; set; }

        /// <summary>
        /// Gets or sets the second gate exported, if any (thickness between two gates).
        /// </summary>
        public GateSettings SecondGate { get; set; }

        /// <summary>
        /// Gets or sets the converter of the positions (times) into distances.
        /// </summary>
        public IPositionConverter PositionConverter { get; set; }
    }
}
