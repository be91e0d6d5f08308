/*
 * Holds one axis's layout settings: its type, orientation, direction, unit, ruler and gate
 * indicator flags, plus a zoom object and a cursor list. Both of those are created once with the
 * object and replaced by no setter.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using BaseUtil.Net.Unit;
using Minoza.Model.Data;

namespace Minoza.Model.Layout.Disposition.Configuration
{
    [SuppressMessage("ReSharper", "CollectionNeverQueried.Global")]
    [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
    internal class LayoutAxisConfiguration
    {
        public AxisType Type { get; set; }
        public Orientation AxisOrientation { get; set; }
        public Direction Direction { get; set; }
        public UnitType Unit { get; set; }
        public bool ShowRuler { get; set; }
        public bool ShowGateIndicators { get; set; }
        /// <summary>
        /// Callers change the zoom and cursors in place, because the properties have getters only.
        /// </summary>
        public LayoutZoom Zoom { get; } = new LayoutZoom();
        public IList<LayoutCursor> Cursors { get; } = new List<LayoutCursor>();
    }
}
