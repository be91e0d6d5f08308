using System;
using Version = Minoza.Foundation.ExtensibleFile.Version;

namespace Minoza.DataAbstraction.RAWCycleDataFile.Format.V1
{
    /// <summary>
    /// Identity of the .odat section of the cycle descriptors.
    /// </summary>
    internal static class DescriptorSection
    {
        /// <summary>Identifier of the section.</summary>
        public static readonly Guid Guid = Guid.Parse(DataFileDefinition.DescriptorSection.GuidString);

        /// <summary>Format version of the section.</summary>
        public static readonly Version Version = FileVersion.CurrentVersion;
    }
}
