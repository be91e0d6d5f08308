/*
 * Groups a scan graphic's rotation angle with its list of axis configurations, created empty and
 * filled in place.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Minoza.Model.Layout.Disposition.Configuration
{
    [SuppressMessage("ReSharper", "CollectionNeverQueried.Global")]
    internal class LayoutScanGraphicConfiguration
    {
        public double RotationAngle { get; set; }
        public IList<LayoutAxisConfiguration> AxesConfiguration { get; } = new List<LayoutAxisConfiguration>();
    }
}
