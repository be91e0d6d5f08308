/*
 * Builds the four probe stores: phased-array and conventional, each with a transducer store and a
 * wedge store. Each Create method first checks that the path is non-blank and names an existing
 * directory. If it does, the method returns a DataBaseAccessor that scans the folder at once,
 * using the extensions it accepts and the XML accessor that reads and writes those files.
 * Otherwise it returns an empty NullProbeSource, which stays read-only whatever isReadOnly says.
 */
using Minoza.BusinessCore.Conventional;
using Minoza.BusinessCore.PhasedArray;
using Minoza.Model.Probe.Persistence.Conventional;
using Minoza.Model.Probe.Persistence.PhasedArray;
using ProbeWedge.IO;

namespace Minoza.Model.Probe.Persistence
{
    public static class ProbeSourceFactory
    {
        /// <summary>
        /// File extensions that PhasedArrayTransducerRepositories deals with.
        /// </summary>
        private static readonly string[] PhasedArrayTransducerFileExtensions =
        {
            ProbeWedge.IO.PhasedArrayProbe.Extension, PhasedArrayDualMatrixProbe.Extension
        };

        /// <summary>
        /// File extensions that PhasedArrayWedgesRepositories deals with.
        /// </summary>
        private static readonly string[] PhasedArrayWedgeFileExtensions =
        {
            ProbeWedge.IO.PhasedArrayWedge.Extension, ProbeWedge.IO.PhasedArrayDualWedge.Extension
        };

        /// <summary>
        /// File extensions that ConventionalTransducerRepositories deals with.
        /// </summary>
        private static readonly string[] ConventionalTransducerFileExtensions =
        {
            ProbeWedge.IO.ConventionalProbe.Extension
        };

        /// <summary>
        /// File extensions that ConventionalWedgeRepositories deals with.
        /// </summary>
        private static readonly string[] ConventionalWedgeFileExtensions =
        {
            ProbeWedge.IO.ConventionalWedge.Extension
        };

        /// <summary>
        /// The order of the extension array matters: DataBaseAccessor saves added items with the
        /// first extension, so new probes are written as PhasedArrayProbe.Extension files.
        /// </summary>
        public static IProbeSource<Minoza.BusinessCore.PhasedArray.PhasedArrayProbe> CreatePhasedArrayTransducerSource(string path, bool isReadOnly)
        {
            // This is the same test that DataBaseAccessor's constructor makes before it throws
            // ArgumentException. Checking here returns the empty source instead; for example, a
            // path of "  " never reaches the constructor.
            if (!string.IsNullOrWhiteSpace(path) && System.IO.Directory.Exists(path))
            {
                // The constructor runs Update, so each subfolder is indexed as a serie before this
                // returns. Only files with a listed extension and a five-part ';'-separated name
                // are indexed.
                return new DataBaseAccessor<Minoza.BusinessCore.PhasedArray.PhasedArrayProbe>(path, PhasedArrayTransducerFileExtensions, isReadOnly, new PhasedArrayProbeXmlAccessor());
            }
            // isReadOnly is not passed on, so this source refuses writes in every case.
            return new NullProbeSource<Minoza.BusinessCore.PhasedArray.PhasedArrayProbe>();
        }

        public static IProbeSource<Minoza.BusinessCore.PhasedArray.PhasedArrayProbe> CreatePhasedArrayWedgeSource(string path, bool isReadOnly)
        {
            if (!string.IsNullOrWhiteSpace(path) && System.IO.Directory.Exists(path))
            {
                // PhasedArrayWedge.Extension comes first, so wedges added through this source are
                // saved as single-wedge files, while dual-wedge files are only picked up by
                // scanning.
                return new DataBaseAccessor<Minoza.BusinessCore.PhasedArray.PhasedArrayProbe>(path, PhasedArrayWedgeFileExtensions, isReadOnly, new PhasedArrayWedgeXMLAccessor());
            }
            return new NullProbeSource<Minoza.BusinessCore.PhasedArray.PhasedArrayProbe>();
        }

        public static IProbeSource<Minoza.BusinessCore.Conventional.ConventionalProbe> CreateConventionalTransducerSource(string path, bool isReadOnly)
        {
            if (!string.IsNullOrWhiteSpace(path) && System.IO.Directory.Exists(path))
            {
                // Only one extension is listed, so every scanned and every written file uses
                // ConventionalProbe.Extension.
                return new DataBaseAccessor<Minoza.BusinessCore.Conventional.ConventionalProbe>(path, ConventionalTransducerFileExtensions, isReadOnly, new ConventionalProbeXmlAccessor());
            }
            return new NullProbeSource<Minoza.BusinessCore.Conventional.ConventionalProbe>();
        }

        public static IProbeSource<Minoza.BusinessCore.Conventional.ConventionalProbe> CreateConventionalWedgeSource(string path, bool isReadOnly)
        {
            if (!string.IsNullOrWhiteSpace(path) && System.IO.Directory.Exists(path))
            {
                // ConventionalWedgeXmlAccessor is paired with ConventionalWedge.Extension, the
                // only extension this store scans for or writes.
                return new DataBaseAccessor<Minoza.BusinessCore.Conventional.ConventionalProbe>(path, ConventionalWedgeFileExtensions, isReadOnly, new ConventionalWedgeXmlAccessor());
            }
            return new NullProbeSource<Minoza.BusinessCore.Conventional.ConventionalProbe>();
        }
    }
}
