/*
 * Adapts a business positioning provider, which works in micrometres with index and depth
 * coordinates, to the model layer's two-dimensional segments and axes in the current distance
 * unit. Four axes are rebuilt from the business provider's volumetric axes on construction and
 * whenever the business formation or the unit system changes: two in the model unit and two left
 * in micrometres. Context and gate positions are read from the business provider, and both ends of
 * each segment are converted into the model unit. The closest-context lookup does the reverse,
 * turning a ratio on the model axes into micrometres. Dispose detaches both event subscriptions
 * and disposes the axes.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Data;
using Minoza.Model.Layout;
using Minoza.Model.Layout.Axes;
using Minoza.Model.Tool;

namespace Minoza.Model.UltrasoundTechnology
{
    internal sealed class VolumeCorrectedBeamFormationPositioningProvider : IBeamFormationPositioningProvider,
                                                                            IContextGatePositioningProvider
    {
        /// <summary>
        /// Every value exchanged with the business provider is in this unit, so each conversion
        /// here has it on one side.
        /// </summary>
        private const BaseUtil.Net.Unit.UnitType BusinessDistanceUnit = BaseUtil.Net.Unit.UnitType.Micrometer;

        private readonly IVolumeCorrectedBeamFormationPositioningProvider _businessPositioningProvider;

        /// <summary>
        /// Read again on each use rather than cached, so conversions follow a switch of unit system
        /// at once.
        /// </summary>
        private static BaseUtil.Net.Unit.UnitType ModelDistanceUnit
        {
            get { return Units.Instance.DistanceUnitType.Value; }
        }

        public event EventHandler FormationChanged;

        public IAxis HorizontalAxis
        {
            get { return _horizontalAxis; }
        }

        public IAxis VerticalAxis
        {
            get { return _verticalAxis; }
        }

        public IAxis HorizontalAxisInMetricUnit
        {
            get { return _horizontalAxisInMetricUnit; }
        }

        public IAxis VerticalAxisInMetricUnit
        {
            get { return _verticalAxisInMetricUnit; }
        }

        /// <summary>
        /// Created with the unit current at construction; UpdateAxes later calls SetUnit so the
        /// unit follows any change. The two metric axes keep micrometres and take business values
        /// unconverted.
        /// </summary>
        private readonly Axis _horizontalAxis = new Axis(Data.AxisType.LinearSec, Units.Instance.DistanceUnitType.Value);
        private readonly Axis _verticalAxis = new Axis(Data.AxisType.LinearPrimary, Units.Instance.DistanceUnitType.Value);
        private readonly Axis _horizontalAxisInMetricUnit = new Axis(Data.AxisType.LinearQuaternary, BusinessDistanceUnit);
        private readonly Axis _verticalAxisInMetricUnit = new Axis(Data.AxisType.LinearTertiary, BusinessDistanceUnit);

        public VolumeCorrectedBeamFormationPositioningProvider(
            IVolumeCorrectedBeamFormationPositioningProvider businessPositioningProvider)
        {
            if (businessPositioningProvider == null)
            {
                throw new ArgumentNullException("businessPositioningProvider");
            }

            _businessPositioningProvider = businessPositioningProvider;
            // Axes are filled before the handlers are attached, so they hold valid values before
            // any change event can arrive.
            UpdateAxes();

            _businessPositioningProvider.FormationChanged += HandleFormationChange;
            // The singleton's event keeps a reference to this instance until Dispose removes the
            // handler.
            Units.Instance.CurrentUnitSystem.PropertyChanged += HandleUnitSystemChange;
        }

        public IReadOnlyList<TwoDimensionalSegment> GetContextPositions(int contextId)
        {
            // Each business segment becomes one converted segment in a new list, in the order the
            // business provider returns them.
            return new List<TwoDimensionalSegment>(from position in _businessPositioningProvider.GetContextPositions(contextId)
                                                   select ConvertContextPosition(position));
        }

        public IReadOnlyList<TwoDimensionalSegment> GetContextGatePositions(int contextId, int gateId)
        {
            return new List<TwoDimensionalSegment>(from position in _businessPositioningProvider.GetContextGatePositions(contextId, gateId)
                                                   select ConvertContextPosition(position));
        }

        /// <summary>
        /// The ratio is a fraction along each model axis. For example, start 10 and range 40 with X
        /// = 0.25 gives 10 + 0.25 × 40 = 20, which is then converted to micrometres. Ratios outside
        /// 0 to 1 are not clamped and give points beyond the axis.
        /// </summary>
        public int GetClosestContext(TwoDimensionalPoint pointRatio)
        {
            float index = (float)(this.HorizontalAxis.Start.Value + (pointRatio.X * this.HorizontalAxis.Range.Value));
            float depth = (float)(this.VerticalAxis.Start.Value + (pointRatio.Y * this.VerticalAxis.Range.Value));

            return _businessPositioningProvider.GetClosestContext(new VolumePosition
            {
                Index = BaseUtil.Net.Unit.UnitUtils.Convert(index, ModelDistanceUnit, BusinessDistanceUnit),
                Depth = BaseUtil.Net.Unit.UnitUtils.Convert(depth, ModelDistanceUnit, BusinessDistanceUnit)
            });
        }

        public void Dispose()
        {
            // Handlers are removed before the axes are disposed, so no late event can update a
            // disposed axis.
            _businessPositioningProvider.FormationChanged -= HandleFormationChange;
            Units.Instance.CurrentUnitSystem.PropertyChanged -= HandleUnitSystemChange;

            _horizontalAxis.Dispose();
            _verticalAxis.Dispose();
            _horizontalAxisInMetricUnit.Dispose();
            _verticalAxisInMetricUnit.Dispose();
        }

        private void UpdateAxes()
        {
            UpdateHorizontalAxis();
            UpdateVerticalAxis();
        }

        private void UpdateHorizontalAxis()
        {
            // Values are set in the model unit first, and then the axis unit is set to match them.
            _horizontalAxis.Start.Value = BaseUtil.Net.Unit.UnitUtils.Convert(_businessPositioningProvider.VolumetricIndexAxis.Start, BusinessDistanceUnit, ModelDistanceUnit);
            _horizontalAxis.Range.Value = BaseUtil.Net.Unit.UnitUtils.Convert(_businessPositioningProvider.VolumetricIndexAxis.Range, BusinessDistanceUnit, ModelDistanceUnit);

            _horizontalAxis.SetUnit(ModelDistanceUnit);

            // The metric copy takes the business values unchanged, since they are already in
            // micrometres.
            _horizontalAxisInMetricUnit.Start.Value = _businessPositioningProvider.VolumetricIndexAxis.Start;
            _horizontalAxisInMetricUnit.Range.Value = _businessPositioningProvider.VolumetricIndexAxis.Range;
        }

        private void UpdateVerticalAxis()
        {
            _verticalAxis.Start.Value = BaseUtil.Net.Unit.UnitUtils.Convert(_businessPositioningProvider.VolumetricDepthAxis.Start, BusinessDistanceUnit, ModelDistanceUnit);
            _verticalAxis.Range.Value = BaseUtil.Net.Unit.UnitUtils.Convert(_businessPositioningProvider.VolumetricDepthAxis.Range, BusinessDistanceUnit, ModelDistanceUnit);

            _verticalAxis.SetUnit(ModelDistanceUnit);

            _verticalAxisInMetricUnit.Start.Value = _businessPositioningProvider.VolumetricDepthAxis.Start;
            _verticalAxisInMetricUnit.Range.Value = _businessPositioningProvider.VolumetricDepthAxis.Range;
        }

        private void HandleFormationChange(object sender, EventArgs e)
        {
            // The axes are refreshed before the event is forwarded, so listeners reading the axes
            // see the new formation. The original event args are passed on with this instance as
            // sender.
            UpdateAxes();

            FormationChanged?.Invoke(this, e);
        }

        private void HandleUnitSystemChange(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on the unit system causes a full rebuild, whatever its name.
            // FormationChanged is not raised here.
            UpdateAxes();
        }

        /// <summary>
        /// Index maps to X and Depth maps to Y, in line with the horizontal and vertical axes.
        /// </summary>
        private TwoDimensionalSegment ConvertContextPosition(IPositionAccessor<VolumePosition> position)
        {
            return new TwoDimensionalSegment
            {
                Start = new TwoDimensionalPoint
                {
                    X = BaseUtil.Net.Unit.UnitUtils.Convert(position.Start.Index, BusinessDistanceUnit, ModelDistanceUnit),
                    Y = BaseUtil.Net.Unit.UnitUtils.Convert(position.Start.Depth, BusinessDistanceUnit, ModelDistanceUnit)
                },

                End = new TwoDimensionalPoint
                {
                    X = BaseUtil.Net.Unit.UnitUtils.Convert(position.End.Index, BusinessDistanceUnit, ModelDistanceUnit),
                    Y = BaseUtil.Net.Unit.UnitUtils.Convert(position.End.Depth, BusinessDistanceUnit, ModelDistanceUnit)
                }
            };
        }
    }
}
