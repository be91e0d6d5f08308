using Version = Minoza.Foundation.ExtensibleFile.Version;
using VersionQualifier = Minoza.Foundation.ExtensibleFile.VersionQualifier;

namespace Minoza.DataAbstraction.RAWCycleDataFile.Format.V1
{
    /// <summary>
    /// Version of the .odat sections written by this format.
    /// </summary>
    internal static class FileVersion
    {
        /// <summary>The version this format writes and reads.</summary>
        public static readonly Version CurrentVersion = new Version(1, 0, VersionQualifier.PreRelease, 0);
    }
}
