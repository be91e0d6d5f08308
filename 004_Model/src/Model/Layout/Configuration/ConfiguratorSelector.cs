/*
 * Caches one configurator per pipeline configuration key and creates each one on first request
 * through the factory passed to the constructor. The indexers with frequency, group and index
 * build a key and go through the key indexer, so they follow the same caching rules. IsReadOnly
 * switches between two modes: when off, lookups create missing entries and Clear or Remove may
 * change the cache; when on, lookups only read and Clear and Remove throw. Dispose disposes every
 * cached configurator and then empties the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Minoza.Model.Layout.Configuration
{
    /// <summary>
    /// Implements selector for selecting and caching HCF configurators.
    /// </summary>
    internal sealed class ConfiguratorSelector<TConfigurator> : IConfiguratorSelector<TConfigurator>, IDisposable
        where TConfigurator : IDisposable
    {
        /// <summary>
        /// Called only from the key indexer, on a cache miss while IsReadOnly is false, with the
        /// key that missed.
        /// </summary>
        private readonly Func<PipelineConfigurationKey, TConfigurator> _configuratorFactory;
        /// <summary>
        /// Holds the configurators this selector has created; Dispose is the only member that calls
        /// Dispose on them.
        /// </summary>
        private readonly Dictionary<PipelineConfigurationKey, TConfigurator> _configurators = new Dictionary<PipelineConfigurationKey, TConfigurator>();

        /// <summary>
        /// Determines if the configurator can add new configurations.
        /// When read only, selector returns configurator only when configuration exists.
        /// </summary>
        public bool IsReadOnly { get; set; }

        /// <inheritdoc />
        public IReadOnlyCollection<PipelineConfigurationKey> Keys
        {
            get
            {
                return _configurators.Keys;
            }
        }

        /// <inheritdoc />
        public TConfigurator this[PipelineConfigurationKey key]
        {
            get
            {
                // In read-only mode the factory is never called, so a key that was never cached
                // makes the Dictionary indexer throw KeyNotFoundException.
                if (IsReadOnly)
                {
                    return _configurators[key];
                }

                TConfigurator result;
                // The first request for a key creates and stores the configurator; every later
                // request for an equal key returns that same instance.
                if (!_configurators.TryGetValue(key, out result))
                {
                    result = _configuratorFactory(key);
                    _configurators.Add(key, result);
                }

                return result;
            }
        }

        /// <inheritdoc />
        public TConfigurator this[uint pipelineFrequency, uint groupId]
        {
            // Builds a two-part key and goes through the key indexer, so read-only mode and lazy
            // creation apply here too.
            get { return this[PipelineConfigurationKey.Create(pipelineFrequency, groupId)]; }
        }

        /// <inheritdoc />
        public TConfigurator this[uint pipelineFrequency, uint groupId, uint index]
        {
            // Builds a three-part key, which is a separate cache entry from the two-part key with
            // the same frequency and group.
            get { return this[PipelineConfigurationKey.Create(pipelineFrequency, groupId, index)]; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfiguratorSelector{TConfigurator}"/> class.
        /// </summary>
        /// <param name="configuratorFactory">Object that handles factory method for creating new configurator.</param>
        public ConfiguratorSelector(Func<PipelineConfigurationKey, TConfigurator> configuratorFactory)
        {
            if (configuratorFactory == null)
            {
                throw new ArgumentNullException("configuratorFactory");
            }

            _configuratorFactory = configuratorFactory;
        }

        /// <inheritdoc />
        public bool ContainsKey(PipelineConfigurationKey key)
        {
            // Checks only cached entries and never calls the factory, whatever IsReadOnly is.
            return _configurators.ContainsKey(key);
        }

        /// <inheritdoc />
        public bool ContainsKey(uint pipelineFrequency, uint groupId)
        {
            return ContainsKey(PipelineConfigurationKey.Create(pipelineFrequency, groupId));
        }

        /// <inheritdoc />
        public bool ContainsKey(uint pipelineFrequency, uint groupId, uint index)
        {
            return ContainsKey(PipelineConfigurationKey.Create(pipelineFrequency, groupId, index));
        }

        /// <inheritdoc />
        public void Clear()
        {
            // Clear and Remove both refuse to run in read-only mode, so a read-only selector keeps
            // exactly the set of keys it had when it was switched.
            if (IsReadOnly)
            {
                throw new InvalidOperationException("Cannot clear a read-only configuration selector.");
            }

            _configurators.Clear();
        }

        /// <inheritdoc />
        public void Remove(PipelineConfigurationKey key)
        {
            if (IsReadOnly)
            {
                throw new InvalidOperationException("Cannot remove a configuration from a read-only selector.");
            }

            _configurators.Remove(key);
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Disposes every cached configurator and then empties the cache, so a second call
            // finds nothing to dispose; this runs even in read-only mode.
            foreach (TConfigurator configurator in _configurators.Values)
            {
                configurator.Dispose();
            }

            _configurators.Clear();
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // The key list comes from each key's own ToString, joined with commas.
            return string.Format("ConfiguratorSelector<{0}>(Count={1}, Keys={2})",
                typeof(TConfigurator).Name, _configurators.Count, string.Join(",", _configurators.Keys));
        }
    }
}
