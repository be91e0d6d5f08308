/*
 * Presents the probes and wedges held in the four repositories of an IProbeDataSource
 * (conventional and phased-array, each split into transducers and wedges) as one collection of
 * IProbeData keyed by ProbeKey. Reads go through a per-key cache. On a miss, the key's
 * configuration type and key type pick a repository and an adapter kind, and the adapter receives
 * a getter that reads the repository item when it is invoked. Writes update the cache, the
 * repository and the lazily built key set, then raise CollectionChanged. Write access combines
 * constructor flags with an optional observable state set through SetStateReadOnly, and Refresh
 * reloads the source and discards both cache and key set.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.Conventional;
using Minoza.BusinessCore.PhasedArray;
using Minoza.Foundation;
using Minoza.Model.Diagnostic;
using Minoza.Model.Probe.Conventional;
using Minoza.Model.Probe.Conventional.Wedge;
using Minoza.Model.Probe.Persistence;
using Minoza.Model.Probe.PhasedArray;
using Minoza.Model.Probe.PhasedArray.Wedge;

namespace Minoza.Model.Probe.Collection
{
    internal class DataSourceProbeCollection : IProbeCollection
    {
        #region fields

        /// <summary>
        /// Owns the four repositories; every read, add and remove in this class ends up in one of
        /// them.
        /// </summary>
        private readonly IProbeDataSource _probeDataSource;

        private readonly IConventionalEquipmentBuilderFactory _conventionalEquipmentBuilderFactory;
        private readonly IPhasedArrayEquipmentBuilderFactory _phasedArrayEquipmentBuilderFactory;

        /// <summary>
        /// Holds adapters built on read or handed in on write. Entries leave it only through
        /// InternalRemove, the rollback in InternalAdd, or Refresh.
        /// </summary>
        private readonly Dictionary<ProbeKey, IProbeData> _probeCache;
        private readonly bool _canImport;
        private readonly bool _canUpdate;
        private readonly bool _isReadOnly;
        /// <summary>
        /// Used only as the limit passed to the phased-array transducer query when listing keys.
        /// Lookup by key does not apply it, so InternalGetProbe can still load a transducer that
        /// Keys leaves out.
        /// </summary>
        private readonly int _maxElementQuantity;

        /// <summary>
        /// Null until Keys is first read. Mutations use _keys?. so that while it is null nothing is
        /// tracked, and the first read of Keys builds it from the source.
        /// </summary>
        private HashSet<ProbeKey> _keys;

        /// <summary>
        /// Optional; while null, state never makes the collection read-only. Its Value is read on
        /// each check, so changes take effect without any event from this class.
        /// </summary>
        private IObservableValue<bool> _stateReadOnly;

        #endregion

        #region properties

        public bool CanExport { get; }

        /// <summary>
        /// Ignores _isReadOnly: a collection built with the default isReadOnly = true can still
        /// import if canImport was true and the state allows it.
        /// </summary>
        public bool CanImport
        {
            get { return _canImport && !IsReadOnlyBecauseOfState; }
        }

        public bool CanUpdate
        {
            get { return _canUpdate && !IsReadOnlyBecauseOfState; }
        }

        /// <summary>
        /// True when either the constructor flag or the observable state says so. Add, Remove and
        /// the indexer setter check this through ValidateReadonlyStatus.
        /// </summary>
        public bool IsReadOnly
        {
            get { return _isReadOnly || IsReadOnlyBecauseOfState; }
        }

        public bool IsReadOnlyBecauseOfState
        {
            get
            {
                return _stateReadOnly != null && _stateReadOnly.Value;
            }
        }

        /// <summary>
        /// The first read queries all four repositories; later reads return the cached set, which
        /// mutations keep in step until Refresh rebuilds it.
        /// </summary>
        public IReadOnlyCollection<ProbeKey> Keys
        {
            get { return _keys ?? (_keys = GetKeysFromDataSource()); }
        }

        public IProbeData this[ProbeKey probeKey]
        {
            // Uses InternalGetProbe with its default throwIfNotFound, so a key that no repository
            // contains raises KeyNotFoundException.
            get
            {
                return InternalGetProbe(probeKey);
            }
            // The check order is read-only state first, then key match, then the cache and
            // repository update with its event.
            set
            {
                ValidateReadonlyStatus();

                if (probeKey != value.ProbeKey)
                {
                    throw new ArgumentException("Key does not match probe's key.");
                }

                InternalReplace(value);
            }
        }

        public int Count
        {
            // Reading Count forces the key set to load if it has not been built yet.
            get { return Keys.Count; }
        }

        public IReadOnlyCollection<string> Series
        {
            get
            {
                // Passing no filters makes GetSeriesFromDataSource read all four repositories.
                return GetSeriesFromDataSource(null, null);
            }
        }

        #endregion

        #region events

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        #endregion

        #region constructors

        /// <summary>
        /// Only the three reference arguments are null-checked. maxElementQuantity is stored
        /// unchecked, and isReadOnly defaults to true, which blocks Add, Remove and the indexer
        /// setter.
        /// </summary>
        public DataSourceProbeCollection(IProbeDataSource source, IConventionalEquipmentBuilderFactory conventionalEquipmentBuilderFactory, IPhasedArrayEquipmentBuilderFactory phasedArrayEquipmentBuilderFactory, int maxElementQuantity, bool canExport, bool canImport, bool canUpdate, bool isReadOnly = true)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (conventionalEquipmentBuilderFactory == null)
            {
                throw new ArgumentNullException(nameof(conventionalEquipmentBuilderFactory));
            }

            if (phasedArrayEquipmentBuilderFactory == null)
            {
                throw new ArgumentNullException(nameof(phasedArrayEquipmentBuilderFactory));
            }

            _probeDataSource = source;
            _conventionalEquipmentBuilderFactory = conventionalEquipmentBuilderFactory;
            _phasedArrayEquipmentBuilderFactory = phasedArrayEquipmentBuilderFactory;
            _probeCache = new Dictionary<ProbeKey, IProbeData>();
            _maxElementQuantity = maxElementQuantity;

            CanExport = canExport;
            _canImport = canImport;
            _canUpdate = canUpdate;
            _isReadOnly = isReadOnly;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Passes throwIfNotFound = false, so an absent key yields null and false without an
        /// exception. Any other exception, such as an unknown configuration type, is logged and
        /// also gives false.
        /// </summary>
        public bool TryGetValue(ProbeKey key, out IProbeData probeData)
        {
            try
            {
                probeData = InternalGetProbe(key, false);
            }
            catch (Exception ex)
            {
                DiagnosticSingleton.Instance.Logger.LogError(ex.Message, nameof(TryGetValue));
                probeData = null;
            }

            return probeData != null;
        }

        /// <summary>
        /// Bypasses the cached _keys and queries the repositories on every call, filtered to the
        /// given serie. A null serie returns every key.
        /// </summary>
        public IReadOnlyCollection<ProbeKey> GetKeys(string serie)
        {
            return GetKeysFromDataSource(serie);
        }

        public ProbeKey GenerateUniqueKey(ProbeKeyType probeKeyType, string serie, string model, string integratedWedgeSerie, string integratedWedgeModel, ProbeConfigurationType probeConfigurationType)
        {
            // The predicate accepts a candidate identifier only when a key built from it and the
            // other arguments is not already in Keys. The accepted identifier becomes the new
            // key's UserDefinedIdentifier.
            string userDefinedId = UniqueNameGenerator.MakeUnique("", SeparatorType.Space, proposedUserDefinedId => ValidateNameUnicity(probeKeyType, serie, model, proposedUserDefinedId, integratedWedgeSerie, integratedWedgeModel, probeConfigurationType), "");

            return new ProbeKey(probeKeyType, serie, model, userDefinedId, integratedWedgeSerie, integratedWedgeModel, probeConfigurationType);
        }

        public bool ContainsKey(ProbeKey key)
        {
            // Membership is judged against Keys, which may load it. A key found only through
            // direct repository lookup, such as a phased-array transducer over the element limit,
            // reports false here.
            return Keys.Contains(key);
        }

        public void Add(IProbeData probeData)
        {
            // The key is validated before the read-only check, so an invalid key raises
            // ArgumentException even on a read-only collection.
            if (!ProbeFactory.IsProbeKeyValid(probeData.ProbeKey))
            {
                throw new ArgumentException("Invalid probe key");
            }

            ValidateReadonlyStatus();

            InternalAdd(probeData);
        }

        public bool Remove(ProbeKey probeKey)
        {
            ValidateReadonlyStatus();

            return InternalRemove(probeKey);
        }

        public bool ContainsValue(IProbeData value)
        {
            // The == on the interface type compares references, so an equal but distinct instance
            // gives false. Reading this[] may load and cache the stored entry.
            return ContainsKey(value.ProbeKey) && value == this[value.ProbeKey];
        }

        /// <summary>
        /// Not guarded by ValidateReadonlyStatus, unlike Add. Dictionary.Add throws if the key is
        /// already cached, before the repository is touched. The overwrite flag reaches only the
        /// phased-array repositories, because AddProbeToDataSource always passes false for
        /// conventional ones.
        /// </summary>
        internal void InternalAdd(IProbeData probeData, bool overwrite = false)
        {
            // The cache is filled before the repository write. The catch below removes that entry
            // again so a failed write leaves no cached adapter behind.
            _probeCache.Add(probeData.ProbeKey, probeData);
            try
            {
                AddProbeToDataSource(probeData.ProbeKey, probeData, overwrite);
            }
            catch
            {
                _probeCache.Remove(probeData.ProbeKey);
                throw;
            }
            AddKey(probeData.ProbeKey);
        }

        /// <summary>
        /// Returns false without any change when the key is not in Keys. Cache and key set are
        /// cleared before the repository call. RemoveProbeFromDataSource returns true or throws, so
        /// the Remove event is raised whenever that call completes.
        /// </summary>
        internal bool InternalRemove(ProbeKey probeKey)
        {
            if (!ContainsKey(probeKey))
            {
                return false;
            }

            _probeCache.Remove(probeKey);
            _keys?.Remove(probeKey);

            if (RemoveProbeFromDataSource(probeKey))
            {
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, new List<ProbeKey> { probeKey }));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Works for both new and existing keys. An existing entry is removed from its repository
        /// before the new one is written, because conventional writes never overwrite. The event is
        /// Replace for an existing key and Add, through AddKey, for a new one.
        /// </summary>
        internal void InternalReplace(IProbeData probeData)
        {
            bool existingValue = ContainsKey(probeData.ProbeKey);

            if (existingValue)
            {
                RemoveProbeFromDataSource(probeData.ProbeKey);
            }

            _probeCache[probeData.ProbeKey] = probeData;
            AddProbeToDataSource(probeData.ProbeKey, probeData);

            if (existingValue)
            {
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, new List<ProbeKey> { probeData.ProbeKey }, new List<ProbeKey> { probeData.ProbeKey }));
            }
            else
            {
                AddKey(probeData.ProbeKey);
            }
        }

        /// <summary>
        /// Stores the observable itself rather than its current value, so IsReadOnly follows later
        /// changes. Passing null removes the state condition.
        /// </summary>
        internal void SetStateReadOnly(IObservableValue<bool> isReadOnly)
        {
            _stateReadOnly = isReadOnly;
        }

        #endregion

        #region private methods

        private void ValidateReadonlyStatus()
        {
            if (IsReadOnly)
            {
                throw new InvalidOperationException("Collection is readonly");
            }
        }

        /// <summary>
        /// Returns the union of keys from the four repositories, and the HashSet drops duplicates.
        /// Unknown keys are filtered out only for the conventional repositories. Phased-array
        /// transducers come from the element-count query with _maxElementQuantity, while the other
        /// three list every identifier, optionally limited to serie.
        /// </summary>
        private HashSet<ProbeKey> GetKeysFromDataSource(string serie = null)
        {
            HashSet<ProbeKey> probeKeys = new HashSet<ProbeKey>();

            foreach (ProbeKey probeKey in GetKeysFromDataSource(_probeDataSource.Conventional.TransducerRepository, ProbeKeyExtractor.ConventionalProbeIdentifierToProbeKey, serie))
            {
                if (!probeKey.IsUnknown())
                {
                    probeKeys.Add(probeKey);
                }
            }

            foreach (ProbeKey probeKey in GetKeysFromDataSource(_probeDataSource.Conventional.WedgeRepository, ProbeKeyExtractor.ConventionalProbeIdentifierToProbeKey, serie))
            {
                if (!probeKey.IsUnknown())
                {
                    probeKeys.Add(probeKey);
                }
            }
 
            foreach (ProbeKey probeKey in _probeDataSource.PhasedArray.TransducerRepository.GetWithElementCountLessThan(_maxElementQuantity, serie).Select(ProbeKeyExtractor.PhasedArrayProbeIdentifierToProbeKey))
            {
                probeKeys.Add(probeKey);
            }

            foreach (ProbeKey probeKey in GetKeysFromDataSource(_probeDataSource.PhasedArray.WedgeRepository, ProbeKeyExtractor.PhasedArrayProbeIdentifierToProbeKey, serie))
            {
                probeKeys.Add(probeKey);
            }

            return probeKeys;
        }

        /// <summary>
        /// A null filter enables both sides of its pair. For example, probeType Wedge with a null
        /// configuration sets isConventional, isPhasedArray and isWedge, so series come from the
        /// conventional and phased-array wedge repositories only.
        /// </summary>
        private HashSet<string> GetSeriesFromDataSource(ProbeKeyType? probeType, ProbeConfigurationType? probeConfigurationType)
        {
            HashSet<string> series = new HashSet<string>();

            bool isConventional = !probeConfigurationType.HasValue || probeConfigurationType.Value.IsConventional();
            bool isPhasedArray = !probeConfigurationType.HasValue || probeConfigurationType.Value.IsPhasedArray();
            bool isTransducer = !probeType.HasValue || probeType.Value == ProbeKeyType.Probe;
            bool isWedge = !probeType.HasValue || probeType.Value == ProbeKeyType.Wedge;

            if (isConventional && isTransducer)
            {
                foreach (string serie in _probeDataSource.Conventional.TransducerRepository.GetSeries())
                {
                    series.Add(serie);
                }
            }

            if (isConventional && isWedge)
            {
                foreach (string serie in _probeDataSource.Conventional.WedgeRepository.GetSeries())
                {
                    series.Add(serie);
                }
            }

            if (isPhasedArray && isTransducer)
            {
                foreach (string serie in _probeDataSource.PhasedArray.TransducerRepository.GetSeries())
                {
                    series.Add(serie);
                }
            }

            if (isPhasedArray && isWedge)
            {
                foreach (string serie in _probeDataSource.PhasedArray.WedgeRepository.GetSeries())
                {
                    series.Add(serie);
                }
            }

            return series;
        }

        /// <summary>
        /// A null serie lists every identifier in the repository; otherwise only those of that
        /// serie. Each identifier is converted with the supplied function.
        /// </summary>
        private static IEnumerable<ProbeKey> GetKeysFromDataSource<T>(IProbeSource<T> dataSource, Func<ProbeIdentifier, ProbeKey> toProbeKey, string serie = null)
        {
            return serie != null 
                ? dataSource.GetIdentifiers(serie).Select(toProbeKey) 
                : dataSource.GetIdentifiers().Select(toProbeKey);
        }

        /// <summary>
        /// A cached entry is returned without touching the repository. A null result, possible only
        /// when throwIfNotFound is false, is not cached, so a later call queries the repository
        /// again.
        /// </summary>
        internal IProbeData InternalGetProbe(ProbeKey probeKey, bool throwIfNotFound = true)
        {
            IProbeData probeData;

            if (!_probeCache.TryGetValue(probeKey, out probeData))
            {
                probeData = GetProbeFromDataSource(probeKey, throwIfNotFound);

                if (probeData != null)
                {
                    _probeCache.Add(probeKey, probeData);
                }
            }

            return probeData;
        }

        /// <summary>
        /// SingleElement keys are served from the phased-array repositories, not the conventional
        /// ones. Phased and the two phased-array tomography types differ only in wrapping wedges as
        /// dual wedges. DualConventional and TomographyConv use the conventional repositories. Any
        /// other combination throws ArgumentOutOfRangeException.
        /// </summary>
        private IProbeData GetProbeFromDataSource(ProbeKey probeKey, bool throwIfNotFound)
        {
            switch (probeKey.ProbeConfigurationType)
            {
                case ProbeConfigurationType.SingleElement:
                    switch (probeKey.ProbeKeyType)
                    {
                        case ProbeKeyType.Probe:
                            return GetProbeFromDataSource(probeKey, _probeDataSource.PhasedArray.TransducerRepository, PhasedArrayProbeToProbeData, throwIfNotFound);
                        case ProbeKeyType.Wedge:
                            return GetProbeFromDataSource(probeKey, _probeDataSource.PhasedArray.WedgeRepository, PhasedArrayWedgeToProbeData, throwIfNotFound);
                        default:
                            throw new ArgumentOutOfRangeException(nameof(ProbeConfigurationType));
                    }
                case ProbeConfigurationType.Phased:
                case ProbeConfigurationType.TomographyTx:
                case ProbeConfigurationType.TomographyRx:
                    switch (probeKey.ProbeKeyType)
                    {
                        case ProbeKeyType.Probe:
                            return GetProbeFromDataSource(probeKey, _probeDataSource.PhasedArray.TransducerRepository, PhasedArrayProbeToProbeData, throwIfNotFound);
                        case ProbeKeyType.Wedge:
                            return GetProbeFromDataSource(probeKey, _probeDataSource.PhasedArray.WedgeRepository, PhasedArrayDualWedgeToProbeData, throwIfNotFound);
                        default:
                            throw new ArgumentOutOfRangeException(nameof(ProbeConfigurationType));
                    }
                case ProbeConfigurationType.DualConventional:
                case ProbeConfigurationType.TomographyConv:
                    switch (probeKey.ProbeKeyType)
                    {
                        case ProbeKeyType.Probe:
                            return GetProbeFromDataSource(probeKey, _probeDataSource.Conventional.TransducerRepository, ConventionalProbeToProbeData, throwIfNotFound);
                        case ProbeKeyType.Wedge:
                            return GetProbeFromDataSource(probeKey, _probeDataSource.Conventional.WedgeRepository, ConventionalWedgeToProbeData, throwIfNotFound);
                        default:
                            throw new ArgumentOutOfRangeException(nameof(ProbeConfigurationType));
                    }
                default:
                    throw new ArgumentOutOfRangeException(nameof(ProbeConfigurationType));
            }
        }

        private IProbeData ConventionalProbeToProbeData(ProbeKey probeKey, Func<ConventionalProbe> probeGetter)
        {
            return new SingleElementProbeAdapter(_conventionalEquipmentBuilderFactory, probeGetter, probeKey, true, null);
        }

        private IProbeData ConventionalWedgeToProbeData(ProbeKey probeKey, Func<ConventionalProbe> probeGetter)
        {
            // Wedges sit in the conventional wedge repository as a ConventionalProbe, so the
            // getter fetches that object and hands on its Wedge.
            return new SingleElementWedgeAdapter(_conventionalEquipmentBuilderFactory, () => probeGetter().Wedge, probeKey, true, null);
        }

        private IProbeData PhasedArrayProbeToProbeData(ProbeKey probeKey, Func<PhasedArrayProbe> probeGetter)
        {
            return new MultiElementProbeAdapter(_phasedArrayEquipmentBuilderFactory, probeGetter, probeKey, true, null);
        }

        private IProbeData PhasedArrayWedgeToProbeData(ProbeKey probeKey, Func<PhasedArrayProbe> probeGetter)
        {
            return new MultiElementWedgeAdapter(_phasedArrayEquipmentBuilderFactory, probeGetter, probeKey, true, null);
        }

        private IProbeData PhasedArrayDualWedgeToProbeData(ProbeKey probeKey, Func<PhasedArrayProbe> probeGetter)
        {
            return new MultiElementDualWedgeAdapter(_phasedArrayEquipmentBuilderFactory, probeGetter, probeKey, true, null);
        }

        /// <summary>
        /// Turns a failed TryGet into KeyNotFoundException carrying the repository's own message.
        /// It runs each time the adapter's getter is invoked, not when the adapter is built.
        /// </summary>
        private static T GetProbeFromDataSource<T>(ProbeIdentifier probeId, IProbeSource<T> dataSource)
        {
            T probe;
            string errorMessage;

            if (!dataSource.TryGet(probeId, out probe, out errorMessage))
            {
                throw new KeyNotFoundException(errorMessage);
            }

            return probe;
        }

        /// <summary>
        /// Existence is checked up front so that a missing key can return null or throw as asked.
        /// The adapter receives a closure over probeId and dataSource, so the item itself is read
        /// only when that closure runs.
        /// </summary>
        private static IProbeData GetProbeFromDataSource<T>(ProbeKey probeKey, IProbeSource<T> dataSource, Func<ProbeKey, Func<T>, IProbeData> toProbeData, bool throwIfNotFound)
        {
            ProbeIdentifier probeId = ProbeIdentifierExtractor.GetIdentifier(probeKey);

            if (!dataSource.Contains(probeId))
            {
                if (throwIfNotFound)
                {
                    throw new KeyNotFoundException("Key was not found in collection.");
                }

                return null;
            }

            return toProbeData(probeKey, () => GetProbeFromDataSource(probeId, dataSource));
        }

        /// <summary>
        /// Builds the candidate key from the same fields GenerateUniqueKey will use, so a true
        /// result means that exact key is not yet in Keys.
        /// </summary>
        private bool ValidateNameUnicity(ProbeKeyType probeKeyType, string serie, string model, string userDefinedId, string integratedWedgeSerie, string integratedWedgeModel, ProbeConfigurationType probeConfigurationType)
        {
            ProbeKey tmpKey = new ProbeKey(probeKeyType, serie, model, userDefinedId, integratedWedgeSerie, integratedWedgeModel, probeConfigurationType);
            
            return !ContainsKey(tmpKey);
        }

        /// <summary>
        /// Uses the same grouping of configuration types as GetProbeFromDataSource, with
        /// SingleElement on the phased-array side. The repositories' Remove results are ignored, so
        /// this returns true whenever it does not throw.
        /// </summary>
        private bool RemoveProbeFromDataSource(ProbeKey probeKey)
        {
            switch (probeKey.ProbeConfigurationType)
            {
                case ProbeConfigurationType.SingleElement:
                case ProbeConfigurationType.Phased:
                case ProbeConfigurationType.TomographyTx:
                case ProbeConfigurationType.TomographyRx:
                    switch (probeKey.ProbeKeyType)
                    {
                        case ProbeKeyType.Probe:
                            _probeDataSource.PhasedArray.TransducerRepository.Remove(ProbeIdentifierExtractor.GetIdentifier(probeKey));
                            break;
                        case ProbeKeyType.Wedge:
                            _probeDataSource.PhasedArray.WedgeRepository.Remove(ProbeIdentifierExtractor.GetIdentifier(probeKey));
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(ProbeConfigurationType));
                    }
                    break;
                case ProbeConfigurationType.DualConventional:
                case ProbeConfigurationType.TomographyConv:
                    switch (probeKey.ProbeKeyType)
                    {
                        case ProbeKeyType.Probe:
                            _probeDataSource.Conventional.TransducerRepository.Remove(ProbeIdentifierExtractor.GetIdentifier(probeKey));
                            break;
                        case ProbeKeyType.Wedge:
                            _probeDataSource.Conventional.WedgeRepository.Remove(ProbeIdentifierExtractor.GetIdentifier(probeKey));
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(ProbeConfigurationType));
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(ProbeConfigurationType));
            }

            return true;
        }

        /// <summary>
        /// Only a ProbeAdapter can be stored, since the repository object is built from it. The
        /// branch follows the adapter's ElementType and which of its parts is set, not the key's
        /// configuration type. In each branch the part's SerialNumber must equal the key's
        /// UserDefinedIdentifier, or ArgumentException is thrown before anything is written.
        /// </summary>
        private void AddProbeToDataSource(ProbeKey probeKey, IProbeData probeData, bool overwrite = false)
        {
            ProbeAdapter adapter = probeData as ProbeAdapter;

            if (adapter == null)
            {
                throw new ArgumentException("Invalid IProbeData");
            }

            switch (adapter.ElementType.Value)
            {
                case ProbeElementType.SingleElement:
                    if (adapter.SingleElementPulser != null)
                    {
                        if (probeKey.UserDefinedIdentifier != adapter.SingleElementPulser.SerialNumber.Value)
                        {
                            throw new ArgumentException("Serial number mismatch " + probeKey.UserDefinedIdentifier + " != " + adapter.SingleElementPulser.SerialNumber.Value);
                        }

                        ConventionalProbe probe = adapter.BuildConventionalProbe();
                        // Conventional writes always pass false for overwrite, whatever the caller
                        // asked.
                        _probeDataSource.Conventional.TransducerRepository.Add(probe, false);
                    }
                    else
                    {
                        if (probeKey.UserDefinedIdentifier != adapter.SingleElementWedge.SerialNumber.Value)
                        {
                            throw new ArgumentException("Serial number mismatch " + probeKey.UserDefinedIdentifier + " != " + adapter.SingleElementWedge.SerialNumber.Value);
                        }

                        ConventionalProbe probe = adapter.BuildConventionalProbe();
                        _probeDataSource.Conventional.WedgeRepository.Add(probe, false);
                    }
                    break;
                case ProbeElementType.MultiElement:
                    {
                        if (adapter.MultiElementTransducer != null)
                        {
                            if (probeKey.UserDefinedIdentifier != adapter.MultiElementTransducer.SerialNumber.Value)
                            {
                                throw new ArgumentException("Serial number mismatch " + probeKey.UserDefinedIdentifier + " != " + adapter.MultiElementTransducer.SerialNumber.Value);
                            }

                            PhasedArrayProbe probe = adapter.BuildPhasedArrayProbe();
                            _probeDataSource.PhasedArray.TransducerRepository.Add(probe, overwrite);
                        }
                        else
                        {
                            // A phased-array wedge adapter carries either a single or a dual
                            // wedge. The single wedge's serial number is used when present,
                            // otherwise the dual wedge's.
                            string serialNumber = adapter.MultiElementWedge != null ? adapter.MultiElementWedge.SerialNumber.Value : adapter.MultiElementDualWedge.SerialNumber.Value;

                            if (probeKey.UserDefinedIdentifier != serialNumber)
                            {
                                throw new ArgumentException("Serial number mismatch " + probeKey.UserDefinedIdentifier + " != " + serialNumber);
                            }

                            PhasedArrayProbe probe = adapter.BuildPhasedArrayProbe();
                            _probeDataSource.PhasedArray.WedgeRepository.Add(probe, overwrite);
                        }
                    }
                    break;
                default:
                    throw new NotImplementedException("Invalid element type");
            }
        }

        /// <summary>
        /// Writes a repository object directly and derives its key from that object. The cache is
        /// not touched, so a later read builds a fresh adapter from the repository.
        /// </summary>
        internal void AddConventionalProbe(ConventionalProbe conventionalProbe, bool overrite)
        {
            _probeDataSource.Conventional.TransducerRepository.Add(conventionalProbe, overrite);
            AddKey(ProbeKeyExtractor.CreateProbeKey(conventionalProbe));
        }

        internal void AddConventionalWedge(ConventionalProbe conventionalProbe, bool overrite)
        {
            _probeDataSource.Conventional.WedgeRepository.Add(conventionalProbe, overrite);
            // Conventional wedges are stored as their ConventionalProbe, but the key comes from
            // its Wedge, matching how keys are read back.
            AddKey(ProbeKeyExtractor.CreateProbeKey(conventionalProbe.Wedge));
        }

        internal void AddPhasedArrayProbe(PhasedArrayProbe phasedArrayProbe, bool overrite)
        {
            _probeDataSource.PhasedArray.TransducerRepository.Add(phasedArrayProbe, overrite);
            AddKey(ProbeKeyExtractor.CreateProbeKey(phasedArrayProbe));
        }

        internal void AddPhasedArrayWedge(PhasedArrayProbe phasedArrayProbe, bool overrite)
        {
            _probeDataSource.PhasedArray.WedgeRepository.Add(phasedArrayProbe, overrite);
            AddKey(ProbeKeyExtractor.CreateProbeKey(phasedArrayProbe.Wedge));
        }

        /// <summary>
        /// The key is added only if the key set has been built. The Add event is raised either way.
        /// </summary>
        private void AddKey(ProbeKey probeKey)
        {
            _keys?.Add(probeKey);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new List<ProbeKey> { probeKey }));
        }

        public IReadOnlyCollection<string> GetSeries(ProbeKeyType? probeType, ProbeConfigurationType? probeConfigurationType)
        {
            return GetSeriesFromDataSource(probeType, probeConfigurationType);
        }

        /// <summary>
        /// Every key is checked against Keys before anything is written, so an existing key aborts
        /// the import with no change. Later per-item checks, such as the serial-number match or a
        /// key repeated within newProbes, fail partway through the second loop. newProbes is
        /// enumerated twice, and one Add event lists every key.
        /// </summary>
        public void Import(IEnumerable<IProbeData> newProbes)
        {
            if (!CanImport)
            {
                throw new InvalidOperationException("Import is not available on this collection");
            }

            if (newProbes == null)
            {
                throw new ArgumentNullException(nameof(newProbes));
            }

            List<ProbeKey> keys = new List<ProbeKey>();

            foreach (var probeData in newProbes)
            {
                if (ContainsKey(probeData.ProbeKey))
                {
                    throw new ArgumentException("Element, already exist in collection.", nameof(newProbes));
                }
            }

            foreach (var probeData in newProbes)
            {
                keys.Add(probeData.ProbeKey);
                _probeCache.Add(probeData.ProbeKey, probeData);
                AddProbeToDataSource(probeData.ProbeKey, probeData);
                _keys?.Add(probeData.ProbeKey);
            }

            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, keys));
        }

        /// <summary>
        /// Acts as an upsert, with no check against existing entries. Existing keys are removed
        /// from their repository and then rewritten, and new keys are simply added. The single
        /// Replace event lists every written key as new items and only the previously present ones
        /// as old items.
        /// </summary>
        public void Update(IEnumerable<IProbeData> newProbes)
        {
            if (!CanUpdate)
            {
                throw new InvalidOperationException("Update is not available on this collection");
            }

            if (newProbes == null)
            {
                throw new ArgumentNullException(nameof(newProbes));
            }

            List<ProbeKey> keys = new List<ProbeKey>();
            List<ProbeKey> existingKeys = new List<ProbeKey>();

            foreach (var probeData in newProbes)
            {
                if (ContainsKey(probeData.ProbeKey))
                {
                    existingKeys.Add(probeData.ProbeKey);
                    RemoveProbeFromDataSource(probeData.ProbeKey);
                }

                keys.Add(probeData.ProbeKey);
                _probeCache[probeData.ProbeKey] = probeData;
                AddProbeToDataSource(probeData.ProbeKey, probeData);
                _keys?.Add(probeData.ProbeKey);
            }

            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, keys, existingKeys));
        }

        /// <summary>
        /// All keys are validated before any probe is loaded, so one unknown key throws
        /// ArgumentException and returns nothing. Each exported adapter is also left in the cache.
        /// </summary>
        public IEnumerable<IProbeData> Export(IEnumerable<ProbeKey> probeKeys)
        {
            if (!CanExport)
            {
                throw new InvalidOperationException("Export is not available on this collection");
            }

            if (probeKeys == null)
            {
                throw new ArgumentNullException(nameof(probeKeys));
            }

            List<IProbeData> exportedProbes = new List<IProbeData>();

            foreach (var key in probeKeys)
            {
                if (!ContainsKey(key))
                {
                    throw new ArgumentException("Probe Key, does not exist in collection.");
                }
            }

            foreach (var key in probeKeys)
            {
                exportedProbes.Add(InternalGetProbe(key));
            }

            return exportedProbes;
        }

        /// <summary>
        /// The source is updated first so that the cache cleared next and the key set rebuilt
        /// eagerly both reflect the new repository contents. A single Reset event then tells
        /// listeners to re-read everything.
        /// </summary>
        public void Refresh()
        {
            _probeDataSource.Update();
            _probeCache.Clear();

            _keys = GetKeysFromDataSource();

            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        #endregion
    }
}
