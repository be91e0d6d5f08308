using System.Collections.Generic;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.File
{
    /// <summary>
    /// The traceability of the files: the parameters recorded with the data, their checksum and the check of a file opened.
    /// </summary>
    public interface IFileTraceability
    {
        /// <summary>
        /// Gets a value indicating whether the traceability plug-in is there.
        /// </summary>
        IValueProperty<bool> HavePlugin { get; }

        /// <summary>
        /// Gets a value indicating whether traceability is on.
        /// </summary>
        IValueProperty<bool> IsActive { get; }

        /// <summary>
        /// Gets the checksum of the traceability parameters.
        /// </summary>
        IValueProperty<string> Checksum { get; }

        /// <summary>
        /// Gets the outcome of the last check.
        /// </summary>
        IValueProperty<TraceabilityStatus> Status { get; }

        /// <summary>
        /// Gets the traceability parameters.
        /// </summary>
        IValueProperty<Dictionary<string, string>> TraceabilityParams { get; }

        /// <summary>
        /// Gets or sets the form file of the parameters.
        /// </summary>
        string FormFile { get; set; }

        /// <summary>
        /// Sets the traceability parameters.
        /// </summary>
        void Update(Dictionary<string, string> traceParams);

        /// <summary>
        /// Gets the file name recorded in the parameters, or null.
        /// </summary>
        string GetFilename();

        /// <summary>
        /// Checks the file opened against the parameters.
        /// </summary>
        TraceabilityStatus Validate(string openedFilename);
    }
}
