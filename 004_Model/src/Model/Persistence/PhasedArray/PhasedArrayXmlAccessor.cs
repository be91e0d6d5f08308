/*
 * Provides file accessors and repositories for phased-array probes. Two ITypeAccessor
 * implementations read and write probe files and wedge files through PhasedArrayProbeWedgeXmlFile,
 * keying names on the pulser or the wedge. Two repositories wrap an IProbeSource. The transducer
 * one keeps a per-identifier cache that its write methods invalidate or overwrite, while the wedge
 * one forwards every call unchanged.
 */
using Minoza.BusinessCore.PhasedArray;

namespace Minoza.Model.Probe.Persistence.PhasedArray
{
    using System.Linq;
    using ProbeWedge.IO;

    using IPhasedArrayProbe = Minoza.BusinessCore.PhasedArray.IPhasedArrayProbe;
    using PhasedArrayProbe = Minoza.BusinessCore.PhasedArray.PhasedArrayProbe;

    /// <summary>
    /// Accessor for phased-array transducer files; every key it produces comes from the pulser's
    /// model, serie and user identifier.
    /// </summary>
    internal class PhasedArrayProbeXmlAccessor : ITypeAccessor<PhasedArrayProbe>
    {
        #region ITypeAccessor<PhasedArrayProbe> Members

        public string GetName(PhasedArrayProbe item)
        {
            return GetName(item.Pulser.Model, item.Pulser.UserDefinedIdentifier);
        }

        public string GetName(string model, string serialNumber)
        {
            return XmlDataBase.MergedModelName(model, serialNumber);
        }

        public string GetSerie(PhasedArrayProbe item)
        {
            return item.Pulser.Serie;
        }

        public PhasedArrayProbe Read(string filePath)
        {
            // The probe read from the file is returned as is, not wrapped in a new probe as the
            // conventional accessor does.
            return PhasedArrayProbeWedgeXmlFile.ReadPhasedArrayProbe(filePath);
        }

        public void Write(PhasedArrayProbe item, string filePath)
        {
            var paProbe = PhasedArrayProbeWedgeXmlFile.GetProbe(item);
            JunkyParser.Xml.Parser.Save(filePath, paProbe);
        }

        public ProbeIdentifier GetIdentifier(PhasedArrayProbe item)
        {
            PhasedArrayProbe probeItem;
            // With a null pulser identifier, a probe built from the item gets an empty identifier
            // before GetTransducerIdentifier runs on it.
            if (item.Pulser.UserDefinedIdentifier == null)
            {
                probeItem = new PhasedArrayProbe(item);
                probeItem.Pulser.UserDefinedIdentifier = "";
            }
            else
            {
                probeItem = item;
            }
            return ProbeIdentifierExtractor.GetTransducerIdentifier(probeItem);
        }

        #endregion
    }

    /// <summary>
    /// Accessor for phased-array wedge files, keyed on the wedge instead of the pulser.
    /// </summary>
    internal class PhasedArrayWedgeXMLAccessor : ITypeAccessor<PhasedArrayProbe>
    {
        #region ITypeAccessor<PhasedArrayProbe> Members

        public string GetName(PhasedArrayProbe item)
        {
            return GetName(item.Wedge.Model, item.Wedge.UserDefinedIdentifier);
        }

        public string GetSerie(PhasedArrayProbe item)
        {
            return item.Wedge.Serie;
        }

        public string GetName(string model, string serialNumber)
        {
            return XmlDataBase.MergedModelName(model, serialNumber);
        }

        public PhasedArrayProbe Read(string filePath)
        {
            return PhasedArrayProbeWedgeXmlFile.ReadPhasedArrayWedge(filePath);
        }

        public void Write(PhasedArrayProbe item, string filePath)
        {
            var paWedge = PhasedArrayProbeWedgeXmlFile.GetWedge(item);
            JunkyParser.Xml.Parser.Save(filePath, paWedge);
        }

