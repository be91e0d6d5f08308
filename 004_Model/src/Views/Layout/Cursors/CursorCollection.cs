/*
 * Observable list of internal cursors, also exposed as a read-only list of ICursor. MoveAllAt sets
 * every writable cursor of a given usage to the X or Y of a point, depending on its line
 * orientation. While the cursors move, playback cursor-change events are disabled; afterwards they
 * are enabled again, and Start or Stop moves trigger a replay of the minimum-thickness readings.
 */
namespace Minoza.Model.Layout.Cursors
{
    using System.Collections;
    using System.Collections.Generic;
    using BaseUtil.Net.Collections;
    using JetBrains.Annotations;
    using BaseUtil.Net.Lock;
    using Model.Data;
    using Playback;
    using System.Linq;
    using System.Windows;

    internal class CursorCollection : LocalObservableList<IInternalCursor>, IObservableReadOnlyList<ICursor>
    {
        private readonly IPlaybackCommandManager _playbackCommandManager;

        ICursor IReadOnlyList<ICursor>.this[int index] => this[index];

        int IReadOnlyCollection<ICursor>.Count => Count;

        /// <summary>
        /// The playback manager may be null; cursors then still move, but no events are suspended
        /// and nothing is replayed.
        /// </summary>
        public CursorCollection(IPlaybackCommandManager playbackCommandManager) : base(null)
        {
            _playbackCommandManager = playbackCommandManager;
        }

        [UsedImplicitly]
        public void MoveAllAt(CursorUsage usage, Point pointPosition)
        {
            // Skips cursors whose value is read-only.
            var correctCursors = FindAll(usage, false);
            _playbackCommandManager?.DisableCursorChangesEvent();
            // The early return leaves events untouched only when there is no manager, so a
            // manager's events are always enabled again after the move.
            MoveAllAt(correctCursors, pointPosition);
            if (_playbackCommandManager == null)
            {
                return;
            }

            _playbackCommandManager.EnableCursorChangesEvent();
            if (usage == CursorUsage.Start || usage == CursorUsage.Stop)
            {
                _playbackCommandManager.PlayAllWithMinimumThicknessReadings();
            }
        }

        public IEnumerable<ICursor> FindAll(CursorUsage usage)
        {
            // Unlike the private overload, this one also returns read-only cursors.
            return ((IEnumerable<ICursor>)this).Where(cursor => cursor.Usage == usage);
        }

        private IEnumerable<ICursor> FindAll(CursorUsage usage, bool isReadOnly)
        {
            return ((IEnumerable<ICursor>)this).Where(cursor => cursor.Usage == usage && cursor.Value.IsReadOnly == isReadOnly);
        }

        private static void MoveAllAt([NotNull] IEnumerable<ICursor> cursors, Point pointPosition)
        {
            foreach (var cursor in cursors)
            {
                MoveAt(cursor, pointPosition);
            }
        }

        private static void MoveAt(ICursor cursor, Point pointPosition)
        {
            var position = ChoosePosition(cursor.LineOrientation, pointPosition);
            cursor.Value.Value = position;
        }

        private static double ChoosePosition(Orientation cursorOrientation, Point pointPosition)
        {
            // A horizontal line cursor takes the point's Y; any other orientation takes X.
            return cursorOrientation != Orientation.Horizontal ? pointPosition.X : pointPosition.Y;
        }

        IEnumerator<ICursor> IEnumerable<ICursor>.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
