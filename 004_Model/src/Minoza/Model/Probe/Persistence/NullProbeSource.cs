/*
 * Empty, read-only probe store that ProbeSourceFactory returns when the requested folder path is
 * blank or does not exist. Lookups answer false, an empty sequence or a failed try, and most write
 * operations throw NotSupportedException, so callers get a usable IProbeSource<T> instead of null.
 */
using System;
using System.Collections.Generic;

namespace Minoza.Model.Probe.Persistence
{
    internal class NullProbeSource<T> : IProbeSource<T> where T : class
    {
        /// <summary>
        /// Error text that TryGetByKey hands back, since no key can ever be found here.
        /// </summary>
        private const string ItemNotFoundError = "Item not found";
        /// <summary>
        /// One message shared by every write operation that throws.
        /// </summary>
        private const string ReadOnlyError = "Cannot change readonly data base.";
        /// <summary>
        /// A single empty list instance is returned by every call to GetSeries, so queries allocate
        /// nothing.
        /// </summary>
        private static readonly IEnumerable<string> EmptyStrings = new List<string>();
        /// <summary>
        /// Shared empty result for all three GetNames overloads.
        /// </summary>
        private static readonly IEnumerable<Tuple<string, string>> EmptyTuples = new List<Tuple<string, string>>();
        #region Implement IProbeSource

        public bool IsReadOnly
        {
            // Always true, which matches the write methods that throw.
            get { return true; }
        }

        public void Add(T item, bool overwrite = false)
        {
            throw new NotSupportedException(ReadOnlyError);
        }

        #region Obsolete methods
        [Obsolete]
        public bool Contains(string name)
        {
            return false;
        }

        [Obsolete]
        public bool Contains(string model, string serialNumber)
        {
            return false;
        }

        [Obsolete]
        public IEnumerable<Tuple<string, string>> GetNames()
        {
            return EmptyTuples;
        }

        [Obsolete]
        public IEnumerable<Tuple<string, string>> GetNames(IEnumerable<string> series)
        {
            return EmptyTuples;
        }

        [Obsolete]
        public IEnumerable<Tuple<string, string>> GetNames(string serie)
        {
            return EmptyTuples;
        }

        [Obsolete]
        public bool TryGetByKey(string model, string serialNumber, out T item, out string error)
        {
            // The out values are set before returning false, as the compiler requires: item is
            // null and error holds the not-found text.
            item = null;
            error = ItemNotFoundError;
            return false;
        }
        #endregion

        public bool Contains(T item, bool compareContent = false)
        {
            // Answers false even when compareContent is true, because nothing is ever stored.
            return false;
        }

        public IEnumerable<string> GetSeries()
        {
            return EmptyStrings;
        }

        public void Remove(T item)
        {
            throw new NotSupportedException(ReadOnlyError);
        }

        /// <summary>
        /// Unlike Add, this returns without throwing and stores nothing. In DataBaseAccessor,
        /// Replace calls Add(item, true), but here it silently drops the item.
        /// </summary>
        public void Replace(T item)
        {
            //do nothing
        }

        public void Update()
        {
            throw new NotSupportedException(ReadOnlyError);
        }

        public void Export(string toFolder)
        {
            throw new NotSupportedException(ReadOnlyError);
        }

        public void Import(string fromFolder, bool overwrite)
        {
            throw new NotSupportedException(ReadOnlyError);
        }

        #endregion

        #region Implement IProbeSource2

        public IEnumerable<ProbeIdentifier> GetIdentifiers()
        {
            throw new NotImplementedException();
        }

        public IEnumerable<ProbeIdentifier> GetIdentifiers(string serie)
        {
            throw new NotImplementedException();
        }


        public bool Contains(ProbeIdentifier identifier)
        {
            throw new NotImplementedException();
        }

        public bool TryGet(ProbeIdentifier identifier, out T item, out string error)
        {
            throw new NotImplementedException();
        }

        public void Remove(ProbeIdentifier identifier)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
