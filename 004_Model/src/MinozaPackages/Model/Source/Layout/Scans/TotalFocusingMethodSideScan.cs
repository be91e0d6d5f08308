/*
 * A scrolling TFM scan that shows a side projection. The vertical axis is depth for the Deepest
 * projection and the height reference axis for the other allowed projections; the End projection
 * is rejected when the scan is built. BindAxes picks the vertical axis and binds the depth display
 * axis to the group's computation zone, starting at the depth minimum and spanning maximum minus
 * minimum. Objects created for a configuration, such as the range values and cursor position
 * pairs, are collected so they are disposed together with the scan.
 */
using System;
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Diagnostic;
using Minoza.Model.Data;
using Minoza.Model.Layout.Axes;
using Minoza.Model.Layout.Factories;
using Minoza.Model.Position;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.TotalFocusingMethod;
using Minoza.Model.UltrasoundTechnology.Zoom;


namespace Minoza.Model.Layout.Scans
{
    internal sealed class TotalFocusingMethodSideScan : TotalFocusingMethodScrollingScan
    {
        /// <summary>
        /// Holds objects created while binding axes and choosing cursors; they are disposed only
        /// when the scan is disposed.
        /// </summary>
        private readonly DisposableComposite _configurationBoundDisposables = new DisposableComposite();

        public TotalFocusingMethodSideScan(
            IDisplayAxisFactory displayAxisFactory,
            ICursorFactory cursorFactory,
            TotalFocusingMethodProjectionType projectionType,
            IZoomCommand zoomCommand
            )
            : base(displayAxisFactory, cursorFactory, projectionType, zoomCommand)
        {
            if (projectionType == TotalFocusingMethodProjectionType.End)
            {
                throw new InvalidOperationException("Use TotalFocusingMethodEndScan for end/unbuffered projection.");
            }

            // Derived from ProjectionType, which the base constructor set from the argument.
            VerticalAxisType = GetVerticalAxisTypeFromProjection(ProjectionType);
        }

        protected override void BindAxes()
        {
            IInternalDisplayAxis referenceDisplayAxis;
            // TryGetValue leaves the axis null when the type is missing, and the null-conditional
            // then gives a null reference axis.
            DisplayAxes.InternalDataAxes.TryGetValue(VerticalAxisType, out referenceDisplayAxis);
            IInternalAxis referenceAxis = referenceDisplayAxis?.InternalReferenceAxis;

            IInternalDisplayAxis depthDisplayAxis;
            DisplayAxes.InternalDataAxes.TryGetValue(AxisType.Depth, out depthDisplayAxis);
            IInternalAxis depthAxis = depthDisplayAxis?.InternalReferenceAxis;
            VerticalAxis = ProjectionType == TotalFocusingMethodProjectionType.Deepest ? depthAxis : referenceAxis;
            SetDepthAxisBounds();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _configurationBoundDisposables.Dispose();
            }

            base.Dispose(disposing);
        }

        private void SetDepthAxisBounds()
        {
            // Unlike the lookups in BindAxes, the indexer throws KeyNotFoundException if there is
            // no depth axis.
            IInternalDisplayAxis depthAxis = DisplayAxes.InternalDataAxes[AxisType.Depth];
            IComputationZone computationZone = GetComputationZone();
            // The range is a snapshot of maximum minus minimum taken at bind time, for example 45
            // − 5 = 40 in the depth minimum's unit, with its bounds left open.
            var depthMaximum = ValueBuilderPool.Instance
                .GetBoundedValueBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging, "SetDepthAxisBounds")
                .SetUnlimitedResolution()
                .SetDelegatedBoundary(() => double.MinValue, () => double.MaxValue)
                .SetValue(computationZone.DepthMaximum.Value - computationZone.DepthMinimum.Value)
                .SetUnitType(computationZone.DepthMinimum.Unit)
                .BuildResult();

            var depthRange = PropertyBuilderPool.Instance
                .GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging, "SetDepthAxisBounds")
                .SetSourceValue(depthMaximum)
                .BuildResult();

            // Registered so that both are disposed with the scan.
            _configurationBoundDisposables.Add(depthRange);
            _configurationBoundDisposables.Add(depthMaximum);

            depthAxis.InternalReferenceAxis.BindAll(computationZone.DepthMinimum, depthRange);
        }

        private IComputationZone GetComputationZone()
        {
            var totalFocusingMethodSetting = Group.FormationSettings.TotalFocusingMethod.Value;
            IComputationZone computationZone = totalFocusingMethodSetting?.ComputationZone;
            return computationZone;
        }

        private static AxisType GetVerticalAxisTypeFromProjection(TotalFocusingMethodProjectionType type)
        {
            // Only Deepest maps to depth; every other projection uses Height.
            return type == TotalFocusingMethodProjectionType.Deepest
                ? AxisType.Depth
                : AxisType.Height;
        }

        protected override void ChooseCursorSources(AxisType axisType, out INumericProperty<double> reference, out INumericProperty<double> measure)
        {
            IPositionPairWithDelta pair;
            switch (axisType)
            {
                // Depth and height cursors both take their positions from the ultrasound axis
                // pair, which is kept for disposal; any other axis type throws.
                case AxisType.Depth:
                case AxisType.Height:
                    pair = CurrentScanConfiguration.CreateCursorPositionPair(AxisType.Ultrasound);
                    _configurationBoundDisposables.Add(pair);
                    reference = pair.Reference;
                    measure = pair.Measure;
                    break;
                default:
                    throw new ArgumentException("axisType");
            }
        }
    }
}
