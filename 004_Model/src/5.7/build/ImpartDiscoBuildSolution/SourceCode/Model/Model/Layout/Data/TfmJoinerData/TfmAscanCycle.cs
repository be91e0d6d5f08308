/*
 * Turns a volumetric polyline into a single line-through two-dimensional data set at key 0. Depth
 * is the x axis and amplitude the y axis. Update rewrites amplitudes on every call but rebuilds
 * the depth positions only when the point count or the depth axis changes, comparing against the
 * axis kept from the last rebuild.
 */
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Data;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.Data;

namespace Minoza.Model.Layout.Data
{
    internal class TfmAscanCycle : ITwoDimensionalCycle
    {
        private readonly TwoDimensionalDataSet _dataset;
        private IReadOnlyAxis _cachedSourceDepthAxis;
        public IReadOnlyDictionary<int, ITwoDimensionalDataSet> DataSets { get; }

        public TfmAscanCycle(IVolumetricPolylineData source,
                             Color color)
        {
            // The axis starts and ranges come from the first source only; Update replaces values
            // but never these bounds.
            _dataset = new TwoDimensionalDataSet((int)TwoDimensionalDataSetType.LineThrough,
                                                 color,
                                                 (float)source.DepthAxis.Start,
                                                 (float)source.DepthAxis.Range,
                                                 (float)source.AmplitudeAxis.Start,
                                                 (float)source.AmplitudeAxis.Range, 1f);

            // The x values are the depth of each source position, in source order.
            _dataset.UpdateXValues(source.Positions.Select(p => p.Depth).ToList());
            DataSets = new Dictionary<int, ITwoDimensionalDataSet>
                       {
                           { 0, _dataset }
                       };

            // Kept so NeedToUpdatePositions can detect a changed depth axis.
            _cachedSourceDepthAxis = source.DepthAxis;
        }

        /// <summary>
        /// Example: two successive sources with 512 points and equal depth axes update only the y
        /// values. A source with 600 points, or with a different axis, also rebuilds the x values
        /// first.
        /// </summary>
        public void Update(IVolumetricPolylineData source)
        {
            if(NeedToUpdatePositions(source))
            {
                _cachedSourceDepthAxis = source.DepthAxis;
                _dataset.UpdateXValues(source.Positions.Select(p => p.Depth).ToList());
            }

            _dataset.UpdateYValues(source.Amplitudes);
        }

        private bool NeedToUpdatePositions(IVolumetricPolylineData source)
        {
            // The depth axis comparison uses Equals, so it depends on that type's equality rather
            // than on reference identity.
            return source.PointCount != _dataset.PointCount || !source.DepthAxis.Equals(_cachedSourceDepthAxis);
        }
    }
}
