using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Minoza.Foundation;
using ProbeWedge.IO;

namespace Minoza.Model.Probe.Persistence
{
    internal class DataBaseAccessor<T> : IProbeSource<T> where T : class
    {
        private Dictionary<string, Dictionary<string, List<ProbeIdentifier>>> _idDictionary;
        private Dictionary<ProbeIdentifier, string> _allIds;

        private readonly ITypeAccessor<T> _typeAccessor;
        private readonly List<string> _supportedExtensions;

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="directoryPath">Path to the root folder of the database</param>
        /// <param name="supportedExtensions">Extensions of the file used</param>
        /// <param name="readOnly">True if the content cannot be modified (any call to Add or Remove will trigger an exception), false otherwise.</param>
        /// <param name="typeAccessor">The Accessor for the file of the type of object to store (EG : PhasedArrayProbeXmlAccessor)</param>
        public DataBaseAccessor(string directoryPath, IEnumerable<string> supportedExtensions, bool readOnly, ITypeAccessor<T> typeAccessor)
        {
            if (!Directory.Exists(directoryPath))
            {
                throw new ArgumentException("Unexisting directory.");
            }

            if (supportedExtensions == null)
            {
                throw new ArgumentNullException("supportedExtensions");
            }

            if (!supportedExtensions.Any())
            {
                throw new ArgumentException("supportedExtensions cannot be empty.");
            }

            if (typeAccessor == null)
            {
                throw new ArgumentNullException("typeAccessor");
            }

            RootPath = directoryPath;
            _supportedExtensions = new List<string>(supportedExtensions);
            IsReadOnly = readOnly;
            _typeAccessor = typeAccessor;

            Update();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Store the path of the folder containing the Database.
        /// </summary>
        public string RootPath { get; private set; }

        /// <summary>
        /// Specifies wether the content of the database is immutable. If it is, any call to Add or Remove will be forbidden.
        /// </summary>
        public bool IsReadOnly { get; private set; }

        #endregion

        #region Methods

        public bool Contains(T item, bool compareContent = false)
        {
            if (item == null)
            {
                return false;
            }

            var id = _typeAccessor.GetIdentifier(item);
            if (!Contains(id))
            {
                return false;
            }

            if (compareContent)
            {
                T probe;
                if (!TryReadProbe(out probe, id))
                {
                    return false;
                }

                return item.Equals(probe);
            }

            return true;
        }

        /// <summary>
        /// Indicates whether database contains a probe for given identifier.
        /// </summary>
        /// <param name="identifier"></param>
        /// <returns></returns>
        public bool Contains(ProbeIdentifier identifier)
        {
            return _allIds.ContainsKey(identifier);
        }

        /// <summary>
        /// Add a new probe to the database. The item cannot already exist. To replace it, remove it first.
        /// </summary>
        /// <param name="item">The new item to add</param>
        /// <param name="overwrite">If set to true and the item already exists, it will get overwritten.</param>
        public void Add(T item, bool overwrite = false)
        {
            if (IsReadOnly)
            {
                throw new NotSupportedException("Cannot add items to read-only data base.");
            }

            var id = _typeAccessor.GetIdentifier(item);
            if (Contains(id))
            {
                if (!overwrite)
                {
                    throw new ArgumentException("Item already exists : set \"overwrite\" to \"true\" to remove");
                }

                Remove(item);
            }

            var fileName = BuildFileName(id);

            var filePath = BuildFilePath(GetSerie(id), fileName);
            var directoryPath = Path.GetDirectoryName(filePath);

            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            _typeAccessor.Write(item, filePath);

            Dictionary<string, List<ProbeIdentifier>> models;
            if (!_idDictionary.TryGetValue(GetSerie(id), out models))
            {
                models = new Dictionary<string, List<ProbeIdentifier>>();
                _idDictionary.Add(GetSerie(id), models);
            }

            List<ProbeIdentifier> ids;
            if (!models.TryGetValue(GetModel(id), out ids))
            {
                ids = new List<ProbeIdentifier>();
                models.Add(GetModel(id), ids);
            }

            ids.Add(id);
            _allIds.Add(id, filePath);
        }

        public IEnumerable<string> GetSeries()
        {
            return _idDictionary.Keys;
        }

        /// <summary>
        /// Removes an item from the data base.
        /// </summary>
        /// <param name="item"></param>
        public void Remove(T item)
        {
            if (IsReadOnly)
            {
                throw new NotSupportedException("Cannot remove items from read-only data base.");
            }

            var id = _typeAccessor.GetIdentifier(item);
            Remove(id);
        }

        /// <summary>
        /// Removes an item from the data base.
        /// </summary>
        /// <param name="identifier"></param>
        public void Remove(ProbeIdentifier identifier)
        {
            if (IsReadOnly)
            {
                throw new NotSupportedException("Cannot remove items from read-only data base.");
            }

            DeleteFile(identifier);

            Dictionary<string, List<ProbeIdentifier>> models;
            var serie = GetSerie(identifier);
            if (_idDictionary.TryGetValue(serie, out models))
            {
                List<ProbeIdentifier> ids;
                var model = GetModel(identifier);
                if (models.TryGetValue(model, out ids))
                {
                    RemoveId(identifier, ids, models, model, serie);
                }
            }

            _allIds.Remove(identifier);
        }

        /// <summary>
        /// Updates the dictionaries representing the content of the data base. Use this method if the content of the database is modified by an external modules.
        /// </summary>
        public void Update()
        {
            _idDictionary = new Dictionary<string, Dictionary<string, List<ProbeIdentifier>>>();
            _allIds = new Dictionary<ProbeIdentifier, string>();

            var series = InitializeSeries(RootPath);
            InitializeIds(series);

            RemoveEmptySeries();
        }

        void RemoveEmptySeries()
        {
            foreach (var name in _idDictionary.Where(seriePair => seriePair.Value.Count == 0).Select(seriePair => seriePair.Key).ToList())
            {
                _idDictionary.Remove(name);
            }
        }

        /// <summary>
        /// Will replace the item if it exists, add it if not.
        /// </summary>
        /// <param name="item"></param>
        public void Replace(T item)
        {
            this.Add(item, true);
        }

        /// <summary>
        /// Exports the content of the database to a specific folder. This method does not ensure that all the content was correctly copied, use with caution.
        /// </summary>
        /// <param name="toFolder">The destination where to copy the database content</param>
        public void Export(string toFolder)
        {
            DirectoryHelper.DirectoryCopy(RootPath, toFolder, true);
        }

        /// <summary>
        /// Imports a content of a database. This method does not ensure that all the content was correctly copied, use with caution.
        /// </summary>
        /// <param name="fromFolder">The database to copy to this instance.</param>
        public void Import(string fromFolder, bool overwrite)
        {
            if (overwrite)
            {
                DirectoryHelper.DeleteDirectory(RootPath, true);
                DirectoryHelper.DirectoryCopy(fromFolder, RootPath, true);
            }
            else
            {
                DirectoryHelper.DirectoryCopyWithDuplicatedName(fromFolder, RootPath, true);
            }
            Update();
        }

        public IEnumerable<ProbeIdentifier> GetIdentifiers()
        {
            return _allIds.Keys;
        }

        public IEnumerable<ProbeIdentifier> GetIdentifiers(string serie)
        {
            Dictionary<string, List<ProbeIdentifier>> models;
            var result = new List<ProbeIdentifier>();
            if (_idDictionary.TryGetValue(serie, out models))
            {
                foreach (var model in models.Values)
                {
                    result.AddRange(model);
                }
            }

            return result;
        }

        public bool TryGet(ProbeIdentifier identifier, out T item, out string error)
        {
            string path;
            if (!_allIds.TryGetValue(identifier, out path))
            {
                item = null;
                error = string.Format("Item {0} does not exist.", identifier);
                return false;
            }
            
            return TryGetInternal(path, out item, out error);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Deletes the file containing the probe.
        /// </summary>
        /// <param name="identifier">id of the probe, from where to retrieve the file path</param>
        private void DeleteFile(ProbeIdentifier identifier)
        {
            var filePath = GetFilePath(identifier);
            if (filePath != null)
            {
                System.IO.File.Delete(filePath);
            }
        }

        private void RemoveId(ProbeIdentifier identifier, ICollection<ProbeIdentifier> ids, Dictionary<string, List<ProbeIdentifier>> models, string model, string serie)
        {
            ids.Remove(identifier);
            if (ids.Count == 0)
            {
                RemoveModel(models, model, serie);
            }
        }

        private void RemoveModel(Dictionary<string, List<ProbeIdentifier>> models, string model, string serie)
        {
            models.Remove(model);
            if (models.Count == 0)
            {
                _idDictionary.Remove(serie);
            }
        }

        protected string GetFilePath(ProbeIdentifier id)
        {
            string filePath;
            if (!_allIds.TryGetValue(id, out filePath))
            {
                return null;
            }

            return filePath;
        }

        static string GetSerie(ProbeIdentifier id)
        {
            return id.TransducerIdentifier.Serie != string.Empty ? id.TransducerIdentifier.Serie : id.WedgeIdentifier.Serie;
        }

        static string GetModel(ProbeIdentifier id)
        {
            return id.TransducerIdentifier.Model != string.Empty ? id.TransducerIdentifier.Model : id.WedgeIdentifier.Model;
        }
        
        /// <summary>
        /// Try to read a probe into a file path.
        /// </summary>
        /// <param name="filePath">The path of the file, can be null.</param>
        /// <param name="item">probe null if an exception happens</param>
        /// <param name="error">Error message if something happened when try to read the probe</param>
        private bool TryGetInternal(string filePath, out T item, out string error)
        {
            try
            {
                item = filePath == null ? null : _typeAccessor.Read(filePath);
                error = item == null ? "Name not found" : string.Empty;
            }
            catch (Exception e)
            {
                error = e.Message;
                item = null;
            }

            return item != null;
        }

        /// <summary>
        /// Initialize the different series of probe based on directories
        /// </summary>
        /// <param name="directoryPath">the path of the directory.</param>
        /// <returns></returns>
        private static Dictionary<string, string> InitializeSeries(string directoryPath)
        {
            return Directory.EnumerateDirectories(directoryPath).ToDictionary(Path.GetFileName);
        }

        /// <summary>
        /// Initialize the different ids of the database.
        /// </summary>
        /// <param name="series">Dictionnary of paths and series</param>
        private void InitializeIds(Dictionary<string, string> series)
        {
            foreach (var seriePair in series)
            {
                _idDictionary.Add(seriePair.Key, InitializeModels(seriePair));
            }
        }

        /// <summary>
        /// Initialize the different models of probe (based on a serie).
        /// </summary>
        /// <param name="serie">The serie to initialize</param>
        /// <returns></returns>
        private Dictionary<string, List<ProbeIdentifier>> InitializeModels(KeyValuePair<string, string> serie)
        {
            var results = new Dictionary<string, List<ProbeIdentifier>>();

            foreach (var file in Directory.EnumerateFiles(serie.Value).Where(filePath => _supportedExtensions.Any(extension => extension == Path.GetExtension(filePath))))
            {
                InitializeProbeFile(file, results);
            }

            return results;
        }

        private void InitializeProbeFile(string file, Dictionary<string, List<ProbeIdentifier>> models)
        {
            ProbeIdentifier id;
            if (!TryGetIdentifierFromFile(file, out id) || _allIds.ContainsKey(id))
            {
                return;
            }

            List<ProbeIdentifier> ids;
            var model = GetModel(id);
            if (!models.TryGetValue(model, out ids))
            {
                ids = new List<ProbeIdentifier>();
                models.Add(model, ids);
            }

            ids.Add(id);
            _allIds.Add(id, file);
        }

        /// <summary>
        /// Retrieve the identifier contained in a file.
        /// </summary>
        /// <param name="filePath">The path of the file, can be null.</param>
        /// <param name="probeId">Identifier within the file, default identifier if the file is invalid or null.</param>
        /// <returns>True if an identifier was found, false otherwise.</returns>
        private static bool TryGetIdentifierFromFile(string filePath, out ProbeIdentifier probeId)
        {
            probeId = default(ProbeIdentifier);

            if (filePath == null)
            {
                return false;
            }

            var fileName = Path.GetFileNameWithoutExtension(filePath);
            var extension = Path.GetExtension(filePath);
            var isFileWedgeDualMatrix = extension == PhasedArrayDualWedge.Extension;
            var isFileProbeDualMatrix = extension == PhasedArrayDualMatrixProbe.Extension;
            var splitFileName = fileName.Split(';');

            if (splitFileName.Length != 5)
            {
                return false;
            }

            if (isFileProbeDualMatrix || isFileWedgeDualMatrix)
            {
                try
                {
                    probeId = GetIdentifierFromDualFile_Deserialize(filePath);
                }
                catch (Exception)
                {
                    return false;
                }
                return true;
            }
            else
            {
                var isFileUTParameter = extension == ConventionalProbe.Extension || extension == ConventionalWedge.Extension;
                bool isFileUTProbeDual;
                try
                {
                    isFileUTProbeDual = IsUTProbeDual_Deserialize(filePath);
                }
                catch (Exception)
                {
                    return false;
                }

                var configType = isFileUTParameter ? (isFileUTProbeDual ? ProbeConfigurationType.Linear : ProbeConfigurationType.Single) : ProbeConfigurationType.Unknown;

                probeId = new ProbeIdentifier(new ProbePartIdentifier(splitFileName[0], splitFileName[1], isFileProbeDualMatrix),
                    new ProbePartIdentifier(splitFileName[2], splitFileName[3], isFileWedgeDualMatrix),
                         configType, splitFileName[4] /*USER CUSTOM STRING */);

                return true;
            }
        }

        private static ProbeIdentifier GetIdentifierFromDualFile_Deserialize(string filePath)
        {
            if (filePath == null)
            {
                throw new ArgumentNullException("filePath");
            }

            var extension = Path.GetExtension(filePath);
            var isFileWedgeDualMatrix = extension == PhasedArrayDualWedge.Extension;
            var isFileProbeDualMatrix = extension == PhasedArrayDualMatrixProbe.Extension;

            // Deserialization
            if (isFileProbeDualMatrix)
            {
                var deserializedFile = PhasedArrayDualMatrixProbe.Deserialize(filePath);
                var configType = GetProbeConfigurationTypeFromDualProbe(deserializedFile);

                return new ProbeIdentifier(new ProbePartIdentifier(deserializedFile.PulsingTransducer.Serie, deserializedFile.PulsingTransducer.Model, isFileProbeDualMatrix),
                                            new ProbePartIdentifier(deserializedFile.IntegratedWedge == null ? "" : deserializedFile.IntegratedWedge.Serie, deserializedFile.IntegratedWedge == null ? "" : deserializedFile.IntegratedWedge.Model, isFileWedgeDualMatrix),
                                                                    configType,
                                                                    "", "");
            }

            var deserializedWedgeFile = PhasedArrayDualWedge.Deserialize(filePath);
            var configurationType = GetProbeConfigurationTypeFromDualWedge(deserializedWedgeFile);

            return new ProbeIdentifier(new ProbePartIdentifier("", "", false),
                new ProbePartIdentifier(deserializedWedgeFile.Serie, deserializedWedgeFile.Model, true),
                     configurationType, "", "");
        }

        /// <summary>
        /// Returns true if the passed file is a Linear UT probe Identifier
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        static bool IsUTProbeDual_Deserialize(string filePath)
        {
            return Path.GetExtension(filePath) == ConventionalProbe.Extension && GetProbeConfigurationTypeFromUTProbe(ConventionalProbe.Deserialize(filePath)) == ProbeConfigurationType.Linear;
        }

        /// <summary>
        /// Get the probe configuration from a dual wedge.
        /// </summary>
        /// <param name="wedge"></param>
        /// <returns></returns>
        static ProbeConfigurationType GetProbeConfigurationTypeFromDualWedge(PhasedArrayDualWedge wedge)
        {
            return GetProbeConfigurationTypeFromDualWedgeCategory(wedge.Category);
        }

        /// <summary>
        /// Get the probe configuration from a dual probe.
        /// </summary>
        /// <param name="probe"></param>
        /// <returns></returns>
        static ProbeConfigurationType GetProbeConfigurationTypeFromDualProbe(PhasedArrayDualMatrixProbe probe)
        {
            return ((probe.IntegratedWedge != null) ? GetProbeConfigurationTypeFromDualWedgeCategory(probe.IntegratedWedge.Category) :
                        /*default type because this is a pwa dual matrix probe*/ProbeConfigurationType.Conventional);
        }

        /// <summary>
        /// Get a probe configuration from a probe
        /// </summary>
        /// <param name="probe"></param>
        /// <returns></returns>
        static ProbeConfigurationType GetProbeConfigurationTypeFromUTProbe(ConventionalProbe probe)
        {
            return probe.ProbeType != ConventionalProbeType.Dual ? ProbeConfigurationType.Single : ProbeConfigurationType.Linear;
        }

        /// <summary>
        /// Get the ProbeConfigurationType from one of the PhasedArrayDualWedgeCategory
        /// </summary>
        /// <param name="dualWedgeCategory"></param>
        /// <returns></returns>
        static ProbeConfigurationType GetProbeConfigurationTypeFromDualWedgeCategory(DualMatrixWedgeCategory dualWedgeCategory)
        {
            switch (dualWedgeCategory)
            {
                case DualMatrixWedgeCategory.StraightBeam:
                case DualMatrixWedgeCategory.Omni:
                    return ProbeConfigurationType.Conventional;

                case DualMatrixWedgeCategory.Metal:
                    return ProbeConfigurationType.PhasedArray;

                default:
                    return ProbeConfigurationType.Conventional;
            }
        }

        /// <summary>
        /// Construct the file name with the probe Id.
        /// </summary>
        /// <param name="id">The id of the probe</param>
        /// <returns></returns>
        static string BuildFileName(ProbeIdentifier id)
        {
            var fileName = id.TransducerIdentifier.Serie + ";"
                         + id.TransducerIdentifier.Model + ";"
                         + id.WedgeIdentifier.Serie + ";"
                         + id.WedgeIdentifier.Model + ";"
                         + id.UserDefinedIdentifier;
            // http://msdn.microsoft.com/library/system.io.path.getinvalidfilenamechars.aspx
            if (fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                throw new InvalidOperationException("Probe Name is invalid.");
            }
            return fileName;
        }

        /// <summary>
        /// Builds a file path for a specific serie and file name.
        /// </summary>
        /// <param name="serie"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private string BuildFilePath(string serie, string fileName)
        {
            return Path.Combine(RootPath, serie, fileName + _supportedExtensions.First());
        }

        private bool TryReadProbe(out T probe, ProbeIdentifier probeId)
        {
            try
            {
                probe = _typeAccessor.Read(_allIds[probeId]);
            }
            catch (Exception)
            {
                probe = null;
                return false;
            }
            return true;
        }

        #endregion
    }
}
