// Stand-in for Minoza.Foundation, the maker's foundation library, which can't be had: a small working replacement.
using System.Collections.Generic;

namespace Minoza.Foundation.Storage
{
    /// <summary>
    /// The outcome of opening a setup or data file.
    /// </summary>
    public class OpenResult
    {
        /// <summary>Whether a validation refused the file: it was not loaded.</summary>
        public bool AnyValidation { get; set; }

        /// <summary>What the validations of the file found.</summary>
        public IList<string> Validation { get; } = new List<string>();

        /// <summary>What was adjusted to load the file.</summary>
        public IList<string> Adjustment { get; } = new List<string>();
    }
}
