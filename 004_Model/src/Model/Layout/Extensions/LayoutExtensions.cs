/*
 * Gathers the scans of a layout into lists by kind: polyline scans for the cycle, and surface
 * scans for the cycle or for history. Each public method asks the layout for the scans of several
 * concrete scan types, in a fixed order, and appends them to one list typed by their common base
 * interface. The list keeps that order, so for example all A-scans come before all envelope scans.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Minoza.Model.Layout.Scans;

namespace Minoza.Model.Layout.Extensions
{
    internal static class LayoutExtensions
    {
        /// <summary>
        /// Gets all polyline scans rendered on screen.
        /// </summary>
        public static IEnumerable<IPolylineScan> GetCyclePolylineScans(this ILayout layout)
        {
            List<IPolylineScan> scans = new List<IPolylineScan>();

            AddVisibleScan<IAscan, IPolylineScan>(layout, scans);
            AddVisibleScan<IEnvelopeScan, IPolylineScan>(layout, scans);

            return scans;
        }

        /// <summary>
        /// Gets all surface scans rendered on screen during cycle.
        /// </summary>
        public static IEnumerable<ISurfaceScan> GetCycleSurfaceScans(this ILayout layout)
        {
            List<ISurfaceScan> scans = new List<ISurfaceScan>();

            AddVisibleScan<IFormationScan, ISurfaceScan>(layout, scans);
            AddVisibleScan<ITotalFocusingMethodEndScan, ISurfaceScan>(layout, scans);

            return scans;
        }

        /// <summary>
        /// Gets all surface scans rendered on screen during history.
        /// </summary>
        public static IEnumerable<ISurfaceScan> GetHistorySurfaceScans(this ILayout layout)
        {
            List<ISurfaceScan> scans = new List<ISurfaceScan>();

            AddVisibleScan<ICScan, ISurfaceScan>(layout, scans);
            AddVisibleScan<IBScan, ISurfaceScan>(layout, scans);
            AddVisibleScan<ITotalFocusingMethodScrollingScan, ISurfaceScan>(layout, scans);

            return scans;
        }

        /// <summary>
        /// Appends immediately, because AddRange enumerates the lazy cast sequence right away.
        /// </summary>
        private static void AddVisibleScan<TScan, TBase>(ILayout layout, List<TBase> scans)
        {
            IEnumerable<TBase> visibleScans = GetVisibleScans<TScan, TBase>(layout);
            scans.AddRange(visibleScans);
        }

        private static IEnumerable<TBase> GetVisibleScans<TScan, TBase>(ILayout layout)
        {
            // The result of GetScansOfType is cast to the non-generic IEnumerable, so each element
            // is cast to TBase at run time; an element that does not implement TBase throws
            // InvalidCastException while AddRange enumerates.
            return ((IEnumerable)layout.GetScansOfType<TScan>()).Cast<TBase>();
        }
    }
}
