using System;
using System.IO;
using System.IO.Compression;
using Minoza.Foundation;
using Minoza.Model.Probe.Persistence.Conventional;
using Minoza.Model.Probe.Persistence.PhasedArray;

namespace Minoza.Model.Probe.Persistence
{
    /// <summary>
    /// This class consists in a DataBase built around XML files. it contains all the probes, one file per probe.
    /// <para>Methods to retrieve probes are based on XML accessors and IX based database.</para>
    /// </summary>
    public class XmlDataBase : IProbeDataSource
    {
        /// <summary>
        /// Parent folder for the per-call working folders used by Export and Import.
        /// </summary>
        private readonly string _temporaryFolderPath;

        /// <summary>
        /// Object for Conventional measurement.
        /// </summary>
        public IConventionalProbeSource Conventional { get; private set; }

        /// <summary>
        /// Object for Phased Array measurement.
        /// </summary>
        public IPhasedArrayProbeSource PhasedArray { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlDataBase"/> class.
        /// </summary>
        /// <param name="xmlPhasedArrayRepositories">The XML phased array repositories.</param>
        /// <param name="xmlConventionalRepositories">The XML conventional transducer repositories.</param>
        /// <param name="temporaryFolderPath">The temporary path where to extract zip file.</param>
        public XmlDataBase(string temporaryFolderPath, IPhasedArrayProbeSource xmlPhasedArrayRepositories, IConventionalProbeSource xmlConventionalRepositories)
        {
            _temporaryFolderPath = temporaryFolderPath;
            Conventional = xmlConventionalRepositories;
            PhasedArray = xmlPhasedArrayRepositories;
        }

        /// <summary>
        /// Exports the transducer and wedge repositories in the specified folder.
        /// </summary>
        /// <param name="destinationPath">The destination folder path.</param>
        /// <returns></returns>
        public string Export(string destinationPath)
        {
            // The four subfolders created below match the layout Import expects.
            var folderPath = CreateTemporaryFolder();

            // Create sub folders
            var paTransducersPath = Directory.CreateDirectory(Path.Combine(folderPath, "Probe", "PA")).FullName;
            var paWedgesPath = Directory.CreateDirectory(Path.Combine(folderPath, "Wedge", "PA")).FullName;
            var conventionalTransducersPath = Directory.CreateDirectory(Path.Combine(folderPath, "Probe", "UT")).FullName;
            var conventionalWedgesPath = Directory.CreateDirectory(Path.Combine(folderPath, "Wedge", "UT")).FullName;

            // Create XDB file
            var destination = Path.Combine(destinationPath, String.Format("database-{0:yyyy-dd-M--HH-mm-ss}.xdb", DateTime.Now));

            try
            {
                PhasedArray.TransducerRepository.Export(paTransducersPath);
                PhasedArray.WedgeRepository.Export(paWedgesPath);
                Conventional.TransducerRepository.Export(conventionalTransducersPath);
                Conventional.WedgeRepository.Export(conventionalWedgesPath);

                // ZipFile.CreateFromDirectory throws if the destination exists, as with two
                // exports in the same second, which produce the same name.
                ZipFile.CreateFromDirectory(folderPath, destination);
            }
            finally
            {
                // Runs even when an export or the zip step fails.
                DirectoryHelper.DeleteDirectory(folderPath, true);
            }

            return destination;
        }

        /// <summary>
        /// Imports a repository into base. <paramref name="sourcePath"/> must be a zip file structured like so :
        /// <para>- <c>Probe\PA</c></para>
        /// <para>- <c>Wedge\PA</c></para>
        /// <para>- <c>Probe\UT</c></para>
        /// <para>- <c>Wedge\UT</c></para>
        /// </summary>
        /// <param name="sourcePath">The source path that contains the repository to import.</param>
        /// <param name="merge">Specify if merge with existing data ore if it must be overwritten.</param>
        public void Import(string sourcePath, bool merge)
        {
            var path = CreateTemporaryFolder();
            // merge true maps to overwrite false for every repository.
            var overwrite = !merge;

            try
            {
                // Throws for a missing or invalid archive before any repository changes.
                ZipFile.ExtractToDirectory(sourcePath, path);

                // Repositories are imported one by one; if a later one throws, the earlier ones
                // stay changed.
                PhasedArray.TransducerRepository.Import(Path.Combine(path, "Probe", "PA"), overwrite);
                PhasedArray.WedgeRepository.Import(Path.Combine(path, "Wedge", "PA"), overwrite);
                Conventional.TransducerRepository.Import(Path.Combine(path, "Probe", "UT"), overwrite);
                Conventional.WedgeRepository.Import(Path.Combine(path, "Wedge", "UT"), overwrite);
            }
            finally
            {
                DirectoryHelper.DeleteDirectory(path, true);
            }
        }

        /// <summary>
        /// Update the content of all repository (read again all files to see changes if it was updated by an other modules)
        /// </summary>
        public void Update()
        {
            // Each repository rebuilds its index from disk.
            PhasedArray.TransducerRepository.Update();
            PhasedArray.WedgeRepository.Update();
            Conventional.TransducerRepository.Update();
            Conventional.WedgeRepository.Update();
        }

        public string ToModelName(string model, string serialNumber)
        {
            return MergedModelName(model, serialNumber);
        }
        
        /// <summary>
        /// Give the same name as MergedModelName in Probe
        /// </summary>
        /// <param name="model"></param>
        /// <param name="serialNumber"></param>
        /// <returns></returns>
        /// <remarks>There is two version of MergedModelName, here we need to have the same behavior to have the same key</remarks>
        internal static string MergedModelName(string model, string serialNumber)
        {
            // For example, ("M", "12") gives "M_12", and a null or empty serial gives "M" alone.
            // This must match the other MergedModelName to produce the same key.
            return string.IsNullOrEmpty(serialNumber) || serialNumber == "" ? model : model + "_" + serialNumber;
        }

        /// <summary>
        /// Creates unique temporary folder and return it.
        /// </summary>
        /// <returns>path to created folder.</returns>
        private string CreateTemporaryFolder()
        {
            // A fresh GUID keeps concurrent calls from sharing a working folder.
            var subFolderName = Guid.NewGuid().ToString();
            var folderPath = Path.Combine(_temporaryFolderPath, subFolderName);

            // Clears a leftover folder of the same name before creating it.
            DirectoryHelper.DeleteDirectory(folderPath, true);
            Directory.CreateDirectory(folderPath);

            return folderPath;
        }
    }
}
