/*
 * Presents a read-only list of one type as a list of another by running a converter on each item
 * as it is read. Nothing is cached, so each index access or enumeration step calls the converter
 * again and reflects the current source item. Both the source and the converter can be replaced
 * after construction. The nested enumerator wraps the source's own enumerator and converts Current
 * on demand.
 */
using BaseUtil.Net.Extensions;
using System;
using System.Collections.Generic;

namespace Minoza.Model.Tool
{
    internal class ConvertibleReadonlyList<TSource, TDestination> : IReadOnlyList<TDestination>
    {
        internal class ConvertibleEnumerator : IEnumerator<TDestination>
        {
            private Func<TSource, TDestination> _converter;
            private IEnumerator<TSource> _sourceEnumerator;

            /// <summary>
            /// Converts on each read, so reading Current twice calls the converter twice.
            /// </summary>
            public TDestination Current => _converter.Invoke(_sourceEnumerator.Current);

            object System.Collections.IEnumerator.Current => Current;

            public void Initialize(IEnumerable<TSource> sourceEnumerable)
            {
                _sourceEnumerator = sourceEnumerable.GetEnumerator();
            }

            public void Initialize(Func<TSource, TDestination> converter)
            {
                _converter = converter;
            }

            #region IDisposable Support

            public void Dispose()
            {
                _sourceEnumerator?.Dispose();
                _sourceEnumerator = null;
            }

            #endregion

            #region IEnumerator Support

            public bool MoveNext()
            {
                return _sourceEnumerator.MoveNext();
            }

            public void Reset()
            {
                _sourceEnumerator.Reset();
            }

            #endregion
        }

        private IReadOnlyList<TSource> _source;
        private Func<TSource, TDestination> _converter;

        /// <summary>
        /// This constructor leaves the source unset, so UpdateSource must run before indexing,
        /// Count or enumeration.
        /// </summary>
        public ConvertibleReadonlyList(Func<TSource, TDestination> converter)
        {
            converter.ThrowIfNull(nameof(converter));
            _converter = converter;
        }

        public ConvertibleReadonlyList(IReadOnlyList<TSource> source, Func<TSource, TDestination> converter)
            : this(converter)
        {
            UpdateSource(source);
        }

        #region Public Update

        /// <summary>
        /// Takes effect on the next index access. An enumerator that was already created keeps the
        /// converter it was given.
        /// </summary>
        public void UpdateConverter(Func<TSource, TDestination> converter)
        {
            _converter = converter;
        }

        /// <summary>
        /// Enumerators that were already created go on walking the previous source, since each
        /// holds that source's own enumerator.
        /// </summary>
        public void UpdateSource(IReadOnlyList<TSource> source)
        {
            source.ThrowIfNull(nameof(source));
            _source = source;
        }

        #endregion

        #region IReadOnlyList Support

        public TDestination this[int index] => _converter.Invoke(_source[index]);

        public int Count => _source.Count;

        #endregion

        #region IEnumerable Support

        /// <summary>
        /// The enumerator gets its own references to the current converter and source, so later
        /// updates do not reach it.
        /// </summary>
        public IEnumerator<TDestination> GetEnumerator()
        {
            var enumerator = new ConvertibleEnumerator();
            enumerator.Initialize(_converter);
            enumerator.Initialize(_source);
            return enumerator;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
