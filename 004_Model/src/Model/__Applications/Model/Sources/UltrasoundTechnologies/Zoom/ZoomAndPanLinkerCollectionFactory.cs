/*
 * Builds a zoom-and-pan linker collection with one linker for each axis type in AxisTypesToLink.
 * Each linker wraps its own new ZoomPanLinker, so two listed axis types would never share one.
 */
using Minoza.Model.Data;

namespace Minoza.Model.UltrasoundTechnology.Zoom
{
    internal static class ZoomAndPanLinkerCollectionFactory
    {
        /// <summary>
        /// Once the collection is passed to ZoomPanProvider.SetLinkers, an identifier with a listed
        /// axis type resolves to that linker's LinkedZoomPan in every group, unless an external
        /// Scan or Index zoom is checked first.
        /// </summary>
        private static readonly AxisType[] AxisTypesToLink =
        {
            AxisType.Time
        };

        public static IZoomAndPanLinkerCollection Create()
        {
            var collection = new ZoomAndPanLinkerCollection();

            foreach (AxisType axisType in AxisTypesToLink)
            {
                IAxisTypeZoomAndPanLinker linker = CreateAxisTypeLinker(axisType);
                collection.AddLinker(axisType, linker);
            }

            return collection;
        }

        private static IAxisTypeZoomAndPanLinker CreateAxisTypeLinker(AxisType axisType)
        {
            var zoomPanLinker = new ZoomPanLinker();
            return new AxisTypeZoomAndPanLinker(axisType, zoomPanLinker);
        }
    }
}
