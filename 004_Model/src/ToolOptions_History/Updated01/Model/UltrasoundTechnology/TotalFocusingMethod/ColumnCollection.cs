/*
 * Keeps an observable list of columns that mirrors the business contexts, ordered by ID, together
 * with a selector over that list. Whenever the business collection changes, every column is
 * disposed and the list is rebuilt from scratch. The previous selection is then restored by ID.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore;
using Minoza.Model.Playback;

namespace Minoza.Model.UltrasoundTechnology.TotalFocusingMethod
{
    internal sealed class ColumnCollection : LocalObservableList<IColumn>, IColumnCollection
    {
        #region Fields
        private readonly ITotalFocusingMethodContextCollection _businessCollection;
        private readonly ColumnSelector _columnSelector;
        #endregion

        #region Constructors
        public ColumnCollection(ITotalFocusingMethodContextCollection businessContexts,
                                IPlaybackCommandManager playbackCommandManager,
                                INotificationLock notificationLock = null) : base(notificationLock)
        {
            _businessCollection = businessContexts;
            // The list is filled before the selector is created, because the selector receives
            // this list. Subscribing last means a business change cannot trigger a rebuild, which
            // reads ColumnSelector, before the selector exists.
            Swap(_businessCollection.Values.OrderBy(c => c.ID).Select(CreateColumn));
            _columnSelector = new ColumnSelector(this) { PlaybackCommandManager = playbackCommandManager };
            _businessCollection.CollectionChanged += BusinessCollectionChanged;
        }
        #endregion

        #region IColumnCollection
        public IColumnSelector ColumnSelector => _columnSelector;
        #endregion

        #region ObservableRegistryBase
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribe first so a late business change cannot rebuild the columns while
                // they are being disposed.
                _businessCollection.CollectionChanged -= BusinessCollectionChanged;
                DisposeColumns();
                _columnSelector?.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Private Methods
        private void DisposeColumns()
        {
            using (var enu = GetEnumerator())
            {
                while (enu.MoveNext())
                {
                    (enu.Current as IDisposable)?.Dispose();
                }
            }
        }

        private void BusinessCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change, even one that touches a single context, rebuilds the whole list.
            // Example: with column 3 selected and new IDs 1, 2 and 3, column 3 is selected again.
            // With new IDs 1 and 2, or with no prior selection (a null ID matches no column), the
            // first column, ID 1, is chosen. This fallback needs at least one context.
            var selectedID = ColumnSelector.Column.Value?.ID;
            DisposeColumns();
            Swap(_businessCollection.Values.OrderBy(c => c.ID).Select(CreateColumn));
            ColumnSelector.Column.Value = this.FirstOrDefault(column => column.ID == selectedID) ?? this.First();
        }
        #endregion

        #region Static Methods
        private static IColumn CreateColumn(ITotalFocusingMethodContext businessContext)
        {
            return new Column(businessContext);
        }
        #endregion
    }
}
