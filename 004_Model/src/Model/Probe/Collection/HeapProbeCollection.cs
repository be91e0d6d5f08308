/*
 * Stores probe data in memory, grouped first by the key's Serie and then by the full ProbeKey, and
 * raises CollectionChanged with the affected key after each mutation that changes storage. The
 * public Add, Remove and indexer setter first check IsReadOnly and then hand off to the Internal*
 * helpers, which hold the storage logic; InternalAdd is internal and skips that check. Every
 * lookup resolves the serie dictionary before the key dictionary. Import, Update and Export throw
 * NotSupportedException, and the Can* flags are all false.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Minoza.Foundation;
using Minoza.Model.Diagnostic;

namespace Minoza.Model.Probe.Collection
{
    internal class HeapProbeCollection : IProbeCollection
    {
        /// <summary>
        /// The outer key is ProbeKey.Serie and the inner key is the full ProbeKey. Every inner
        /// dictionary holds at least one probe: InternalAdd creates it together with its first
        /// entry, and InternalRemove drops it once it becomes empty.
        /// </summary>
        private readonly Dictionary<string, Dictionary<ProbeKey, IProbeData>> _probes;

        public IProbeData this[ProbeKey key]
        {
            // Throws KeyNotFoundException if either the serie or the key within it is absent.
            get => _probes[key.Serie][key];
            set
            {
                ValidateReadOnly();

                // The probe carries its own key, so a mismatched pair would store the probe under
                // a key other than its own.
                if (key != value.ProbeKey)
                {
                    throw new ArgumentException("Key does not match probe's key.");
                }

                // Overwrites an existing entry and raises Replace, or inserts a new entry and
                // raises Add.
                InternalReplace(value);
            }
        }

        public bool CanExport { get; }
        public bool CanImport { get; }
        public bool CanUpdate { get; }
        /// <summary>
        /// Flattens all series into a new list on every call, so the cost grows with the number of
        /// probes.
        /// </summary>
        public int Count => GetKeys().Count;
        public bool IsReadOnly { get; }


        public IReadOnlyCollection<ProbeKey> Keys => GetKeys();
        /// <summary>
        /// A live view of the outer dictionary's keys. Because emptied series are removed, it lists
        /// only series that still hold probes.
        /// </summary>
        public IReadOnlyCollection<string> Series => _probes.Keys;

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public HeapProbeCollection(bool isReadOnly)
        {
            CanUpdate = false;
            CanExport = false;
            CanImport = false;
            IsReadOnly = isReadOnly;
            _probes = new Dictionary<string, Dictionary<ProbeKey, IProbeData>>();
        }

        public void Add(IProbeData probe)
        {
            ValidateReadOnly();
            InternalAdd(probe);
        }

        public bool ContainsKey(ProbeKey key)
        {
            if (!_probes.ContainsKey(key.Serie))
            {
                return false;
            }

            return _probes[key.Serie].ContainsKey(key);
        }

        public bool ContainsValue(IProbeData value)
        {
            try
            {
                // A null value throws on value.ProbeKey. That exception, like any other raised
                // here, is logged and reported as false.
                if(!_probes.ContainsKey(value.ProbeKey.Serie))
                    return false;
                return _probes[value.ProbeKey.Serie].ContainsValue(value);
            }
            catch (Exception error)
            {
                DiagnosticSingleton.Instance.Logger.LogError(error.Message, "ContainsValue");
            }
            return false;
        }

        public ProbeKey GenerateUniqueKey(ProbeKeyType probeKeyType, string serie, string model,
            string integratedWedgeSerie, string integratedWedgeModel, ProbeConfigurationType probeConfigurationType)
        {
            // The predicate passed to MakeUnique accepts a candidate user-defined id only when no
            // key built from it and the other arguments already exists in this collection.
            var proposedKeyUserDefinedId =
                UniqueNameGenerator.MakeUnique("", SeparatorType.AfterSeparator,
                    proposedUserDefinedId => ValidateNameUnicity(probeKeyType, serie, model, proposedUserDefinedId, integratedWedgeSerie,
                        integratedWedgeModel, probeConfigurationType), "");

            return new ProbeKey(probeKeyType, serie, model, proposedKeyUserDefinedId, integratedWedgeSerie, integratedWedgeModel, probeConfigurationType);
        }

        public IReadOnlyCollection<ProbeKey> GetKeys(string serie)
        {
            // Throws KeyNotFoundException for a serie with no probes, since such series are not
            // kept. The result is the inner dictionary's live key view.
            return _probes[serie].Keys;
        }

        public bool Remove(ProbeKey key)
        {
            ValidateReadOnly();
            return InternalRemove(key);
        }

        public bool TryGetValue(ProbeKey key, out IProbeData value)
        {
            if (!_probes.TryGetValue(key.Serie, out Dictionary<ProbeKey, IProbeData> serie))
            {
                value = null;
                return false;
            }

            return serie.TryGetValue(key, out value);
        }

        public IReadOnlyCollection<string> GetSeries(ProbeKeyType? probeType,
            ProbeConfigurationType? probeConfigurationType)
        {
            // A HashSet collapses the repeats, because many keys share one serie.
            HashSet<string> series = new HashSet<string>();
            foreach (Dictionary<ProbeKey, IProbeData> serie in _probes.Values)
            {
                foreach (ProbeKey key in serie.Keys)
                {
                    if (ValidateProbeKeyType(key, probeType, probeConfigurationType))
                    {
                        series.Add(key.Serie);
                    }
                }
            }

            return series;
        }

        private bool ValidateProbeKeyType(ProbeKey key, ProbeKeyType? probeType, ProbeConfigurationType? probeConfigurationType)
        {
            // A null filter matches everything. For example, with probeType null and a
            // configuration type given, a serie is returned if any of its keys has that
            // configuration type.
            return (!probeConfigurationType.HasValue || key.ProbeConfigurationType == probeConfigurationType.Value)
            && (!probeType.HasValue || key.ProbeKeyType == probeType.Value);
        }

        public void Import(IEnumerable<IProbeData> newProbes)
        {
            throw new NotSupportedException("Import/export is not supported.");
        }

        public void Update(IEnumerable<IProbeData> newProbes)
        {
            throw new NotSupportedException("Import/export is not supported.");
        }

        public IEnumerable<IProbeData> Export(IEnumerable<ProbeKey> probeKeys)
        {
            throw new NotSupportedException("Import/export is not supported.");
        }

        public void Refresh()
        {
            //Do nothing. The trigger should part of parent implementation.
        }

        internal void InternalAdd(IProbeData probe)
        {
            string serie = probe.ProbeKey.Serie;
            if (_probes.ContainsKey(serie))
            {
                // An existing key is overwritten here, yet the event below still reports Add
                // rather than Replace.
                if (_probes[serie].ContainsKey(probe.ProbeKey))
                {
                    _probes[serie][probe.ProbeKey] = probe;
                }
                else
                {
                    _probes[serie].Add(probe.ProbeKey, probe);
                }
            }
            else
            {
                Dictionary<ProbeKey, IProbeData> tmp = new Dictionary<ProbeKey, IProbeData> { { probe.ProbeKey, probe } };
                _probes.Add(serie, tmp);
            }

            // The event's single item is the ProbeKey, not the probe. ProbeCollectionComposite
            // reads NewItems and OldItems as ProbeKeys.
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, probe.ProbeKey));
        }

        private void InternalReplace(IProbeData probe)
        {
            if (_probes.ContainsKey(probe.ProbeKey.Serie))
            {
                if (_probes[probe.ProbeKey.Serie].ContainsKey(probe.ProbeKey))
                {
                    _probes[probe.ProbeKey.Serie][probe.ProbeKey] = probe;
                    // The old item and the new item are the same key, because a replacement never
                    // changes the key.
                    CollectionChanged?.Invoke(this,
                        new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, probe.ProbeKey,
                            probe.ProbeKey));
                    return;
                }
            }

            InternalAdd(probe);
        }

        private bool InternalRemove(ProbeKey key)
        {
            if (!_probes.ContainsKey(key.Serie))
            {
                return false;
            }

            if (_probes[key.Serie].Remove(key))
            {
                // Dropping the emptied serie keeps Series and GetSeries free of series that have
                // no probes.
                if (_probes[key.Serie].Count == 0)
                {
                    _probes.Remove(key.Serie);
                }

                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, key));

                return true;
            }

            return false;
        }

        private void ValidateReadOnly()
        {
            if (IsReadOnly)
            {
                throw new InvalidOperationException("Cannot modify, collection is readOnly");
            }
        }

        private bool ValidateNameUnicity(ProbeKeyType probeKeyType, string serie, string model,
            string userDefinedId, string integratedWedgeSerie, string integratedWedgeModel,
            ProbeConfigurationType probeConfigurationType)
        {
            // Builds the candidate key that GenerateUniqueKey would return, so the check matches
            // the key that is finally produced.
            ProbeKey keyToValidate = new ProbeKey(probeKeyType, serie, model, userDefinedId, integratedWedgeSerie, integratedWedgeModel, probeConfigurationType);

            return !ContainsKey(keyToValidate);
        }

        private IReadOnlyCollection<ProbeKey> GetKeys()
        {
            List<ProbeKey> keys = new List<ProbeKey>();
            foreach (Dictionary<ProbeKey, IProbeData> serie in _probes.Values)
            {
                keys.AddRange(serie.Keys);
            }

            return keys;
        }
    }
}