        public ProbeIdentifier GetIdentifier(PhasedArrayProbe item)
        {
            PhasedArrayProbe probeItem;
            // When Wedge is null the DualWedge identifier is checked and, on the new probe,
            // blanked instead. Identifiers are then taken with GetWedgeIdentifier.
            if ((item.Wedge == null ? item.DualWedge.UserDefinedIdentifier : item.Wedge.UserDefinedIdentifier) == null)
            {
                probeItem = new PhasedArrayProbe(item);
                if (probeItem.Wedge == null)
                    probeItem.DualWedge.UserDefinedIdentifier = "";
                else
                    probeItem.Wedge.UserDefinedIdentifier = "";
            }
            else
            {
                probeItem = item;
            }
            return ProbeIdentifierExtractor.GetWedgeIdentifier(probeItem);
        }

        #endregion
    }

    /// <summary>
    /// Transducer repository that forwards to the given source and caches probes by identifier.
    /// </summary>
    internal class PhasedArrayTransducerRepository : IPhasedArrayTransducerRepository, IProbeSource<PhasedArrayProbe>
    {
        private readonly IProbeSource<PhasedArrayProbe> _transducerSource;
        /// <summary>
        /// Filled only by successful TryGet calls. Add and Remove drop entries, Replace overwrites
        /// them, and Import and Update clear the whole cache.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<ProbeIdentifier, PhasedArrayProbe> _cache;

        #region IProbeDataBase<PhasedArrayProbe> Members

        public bool IsReadOnly
        {
            get { return _transducerSource.IsReadOnly; }
        }

        #endregion

        internal PhasedArrayTransducerRepository(IProbeSource<PhasedArrayProbe> transducerSource)
        {
            if (transducerSource == null)
            {
                throw new System.ArgumentNullException("transducerSource");
            }
            _transducerSource = transducerSource;
            _cache = new System.Collections.Generic.Dictionary<ProbeIdentifier, PhasedArrayProbe>();
        }

        #region IPhasedArrayProbeDataBase Members

        public System.Collections.Generic.IEnumerable<string> GetSeries()
        {
            return _transducerSource.GetSeries();
        }

        public System.Collections.Generic.IEnumerable<ProbeIdentifier> GetIdentifiers()
        {
            return _transducerSource.GetIdentifiers();
        }

        public System.Collections.Generic.IEnumerable<ProbeIdentifier> GetIdentifiers(string serie)
        {
            return _transducerSource.GetIdentifiers(serie);
        }

        public bool Contains(ProbeIdentifier identifier)
        {
            return _transducerSource.Contains(identifier);
        }

        public bool Contains(PhasedArrayProbe item, bool compareContent = false)
        {
            return _transducerSource.Contains(item, compareContent);
        }

        public bool TryGet(ProbeIdentifier identifier, out PhasedArrayProbe item, out string error)
        {
            // A hit returns the cached instance with an empty error without consulting the source.
            // Changes made to the source outside this repository stay unseen until Update or
            // Import clears the cache.
            if (_cache.ContainsKey(identifier))
            {
                item = _cache[identifier];
                error = "";
                return true;
            }
            var result = _transducerSource.TryGet(identifier, out item, out error);
            // Failed reads are not cached, so the same identifier is retried against the source on
            // the next call.
            if (result)
                _cache.Add(identifier, item);
            return result;
        }

        public void Add(PhasedArrayProbe item, bool overwrite = false)
        {
            _transducerSource.Add(item, overwrite);
            // The entry is dropped rather than refreshed, so the next TryGet reloads the probe
            // from the source. The key is computed by GetTransducerIdentifier and must equal the
            // key TryGet used.
            _cache.Remove(ProbeIdentifierExtractor.GetTransducerIdentifier(item));
        }

        public void Remove(ProbeIdentifier identifier)
        {
            _transducerSource.Remove(identifier);
            _cache.Remove(identifier);
        }

        public void Remove(PhasedArrayProbe item)
        {
            _transducerSource.Remove(item);
            _cache.Remove(ProbeIdentifierExtractor.GetTransducerIdentifier(item));
        }

        public void Replace(PhasedArrayProbe item)
        {
            _transducerSource.Replace(item);
            // The given instance itself becomes the cached value, so later TryGet calls return
            // this same object.
            _cache[ProbeIdentifierExtractor.GetTransducerIdentifier(item)] = item;
        }

        public void Export(string toFolder)
        {
            _transducerSource.Export(toFolder);
        }

        public void Import(string fromFolder, bool overwrite)
        {
            _transducerSource.Import(fromFolder, overwrite);
            // Imported files may replace any identifier, so all cached probes are discarded.
            _cache.Clear();
        }

