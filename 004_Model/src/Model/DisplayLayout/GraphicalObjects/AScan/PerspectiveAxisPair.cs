/*
 * Chooses which two of the scan, index and depth axis limits are shown against the view's width
 * and height, based on the current perspective. The chosen pair is wrapped in a PlanAxisPair so
 * both axes use the same data per pixel. Each perspective change disposes the previous mapping,
 * which returns its axis limits to raw values, before the new one is built. The limits objects are
 * shared across mappings and are not disposed here.
 */
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Layout;
using System;
using BaseUtil.Net.Utilities;

namespace Minoza.Model.Layout
{
    internal class PerspectiveAxisPair : IDisposable
    {
        private readonly IValueProperty<Perspective> _perspective;
        private readonly AxisNumericLimits _scanAxisNumericLimits;
        private readonly AxisNumericLimits _indexAxisNumericLimits;
        private readonly AxisNumericLimits _depthAxisNumericLimits;
        private readonly INumericProperty<int> _heightPixelLimits;
        private readonly INumericProperty<int> _widthPixelLimits;

        private PropertyChangeActionTrigger _perspectiveActionTrigger;
        private PlanAxisPair _planAxis;

        public PerspectiveAxisPair(IValueProperty<Perspective> perspective, AxisNumericLimits scanAxisNumericLimits,
            AxisNumericLimits indexAxisNumericLimits, AxisNumericLimits depthAxisNumericLimits, INumericProperty<int> heightPixelLimits, INumericProperty<int> widthPixelLimits)
        {
            _perspective = perspective;
            _perspectiveActionTrigger = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_perspective,
                OnPerspectiveChanged);

            _scanAxisNumericLimits = scanAxisNumericLimits;
            _indexAxisNumericLimits = indexAxisNumericLimits;
            _depthAxisNumericLimits = depthAxisNumericLimits;
            _heightPixelLimits = heightPixelLimits;
            _widthPixelLimits = widthPixelLimits;

            // Built immediately so a mapping exists before any perspective change arrives.
            UpdateMapping(_perspective.Value);
        }

        public void Dispose()
        {
            _planAxis?.Dispose();
            _planAxis = null;

            _perspectiveActionTrigger?.Dispose();
            _perspectiveActionTrigger = null;
        }

        private void UpdateMapping(Perspective perspective)
        {
            // Disposing first restores raw limits and unsubscribes the old pairs before new pairs
            // subscribe to the same limits objects.
            _planAxis?.Dispose();

            switch (perspective)
            {
                // Top view: index across the width, scan down the height.
                case Perspective.TopView:
                    var topViewHorizontalPair = new AxisValueAndPixelPair(_indexAxisNumericLimits, _widthPixelLimits);
                    var topViewVerticalPair = new AxisValueAndPixelPair(_scanAxisNumericLimits, _heightPixelLimits);
                    _planAxis = new PlanAxisPair(topViewHorizontalPair, topViewVerticalPair);
                    break;
                // Side view: scan across the width, depth down the height.
                case Perspective.SideView:
                    var sideViewHorizontalPair = new AxisValueAndPixelPair(_scanAxisNumericLimits, _widthPixelLimits);
                    var sideViewVerticalPair = new AxisValueAndPixelPair(_depthAxisNumericLimits, _heightPixelLimits);
                    _planAxis = new PlanAxisPair(sideViewHorizontalPair, sideViewVerticalPair);
                    break;
                // End view: index across the width, depth down the height.
                case Perspective.EndView:
                    var endViewHorizontalPair = new AxisValueAndPixelPair(_indexAxisNumericLimits, _widthPixelLimits);
                    var endViewVerticalPair = new AxisValueAndPixelPair(_depthAxisNumericLimits, _heightPixelLimits);
                    _planAxis = new PlanAxisPair(endViewHorizontalPair, endViewVerticalPair);
                    break;
                // Free view pairs nothing, so every axis keeps its raw limits.
                case Perspective.FreeView:
                    _planAxis = null;
                    break;
                default:
                    break;
            }
        }

        private void OnPerspectiveChanged(Perspective perspective)
        {
            UpdateMapping(perspective);
        }
    }
}
