/*
 * Holds an observable list of contexts, filled once from a source sequence at construction, and
 * owns a context selector built over the list itself. The same selector is exposed through both
 * its interface and its concrete type, and is disposed with the collection.
 */
using System.Collections.Generic;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Lock;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Playback;

namespace Minoza.Model.UltrasoundTechnology
{
    sealed class ContextCollection : LocalObservableList<Context>, IContextCollection
    {
        #region Fields

        private readonly ContextSelector _contextSelector;
        #endregion
        #region Indexers

        /// <summary>
        /// Explicit interface indexer returns the Context at the index, so the list also serves as
        /// a read-only IContext list.
        /// </summary>
        IContext IReadOnlyList<IContext>.this[int index] => this[index];

        #endregion
        #region Properties
        public IContextSelector ContextSelector
        {
            get
            {
                return _contextSelector;
            }
        }

        public ContextSelector InternalContextSelector
        {
            get
            {
                return _contextSelector;
            }
        }

        #endregion

        #region Constructors
        public ContextCollection(IEnumerable<Context> source, IPlaybackCommandManager playbackCommandManager, IBusinessPipelineConfigurator businessPipelineConfigurator, uint groupId)
            : base((INotificationLock)null)
        {
            // Items are added first, so the list already holds every source item when it is passed
            // to the selector.
            AddRange(source);

            _contextSelector = new ContextSelector(this, false, businessPipelineConfigurator, groupId, playbackCommandManager);
        }
        #endregion

        #region Methods

        IEnumerator<IContext> IEnumerable<IContext>.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Releases the selector only when disposing is true; when it is false, nothing is
        /// released.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _contextSelector?.Dispose();
            }
        }
        #endregion
    }
}
