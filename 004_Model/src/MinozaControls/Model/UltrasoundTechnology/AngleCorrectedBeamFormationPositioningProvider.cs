using System;
using System.Collections.Generic;
using System.ComponentModel;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.Data;
using Minoza.Model.Data;
using Minoza.Model.Layout;
using Minoza.Model.Layout.Axes;
using Minoza.Model.Tool;

namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// Provides position for ultrasound representations.
    /// </summary>
    internal sealed class AngleCorrectedBeamFormationPositioningProvider : IBeamFormationPositioningProvider, IContextGatePositioningProvider, IDisposable
	{
        #region Constants

        /// <summary>
        /// The business provider reports and takes positions in this unit. Every conversion in this
        /// class goes to or from it.
        /// </summary>
        private const UnitType BusinessDistanceUnit = UnitType.CommonMetric;

        /// <summary>
        /// Distance unit to be returned by model distance properties.
        /// </summary>
        private static UnitType ModelDistanceUnit
        {
            // This is read on every access, so conversions follow the unit system selected now,
            // not the one selected at construction.
            get { return Units.Instance.DistanceUnitType.Value; }
        }

        #endregion Constants

        #region Ctor
        /// <summary>
		/// Initializes a new instance of the <see cref="AngleCorrectedBeamFormationPositioningProvider"/> class.
		/// </summary>
		/// <param name="businessPositioningProvider">The BusinessCore positioning provider to act as data source.</param>
		public AngleCorrectedBeamFormationPositioningProvider(BusinessCore.IAngleCorrectedBeamFormationPositioningProvider businessPositioningProvider)
		{
			if (businessPositioningProvider == null)
			{
				throw new ArgumentNullException(nameof(businessPositioningProvider));
			}

			_businessPositioningProvider = businessPositioningProvider;

			// The axes are filled before any handler is attached, so they hold provider values
			// from the start. The field initializers only set their unit.
			UpdateAxes();
			_businessPositioningProvider.FormationChanged += HandleFormationChange;

			// A unit system change converts both model axes again. The metric copies are rewritten
			// with the same business values.
			Units.Instance.CurrentUnitSystem.PropertyChanged += HandleUnitSystemChange;
			// Each business axis event refreshes only its own axis pair.
			businessPositioningProvider.SurfaceAxis.Changed += OnBusinessSurfaceAxisChanged;
			businessPositioningProvider.DepthAxis.Changed += OnBusinessDepthAxisChanged;
		}
		#endregion Ctor
		#region Methods
		/// <summary>
		/// Gets the context position.
		/// </summary>
		/// <param name="contextId">The context identifier.</param>
		/// <returns>The position.</returns>
		public IReadOnlyList<TwoDimensionalSegment> GetContextPositions(int contextId)
		{
			IPositionAccessor<AngleCorrectedPosition> contextPosition = this._businessPositioningProvider.GetContextPosition(contextId);
			// The list always holds exactly one segment.
			return new List<TwoDimensionalSegment> { this.ConvertContextPosition(contextPosition) };
		}

		/// <summary>
		/// Gets the context gate position.
		/// </summary>
		/// <param name="contextId">The context identifier.</param>
		/// <param name="gateId">The gate identifier.</param>
		/// <returns>The position.</returns>
		public IReadOnlyList<TwoDimensionalSegment> GetContextGatePositions(int contextId, int gateId)
		{
			IPositionAccessor<AngleCorrectedPosition> contextGatePosition = this._businessPositioningProvider.GetContextGatePosition(contextId, gateId);
			return new List<TwoDimensionalSegment> { this.ConvertContextPosition(contextGatePosition) };
		}
		/// <summary>
		/// Gets the closest context.
		/// </summary>
		/// <param name="pointRatio">The point ratio, relative to the axes, where the closest context should be found.</param>
		/// <returns>
		/// The context identifier.
		/// </returns>
		public int GetClosestContext(TwoDimensionalPoint pointRatio)
		{
			// pointRatio is a fraction of each axis. 0 maps to Start and 1 maps to Start + Range.
			// For example, Start 10 and Range 50 with a ratio of 0.5 gives 35, in the model
			// distance unit.
			double pointX = this.HorizontalAxis.Start.Value + pointRatio.X * this.HorizontalAxis.Range.Value;
			double pointY = this.VerticalAxis.Start.Value + pointRatio.Y * this.VerticalAxis.Range.Value;

			// The axes are in the model unit, so the point is converted back to
			// BusinessDistanceUnit before the business provider is asked for the closest context.
			AngleCorrectedPosition modelUnitsPosition = new AngleCorrectedPosition
			{
				Surface = UnitUtils.Convert((float)pointX, ModelDistanceUnit, BusinessDistanceUnit),
				Depth = UnitUtils.Convert((float)pointY, ModelDistanceUnit, BusinessDistanceUnit)
			};

			return this._businessPositioningProvider.GetClosestContext(modelUnitsPosition);
		}

		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			// Handlers are detached before the axes are disposed, so a late formation or unit
			// change cannot write into a disposed axis.
			this._businessPositioningProvider.FormationChanged -= this.HandleFormationChange;
			Units.Instance.CurrentUnitSystem.PropertyChanged -= this.HandleUnitSystemChange;

			this._horizontalAxis.Dispose();
			this._verticalAxis.Dispose();

			this._horizontalAxisInMetricUnit.Dispose();
			this._verticalAxisInMetricUnit.Dispose();
		}
		#endregion
		#region private method
		/// <summary>
		/// Update axes value according to metric system.
		/// </summary>
		private void UpdateAxes()
		{
			this.UpdateHorizontalAxis();
			this.UpdateVerticalAxis();
		}

		/// <summary>
		/// Update horizontal axis value according to metric system.
		/// </summary>
		private void UpdateHorizontalAxis()
		{
			// Start and Range are converted into the current model unit before the axis is told
			// its unit.
			this._horizontalAxis.Start.Value = UnitUtils.Convert(this._businessPositioningProvider.SurfaceAxis.Start, BusinessDistanceUnit, ModelDistanceUnit);
			this._horizontalAxis.Range.Value = UnitUtils.Convert(this._businessPositioningProvider.SurfaceAxis.Range, BusinessDistanceUnit, ModelDistanceUnit);
			this._horizontalAxis.SetUnit(ModelDistanceUnit);

			// The metric axes take the business values without conversion. They were created in
			// CommonMetric, which is also BusinessDistanceUnit.
			this._horizontalAxisInMetricUnit.Start.Value = this._businessPositioningProvider.SurfaceAxis.Start;
			this._horizontalAxisInMetricUnit.Range.Value = this._businessPositioningProvider.SurfaceAxis.Range;
		}

		/// <summary>
		/// Update vertical axis value according to metric system.
		/// </summary>
		private void UpdateVerticalAxis()
		{
			this._verticalAxis.Start.Value = UnitUtils.Convert(this._businessPositioningProvider.DepthAxis.Start, BusinessDistanceUnit, ModelDistanceUnit);
			this._verticalAxis.Range.Value = UnitUtils.Convert(this._businessPositioningProvider.DepthAxis.Range, BusinessDistanceUnit, ModelDistanceUnit);
			this._verticalAxis.SetUnit(ModelDistanceUnit);

			this._verticalAxisInMetricUnit.Start.Value = this._businessPositioningProvider.DepthAxis.Start;
			this._verticalAxisInMetricUnit.Range.Value = this._businessPositioningProvider.DepthAxis.Range;
		}

		/// <summary>
		/// Handles units of measurement change.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">The event details.</param>
		private void HandleUnitSystemChange(object sender, PropertyChangedEventArgs e)
		{
			this.UpdateAxes();
		}

		/// <summary>
		/// Called when the business depth axis is changed.
		/// </summary>
		/// <param name="param">The parameter sent by the event.</param>
		private void OnBusinessDepthAxisChanged(object param)
		{
			this.UpdateVerticalAxis();
		}

		/// <summary>
		/// Called when the business surface axis is changed.
		/// </summary>
		/// <param name="param">The parameter sent by the event.</param>
		private void OnBusinessSurfaceAxisChanged(object param)
		{
			this.UpdateHorizontalAxis();
		}
		/// <summary>
		/// Handles formation change and propagate the event.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">The event details.</param>
		private void HandleFormationChange(object sender, EventArgs e)
		{
			// The axes are updated before the event is raised, so subscribers that read
			// HorizontalAxis or VerticalAxis see the new formation.
			this.UpdateAxes();

			// With no subscribers the event field is null, so it is checked before the call.
			if (FormationChanged != null)
			{
				FormationChanged(this, e);
			}
		}

		/// <summary>
		/// Converts the business context position to model context position.
		/// </summary>
		/// <param name="position">The business position to convert.</param>
		/// <returns>The model position.</returns>
		private TwoDimensionalSegment ConvertContextPosition(IPositionAccessor<AngleCorrectedPosition> position)
		{
			// The unit is read once, so all four coordinates of the segment use the same unit.
			UnitType modelUnits = Tool.Units.Instance.DistanceUnitType.Value;

			return new TwoDimensionalSegment
			{
				Start = new TwoDimensionalPoint
				{
					X = UnitUtils.Convert(position.Start.Surface, BusinessDistanceUnit, modelUnits),
					Y = UnitUtils.Convert(position.Start.Depth, BusinessDistanceUnit, modelUnits)
				},
				End = new TwoDimensionalPoint
				{
					X = UnitUtils.Convert(position.End.Surface, BusinessDistanceUnit, modelUnits),
					Y = UnitUtils.Convert(position.End.Depth, BusinessDistanceUnit, modelUnits)
				}
			};
		}
		#endregion private method
		#region Properties and Events
		/// <summary>
		/// Occurs when formation has been modified.
		/// </summary>
		public event EventHandler FormationChanged;

		/// <summary>
		/// Gets the X axis of the current formation.
		/// </summary>
		public IAxis HorizontalAxis
		{
			get { return this._horizontalAxis; }
		}

		/// <summary>
		/// Gets the Y axis of the current formation.
		/// </summary>
		public IAxis VerticalAxis
		{
			get { return this._verticalAxis; }
		}

		/// <summary>
		/// Gets the X axis of the current formation.
		/// </summary>
		public IAxis HorizontalAxisInMetricUnit
		{
			get { return this._horizontalAxisInMetricUnit; }
		}

		/// <summary>
		/// Gets the Y axis of the current formation.
		/// </summary>
		public IAxis VerticalAxisInMetricUnit
		{
			get { return this._verticalAxisInMetricUnit; }
		}

		#endregion
		/// <summary>
		/// Axis related to the horizontal projection of the sound path in the test object.
		/// </summary>
		private readonly Axis _horizontalAxis =
			new Axis(AxisType.Horizontal, Tool.Units.Instance.DistanceUnitType.Value);

		/// <summary>
		/// Axis related to the depth of the beam in the test object.
		/// </summary>
		private readonly Axis _verticalAxis =
			new Axis(AxisType.Vertical, Tool.Units.Instance.DistanceUnitType.Value);

		/// <summary>
		/// Axis related to the horizontal projection of the sound path in the test object.
		/// </summary>
		private readonly Axis _horizontalAxisInMetricUnit =
			new Axis(AxisType.Horizontal, UnitType.CommonMetric);

		/// <summary>
		/// Axis related to the depth of the beam in the test object.
		/// </summary>
		private readonly Axis _verticalAxisInMetricUnit =
			new Axis(AxisType.Vertical, UnitType.CommonMetric);

		/// <summary>
		/// The BusinessCore provider.
		/// </summary>
		private readonly BusinessCore.IAngleCorrectedBeamFormationPositioningProvider _businessPositioningProvider;
	}
}
