namespace Minoza.Model.Position.Boundary
{
    using BaseUtil.Net.Data;
    using BaseUtil.Net.Extensions;
    using BaseUtil.Net.Math;
    using BaseUtil.Net.Value;

    using Minoza.BusinessCore.FiniteStateMachine;
    using Minoza.Model;

    /// <summary>
    /// Defines the <see cref="DataAreaBoundaryAndResolution" />
    /// </summary>
    internal class DataAreaBoundaryAndResolution : IAxisBoundaryAndResolution
    {
        /// <summary>
        /// Defines the _mergedDataAreaAxis
        /// </summary>
        private readonly IReadOnlyDiscreteAxis _mergedDataAreaAxis;

        /// <summary>
        /// Defines the _boundary
        /// </summary>
        private readonly FullBoundaryDelegated<double> _boundary;

        /// <summary>
        /// Defines the _resolution
        /// </summary>
        private readonly FixedResolutionDelegated<double> _resolution;

        // Cache to raise only when value has chanbged
        // Axis will change on setter but static size, resolution depending
        // on sample quantaze
        /// <summary>
        /// Defines the _startCache
        /// </summary>
        private double _startCache;

        /// <summary>
        /// Defines the _endCache
        /// </summary>
        private double _endCache;

        /// <summary>
        /// Defines the _resolutionCache
        /// </summary>
        private double _resolutionCache;

        /// <summary>
        /// Gets the Boundary
        /// </summary>
        public Boundary<double> Boundary => this._boundary;

        /// <summary>
        /// Gets the Resolution
        /// </summary>
        public Resolution<double> Resolution => this._resolution;

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="DataAreaBoundaryAndResolution"/>.
        /// </summary>
        /// <param name="stateMachine">The stateMachine<see cref="IBusinessStateMachine"/></param>
        /// <param name="mergedDataAreaAxis">The mergedDataAreaAxis<see cref="IReadOnlyDiscreteAxis"/></param>
        internal DataAreaBoundaryAndResolution(IBusinessStateMachine stateMachine, IReadOnlyDiscreteAxis mergedDataAreaAxis)
        {
            // Throws before any subscription is made. The state machine is not checked and is
            // dereferenced below.
            mergedDataAreaAxis.ThrowIfNull(nameof(mergedDataAreaAxis));
            this._mergedDataAreaAxis = mergedDataAreaAxis;

            // Caches are seeded from the axis before subscribing, so the first axis change is
            // compared with construction-time values.
            this._startCache = this._mergedDataAreaAxis.Start;
            this._endCache = this._mergedDataAreaAxis.End;
            this._resolutionCache = this._mergedDataAreaAxis.Resolution;

            // Every state change, whatever the target state, re-raises both boundary
            // notifications.
            stateMachine.StateChanging += this.OnStateChanging;

            // Bounds and step are read live from the axis on each access. The caches only decide
            // whether a change notification is raised.
            this._boundary = new FullBoundaryDelegated<double>(this.GetMinimum, this.GetMaximum);
            this._resolution = new FixedResolutionDelegated<double>(this.GetResolution);

            // Post-acquisition sample quantize could change the axis content
            mergedDataAreaAxis.Changed += this.OnAxisChanged;
        }

        /// <summary>
        /// This method is called when the axis has changed
        /// </summary>
        private void OnAxisChanged(object obj)
        {
            var start = this._mergedDataAreaAxis.Start;

            // Approximate comparison suppresses notifications for rounding noise. Start, end and
            // resolution are checked and raised independently.
            if (!Comparison.AreApproximatelyEqual(this._startCache, start))
            {
                // The cache is updated before raising, so a re-entrant axis change does not raise
                // the same change twice.
                this._startCache = start;

                this._boundary.RaiseMinimumChanged();
            }

            var end = this._mergedDataAreaAxis.End;

            if (!Comparison.AreApproximatelyEqual(this._endCache, end))
            {
                this._endCache = end;

                this._boundary.RaiseMaximumChanged();
            }

            var resolution = this._mergedDataAreaAxis.Resolution;

            if (!Comparison.AreApproximatelyEqual(this._resolutionCache, resolution))
            {
                this._resolutionCache = resolution;

                this._resolution.RaiseResolutionChanged();
            }
        }

        /// <summary>
        /// Business state has changed
        /// </summary>
        /// <param name="sender">This sender.</param>
        /// <param name="state">The state.</param>
        private void OnStateChanging(object sender, State state)
        {
            // When stopping, data area is updated, so we need to re-evaluate axis boundaries
            this._boundary.RaiseMinimumChanged();
            // Caches are not refreshed here, so the next axis change is still compared with the
            // values last seen in OnAxisChanged. Resolution is not re-raised on state changes.
            this._boundary.RaiseMaximumChanged();
        }

        /// <summary>
        /// This method returns the minimum value
        /// </summary>
        private double GetMinimum()
        {
            // Live read from the axis; no cached value is used.
            return this._mergedDataAreaAxis.Start;
        }

        /// <summary>
        /// This method returns the maximum value
        /// </summary>
        private double GetMaximum()
        {
            return this._mergedDataAreaAxis.End;
        }

        /// <summary>
        /// This method returns the resolution value
        /// </summary>
        private double GetResolution()
        {
            return this._mergedDataAreaAxis.Resolution;
        }
    }
}
