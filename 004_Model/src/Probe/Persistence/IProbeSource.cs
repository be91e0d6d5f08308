/*
 * Generic probe repository keyed by ProbeIdentifier and grouped by series. It supports lookup,
 * add, remove, replace, folder export and import, and update, and reports whether it is read-only.
 */
using System.Collections.Generic;

namespace Minoza.Model.Probe.Persistence
{
    public interface IProbeSource<T>
    {
        bool IsReadOnly { get; }

        IEnumerable<string> GetSeries();

        IEnumerable<ProbeIdentifier> GetIdentifiers();

        IEnumerable<ProbeIdentifier> GetIdentifiers(string serie);

        bool Contains(ProbeIdentifier identifier);

        /// <summary>
        /// compareContent defaults to false, so a call without it uses the default comparison mode.
        /// </summary>
        bool Contains(T item, bool compareContent = false);

        /// <summary>
        /// TryGet reports failure through the bool and also gives an error string as a second out
        /// value.
        /// </summary>
        bool TryGet(ProbeIdentifier identifier, out T item, out string error);

        /// <summary>
        /// overwrite defaults to false, so a plain Add is called without the overwrite option.
        /// </summary>
        void Add(T item, bool overwrite = false);

        void Remove(ProbeIdentifier identifier);

        void Remove(T item);

        void Replace(T item);

        void Export(string toFolder);

        void Import(string fromFolder, bool overwrite);

        void Update();
    }
}
