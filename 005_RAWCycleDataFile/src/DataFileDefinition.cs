/*
 * Holds the size units and, for each file section, its identifying Guid, its version where one is
 * set, and its default reserved size. The descriptor, data and position sections also set a cache
 * size and an auto-shrink default. Those three sections take their Guid and Version from the
 * matching Format.V1 classes. They also keep a separate const GuidString, which is usable where a
 * compile-time constant is required.
 */
using System;
using Minoza.Foundation.ExtensibleFile;
using Version = Minoza.Foundation.ExtensibleFile.Version;

namespace Minoza.DataAbstraction.RAWCycleDataFile;

public static class DataFileDefinition
{
    /// <summary>
    /// KiloByte is typed long, so every product below uses 64-bit arithmetic; PetaByte is 2^50
    /// bytes, well inside long's range.
    /// </summary>
    public const long KiloByte = 1024L;
    public const long MegaByte = 1024 * KiloByte;
    public const long GigaByte = 1024 * MegaByte;
    public const long TeraByte = 1024 * GigaByte;
    public const long PetaByte = 1024 * TeraByte;

    public static class BusinessSection
    {
        public static readonly Guid Guid = Guid.Parse("6B0CED33-E956-4804-BD37-2C745E6B3230");
        public const long DefaultReservedSize = MegaByte;
    }
    public static class ModelSection
    {
        public static readonly Guid Guid = Guid.Parse("61B2E912-526E-467D-AF4B-33CF08299A12");
        public const long DefaultReservedSize = MegaByte;
    }
    public static class PreviewSection
    {
        public static readonly Guid              Guid = Guid.Parse("DFD892F6-7A19-4AC1-B8EE-7C6AD44401D1");
        /// <summary>
        /// The Version object is built from literals, not from the const fields below; a change to
        /// one must be repeated in the other.
        /// </summary>
        public static readonly Version           Version = new(1, 1, VersionQualifier.PreRelease, 1);
        public const byte                        VersionMajor = 1;
        public const byte                        VersionMinor = 1;
        public const VersionQualifier            VersionQualifier = VersionQualifier.PreRelease;
        public const byte                        VersionBuild = 1;
        public const long                        DefaultReservedSize = MegaByte;
    }
    public static class DescriptorSection
    {
        /// <summary>
        /// Kept as a const string next to the Guid, which is read at run time from Format.V1, so
        /// this string is not checked against that value.
        /// </summary>
        public const string GuidString = "4C66ECDF-7AA3-4A89-B2FF-6CE12B298009";
        public static readonly Guid Guid = Format.V1.DescriptorSection.Guid;
        public static readonly Version Version = Format.V1.DescriptorSection.Version;
        public const long DefaultReservedSize = 12 * MegaByte;
        public const long DefaultCacheSize = 10 * MegaByte;
        public const bool DefaultAutoShrink = true;
    }
    public static class DataSection
    {
        public const string GuidString = "2CB7FC87-E6E2-4D89-93EC-08EC6C3C8F8C";
        public static readonly Guid Guid = Format.V1.DataSection.Guid;
        public static readonly Version Version = Format.V1.DataSection.Version;
        /// <summary>
        /// 1536 × 1,048,576 gives 1,610,612,736 bytes, which is 1.5 GiB.
        /// </summary>
        public const long DefaultReservedSize = 1536 * MegaByte;
        public const long DefaultCacheSize = 64 * KiloByte;
        public const bool DefaultAutoShrink = true;
    }
    public static class PositionSection
    {
        public const string GuidString = "2CB7FC87-E6E2-4D89-93EC-19EA6C319F9C";
        public static readonly Guid Guid = Format.V1.PositionSection.Guid;
        public static readonly Version Version = Format.V1.PositionSection.Version;
        public const long DefaultReservedSize = 10 * MegaByte;
        public const long DefaultCacheSize = 5 * MegaByte;
        public const bool DefaultAutoShrink = true;
    }
}
