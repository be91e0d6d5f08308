using System.Collections.Generic;
using System.Collections.Specialized;

namespace Minoza.Model.Probe
{
    /// <summary>
    /// A collection of probes and wedges, by key.
    /// </summary>
    public interface IProbeCollection : INotifyCollectionChanged
    {
        /// <summary>
        /// Gets or sets the probe or wedge of a key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>The probe or wedge.</returns>
        IProbeData this[ProbeKey key] { get; set; }

        /// <summary>
        /// Gets whether probes can be exported from the collection.
        /// </summary>
        bool CanExport { get; }

        /// <summary>
        /// Gets whether probes can be imported into the collection.
        /// </summary>
        bool CanImport { get; }

        /// <summary>
        /// Gets whether probes of the collection can be updated.
        /// </summary>
        bool CanUpdate { get; }

        /// <summary>
        /// Gets the number of probes and wedges.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Gets whether the collection is read only.
        /// </summary>
        bool IsReadOnly { get; }

        /// <summary>
        /// Gets the keys.
        /// </summary>
        IReadOnlyCollection<ProbeKey> Keys { get; }

        /// <summary>
        /// Gets the series.
        /// </summary>
        IReadOnlyCollection<string> Series { get; }

        /// <summary>
        /// Adds a probe or wedge.
        /// </summary>
        /// <param name="value">The probe or wedge.</param>
        void Add(IProbeData value);

        /// <summary>
        /// Gets whether the collection holds a key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>True when it does.</returns>
        bool ContainsKey(ProbeKey key);

        /// <summary>
        /// Gets whether the collection holds a probe or wedge.
        /// </summary>
        /// <param name="value">The probe or wedge.</param>
        /// <returns>True when it does.</returns>
        bool ContainsValue(IProbeData value);

        /// <summary>
        /// Generates a key that the collection does not hold yet.
        /// </summary>
        /// <param name="probeKeyType">What the key designates.</param>
        /// <param name="serie">The serie.</param>
        /// <param name="model">The model.</param>
        /// <param name="integratedWedgeSerie">The serie of the integrated wedge.</param>
        /// <param name="integratedWedgeModel">The model of the integrated wedge.</param>
        /// <param name="probeConfigurationType">The probe configuration.</param>
        /// <returns>The unique key.</returns>
        ProbeKey GenerateUniqueKey(ProbeKeyType probeKeyType, string serie, string model, string integratedWedgeSerie, string integratedWedgeModel, ProbeConfigurationType probeConfigurationType);

        /// <summary>
        /// Gets the keys of a serie.
        /// </summary>
        /// <param name="serie">The serie.</param>
        /// <returns>The keys.</returns>
        IReadOnlyCollection<ProbeKey> GetKeys(string serie);

        /// <summary>
        /// Removes a probe or wedge.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>True when it was removed.</returns>
        bool Remove(ProbeKey key);

        /// <summary>
        /// Gets the probe or wedge of a key, when the collection holds it.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="probeData">The probe or wedge, or null.</param>
        /// <returns>True when it was found.</returns>
        bool TryGetValue(ProbeKey key, out IProbeData probeData);

        /// <summary>
        /// Gets the series of the probes or wedges of a kind and configuration.
        /// </summary>
        /// <param name="probeType">What the keys designate, or null for all.</param>
        /// <param name="probeConfigurationType">The probe configuration, or null for all.</param>
        /// <returns>The series.</returns>
        IReadOnlyCollection<string> GetSeries(ProbeKeyType? probeType, ProbeConfigurationType? probeConfigurationType);

        /// <summary>
        /// Imports new probes and wedges.
        /// </summary>
        /// <param name="newProbes">The probes and wedges.</param>
        void Import(IEnumerable<IProbeData> newProbes);

        /// <summary>
        /// Updates probes and wedges, adding those that are new.
        /// </summary>
        /// <param name="newProbes">The probes and wedges.</param>
        void Update(IEnumerable<IProbeData> newProbes);

        /// <summary>
        /// Exports probes and wedges.
        /// </summary>
        /// <param name="probeKeys">The keys of the probes and wedges.</param>
        /// <returns>The probes and wedges.</returns>
        IEnumerable<IProbeData> Export(IEnumerable<ProbeKey> probeKeys);

        /// <summary>
        /// Reloads the collection from its source.
        /// </summary>
        void Refresh();
    }
}