        public void Update()
        {
            _transducerSource.Update();
            // The source is reloaded, so the whole cache is discarded.
            _cache.Clear();
        }

        public System.Collections.Generic.ICollection<ProbeIdentifier> GetWithElementCountLessThan(int elementCount)
        {
            // A null serie means every identifier in the source is scanned.
            return GetWithElementCountLessThan(elementCount, null);
        }

        public System.Collections.Generic.ICollection<ProbeIdentifier> GetWithElementCountLessThan(int elementCount, string serie)
        {
            var returnedIdentifiers = new System.Collections.Generic.List<ProbeIdentifier>();
            // Can't have a probe with less than 1 element
            if (elementCount < 1)
                return returnedIdentifiers;

            // Every identifier scanned is read through TryGet, so the scan also fills the cache.
            var identifiers = (serie == null) ? GetIdentifiers() : GetIdentifiers(serie);
            foreach (var identifier in identifiers)
            {
                PhasedArrayProbe probe;
                string error;
                // Probes that fail to load are skipped silently. A probe is kept only if the
                // Number of both its first pulser element and its first receiver element is below
                // elementCount. For example, with 32, first numbers 16 and 16 are kept, while 16
                // and 40 are not. First() requires each loaded probe to have at least one pulser
                // and one receiver element.
                if (
                    TryGet(identifier, out probe, out error) &&
                    probe.Pulser.Elements.First().Number < elementCount &&
                    probe.Receiver.Elements.First().Number < elementCount
                    )
                    returnedIdentifiers.Add(identifier);
            }
            return returnedIdentifiers;
        }

        #endregion
    }

    /// <summary>
    /// Wedge repository that forwards every member to the source it was given, with no cache.
    /// </summary>
    internal class PhasedArrayWedgeRepository : IPhasedArrayWedgeRepository, IProbeSource<PhasedArrayProbe>
    {
        private readonly IProbeSource<PhasedArrayProbe> _transducerSource;

        #region IProbeDataBase<PhasedArrayProbe> Members

        public bool IsReadOnly
        {
            get { return _transducerSource.IsReadOnly; }
        }

        #endregion

        /// <summary>
        /// A null source is rejected here so the forwarding members never need to check it.
        /// </summary>
        internal PhasedArrayWedgeRepository(IProbeSource<PhasedArrayProbe> transducerSource)
        {
            if (transducerSource == null)
            {
                throw new System.ArgumentNullException("transducerSource");
            }
            _transducerSource = transducerSource;
        }

        #region IPhasedArrayProbeDataBase Members

        public System.Collections.Generic.IEnumerable<string> GetSeries()
        {
            return _transducerSource.GetSeries();
        }

        public System.Collections.Generic.IEnumerable<ProbeIdentifier> GetIdentifiers()
        {
            return _transducerSource.GetIdentifiers();
        }

        public System.Collections.Generic.IEnumerable<ProbeIdentifier> GetIdentifiers(string serie)
        {
            return _transducerSource.GetIdentifiers(serie);
        }

        public bool Contains(ProbeIdentifier identifier)
        {
            return _transducerSource.Contains(identifier);
        }

        public bool Contains(PhasedArrayProbe item, bool compareContent = false)
        {
            return _transducerSource.Contains(item, compareContent);
        }

        public bool TryGet(ProbeIdentifier identifier, out PhasedArrayProbe item, out string error)
        {
            return _transducerSource.TryGet(identifier, out item, out error);
        }

        public void Add(PhasedArrayProbe item, bool overwrite = false)
        {
            _transducerSource.Add(item, overwrite);
        }

        public void Remove(ProbeIdentifier identifier)
        {
            _transducerSource.Remove(identifier);
        }

        public void Remove(PhasedArrayProbe item)
        {
            _transducerSource.Remove(item);
        }

        public void Replace(PhasedArrayProbe item)
        {
            _transducerSource.Replace(item);
        }

        public void Export(string toFolder)
        {
            _transducerSource.Export(toFolder);
        }

        public void Import(string fromFolder, bool overwrite)
        {
            _transducerSource.Import(fromFolder, overwrite);
        }

        public void Update()
        {
            _transducerSource.Update();
        }

        #endregion
    }
}
