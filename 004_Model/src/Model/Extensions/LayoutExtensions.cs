/*
 * Reports which kinds of scan a layout holds: one check looks for ICScan,
 * ITotalFocusingMethodScrollingScan or IBScan, the other for IAscan, IFormationScan, EnvelopeScan
 * or ITotalFocusingMethodEndScan.
 */
using System.Linq;
using Minoza.Model.Layout;
using Minoza.Model.Layout.Scans;

namespace Minoza.Model.Extensions
{
    internal static class LayoutExtensions
    {
        public static bool ContainsBufferScans(this ILayout layout)
        {
            // The || chain stops at the first scan type found, so later types are not queried once
            // one matches.
            return layout.GetScansOfType<ICScan>().Any() ||
                   layout.GetScansOfType<ITotalFocusingMethodScrollingScan>().Any() ||
                   layout.GetScansOfType<IBScan>().Any();
        }

        public static bool ContainsCycleScans(this ILayout layout)
        {
            return layout.GetScansOfType<IAscan>().Any() ||
                   layout.GetScansOfType<IFormationScan>().Any() ||
                   layout.GetScansOfType<EnvelopeScan>().Any() ||
                   layout.GetScansOfType<ITotalFocusingMethodEndScan>().Any();
        }
    }
}
