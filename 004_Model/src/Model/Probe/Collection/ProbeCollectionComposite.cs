/*
 * Presents several named child probe collections as one read-only collection. AddCollection
 * attaches a child after checking its keys against the keys already present, and RemoveCollection
 * detaches it. The union of child keys is cached in _keys and kept current by OnCollectionChanged,
 * which listens to each attached child and re-raises its changes with the composite as sender.
 * Reads check the cache first and then ask the children in turn for the probe. All mutators,
 * Import, Update and Export throw NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Minoza.Foundation;

namespace Minoza.Model.Probe.Collection
{
    internal class ProbeCollectionComposite : IProbeCollection
    {
        private readonly Dictionary<string, IProbeCollection> _probeCollections;
        /// <summary>
        /// Cached union of the attached children's keys. Count, ContainsKey and the indexer answer
        /// from it without asking the children. A Reset reassigns it, so it cannot be readonly.
        /// </summary>
        private HashSet<ProbeKey> _keys;

        public IProbeData this[ProbeKey key]
        {
            get
            {
                // The cache decides whether the key is present; InternalGetProbe then finds the
                // child that holds it.
                if (!_keys.Contains(key))
                {
                    throw new KeyNotFoundException("Probe was not found in collection.");
                }

                return InternalGetProbe(key);
            }
            set => throw new NotSupportedException("We only support fully read only composite for now.");
        }

        public bool CanExport => false;
        public bool CanImport => false;
        public bool CanUpdate => false;
        public int Count => _keys.Count;
        public bool IsReadOnly => true;
        /// <summary>
        /// The constructor and every Reset set _keys, so this returns the cache; GetKeys would run
        /// only if _keys were null.
        /// </summary>
        public IReadOnlyCollection<ProbeKey> Keys => _keys ?? (_keys = GetKeys());
        /// <summary>
        /// Rebuilt from the children on every access rather than taken from the cache.
        /// </summary>
        public IReadOnlyCollection<string> Series => GetSeries();

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        internal ProbeCollectionComposite()
        {
            _probeCollections = new Dictionary<string, IProbeCollection>();
            _keys = new HashSet<ProbeKey>();
        }

        public void Add(IProbeData value)
        {
            throw new NotSupportedException("We only support fully read only composite for now.");
        }

        public bool ContainsKey(ProbeKey key)
        {
            return Keys.Contains(key);
        }

        public bool ContainsValue(IProbeData value)
        {
            // Rejects the value cheaply through the cache before any child is searched.
            if (!_keys.Contains(value.ProbeKey))
            {
                return false;
            }

            foreach (KeyValuePair<string, IProbeCollection> probeCollection in _probeCollections)
            {
                // Only the first child that holds the key is asked, because AddCollection refuses
                // children whose keys overlap existing ones.
                if (probeCollection.Value.ContainsKey(value.ProbeKey))
                {
                    return probeCollection.Value.ContainsValue(value);
                }
            }

            return false;
        }

        public ProbeKey GenerateUniqueKey(ProbeKeyType probeKeyType, string serie, string model,
            string integratedWedgeSerie, string integratedWedgeModel, ProbeConfigurationType probeConfigurationType)
        {
            // Uses the same scheme as HeapProbeCollection, but checks uniqueness against the keys
            // of all children, so the key is unique across the whole composite.
            var proposedKeyUserDefinedId =
                UniqueNameGenerator.MakeUnique("", SeparatorType.AfterSeparator,
                    proposedUserDefinedId => ValidateNameUnicity(probeKeyType, serie, model, proposedUserDefinedId, integratedWedgeSerie,
                        integratedWedgeModel, probeConfigurationType), "");

            return new ProbeKey(probeKeyType, serie, model, proposedKeyUserDefinedId, integratedWedgeSerie, integratedWedgeModel,
                probeConfigurationType);
        }

        public IReadOnlyCollection<ProbeKey> GetKeys(string serie)
        {
            HashSet<ProbeKey> tmp = new HashSet<ProbeKey>();
            foreach (IProbeCollection c in _probeCollections.Values)
            {
                // Each child's GetKeys(serie) is called even when that child has no such serie. A
                // HeapProbeCollection throws KeyNotFoundException in that case, and the exception
                // propagates to the caller.
                foreach (ProbeKey key in c.GetKeys(serie))
                {
                    tmp.Add(key);
                }
            }
            
            return tmp;
        }

        public bool Remove(ProbeKey key)
        {
            throw new NotSupportedException("We only support fully read only composite for now.");
        }

        public bool TryGetValue(ProbeKey key, out IProbeData probeData)
        {
            // Returns false when the cache lacks the key, but throws KeyNotFoundException if the
            // cache lists the key and no child holds it.
            probeData = InternalGetProbe(key);
            return probeData != null;
        }

        public IReadOnlyCollection<string> GetSeries(ProbeKeyType? probeType,
            ProbeConfigurationType? probeConfigurationType)
        {
            HashSet<string> tmp = new HashSet<string>();
            foreach (IProbeCollection c in _probeCollections.Values)
            {
                // Passes the same filters straight to each child; a serie present in several
                // children appears once.
                foreach (string serie in c.GetSeries(probeType, probeConfigurationType))
                {
                    tmp.Add(serie);
                }
            }

            return tmp;
        }

        public void Import(IEnumerable<IProbeData> newProbes)
        {
            throw new NotSupportedException("We only support fully read only composite for now.");
        }

        public void Update(IEnumerable<IProbeData> newProbes)
        {
            throw new NotSupportedException("We only support fully read only composite for now.");
        }

        public IEnumerable<IProbeData> Export(IEnumerable<ProbeKey> probeKeys)
        {
            throw new NotSupportedException("We only support fully read only composite for now.");
        }

        public void Refresh()
        {
            // Children may raise change events while refreshing, and OnCollectionChanged then
            // updates the cache and forwards those events.
            foreach (KeyValuePair<string, IProbeCollection> _probeCollection in _probeCollections)
            {
                _probeCollection.Value.Refresh();
            }
        }

        internal void AddCollection(string collectionId, IProbeCollection collection)
        {
            // The overlap check runs before any state changes, so a rejected child leaves the
            // composite untouched. A repeated collectionId throws from Dictionary.Add, which also
            // happens before _keys changes.
            if (collection.Keys.Any((key) => _keys.Contains(key)))
            {
                throw new ArgumentException("An element with the same key already exists.");
            }

            _probeCollections.Add(collectionId, collection);
            foreach (ProbeKey key in collection.Keys)
            {
                _keys.Add(key);
            }

            // Subscribing only after the keys are copied means the cache starts from the child's
            // current keys and then follows its events.
            collection.CollectionChanged += OnCollectionChanged;
            // A single Add event carries all of the child's keys as one list.
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new List<ProbeKey>(collection.Keys)));
        }

        internal bool RemoveCollection(string collectionId)
        {
            if (!_probeCollections.ContainsKey(collectionId)) return false;
            IProbeCollection collection = _probeCollections[collectionId];
            // Unsubscribing first stops the detached child from changing the cache afterwards.
            collection.CollectionChanged -= OnCollectionChanged;

            foreach (ProbeKey key in collection.Keys)
            {
                _keys.Remove(key);
            }

            // The event fires while the child is still in _probeCollections, so a handler that
            // reads Series or GetSeries still sees its series. The dictionary entry is removed
            // last.
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, new List<ProbeKey>(collection.Keys)));

            return _probeCollections.Remove(collectionId);
        }

        internal IProbeCollection GetCollection(string collectionId)
        {
            // Throws KeyNotFoundException for an unknown id.
            return _probeCollections[collectionId];
        }

        private IReadOnlyCollection<string> GetSeries()
        {
            HashSet<string> tmp = new HashSet<string>();
            foreach (IProbeCollection c in _probeCollections.Values)
            {
                foreach (string key in c.Series)
                {
                    tmp.Add(key);
                }
            }

            return tmp;
        }

        private IProbeData InternalGetProbe(ProbeKey key)
        {
            // Null means absent, and TryGetValue turns null into false.
            if (!_keys.Contains(key)) return null;

            foreach (IProbeCollection c in _probeCollections.Values)
            {
                if (c.ContainsKey(key)) return c[key];
            }

            // Reached only when the cache lists the key but no child holds it.
            throw new KeyNotFoundException("Probe was not found in collection.");
        }

        private HashSet<ProbeKey> GetKeys()
        {
            HashSet<ProbeKey> tmp = new HashSet<ProbeKey>();
            foreach (KeyValuePair<string, IProbeCollection> _probeCollection in _probeCollections)
            {
                // Also used to rebuild the cache after a child raises Reset.
                tmp.UnionWith(_probeCollection.Value.Keys);
            }

            return tmp;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Event items are cast to ProbeKey, so a child must report keys rather than
                    // probe data, as HeapProbeCollection does.
                    foreach (ProbeKey key in e.NewItems)
                    {
                        _keys.Add(key);
                    }
                    
                    CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, e.NewItems));
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (ProbeKey key in e.OldItems)
                    {
                        _keys.Remove(key);
                    }

                    CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, e.OldItems));
                    break;
                case NotifyCollectionChangedAction.Replace:
                    // A Replace keeps the same key, so the cache stays unchanged and the event is
                    // only forwarded.
                    CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, e.NewItems, e.OldItems));
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // A Reset does not say which keys changed, so the cache is rebuilt from every
                    // child.
                    _keys = GetKeys();
                    CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                    break;
                case NotifyCollectionChangedAction.Move:
                    // A Move leaves the set of keys unchanged, and it is not forwarded.
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            
        }

        private bool ValidateNameUnicity(ProbeKeyType probeKeyType, string serie, string model,
            string userDefinedId, string integratedWedgeSerie, string integratedWedgeModel,
            ProbeConfigurationType probeConfigurationType)
        {
            ProbeKey keyToValidate = new ProbeKey(probeKeyType, serie, model, userDefinedId, integratedWedgeSerie,
                integratedWedgeModel, probeConfigurationType);
            
            // ContainsKey reads the cached union, so the candidate is checked against every
            // attached child.
            return !ContainsKey(keyToValidate);
        }
    }
}
