namespace Minoza.Model.Position.Boundary
{
    using BaseUtil.Net.Data;

    using Minoza.BusinessCore.FiniteStateMachine;
    using Minoza.Model.UltrasoundTechnology;

    /// <summary>
    /// Defines the <see cref="AxisBoundaryAndResolutionFactory" />
    /// </summary>
    internal class AxisBoundaryAndResolutionFactory : IAxisBoundaryAndResolutionFactory
    {
        /// <summary>
        /// Defines the _stateMachine
        /// </summary>
        private readonly IBusinessStateMachine _stateMachine;

        /// <summary>
        /// Defines the _mergedDataAreaAxis
        /// </summary>
        private readonly IReadOnlyDiscreteAxis _mergedDataAreaAxis;

        /// <summary>
        /// Defines the _formationNotifier
        /// </summary>
        private readonly IInternalFormationNotifier _formationNotifier;

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="AxisBoundaryAndResolutionFactory"/>.
        /// </summary>
        /// <param name="stateMachine">The stateMachine<see cref="IBusinessStateMachine"/></param>
        /// <param name="mergedDataAreaAxis">The mergedDataAreaAxis<see cref="IReadOnlyDiscreteAxis"/></param>
        /// <param name="formationNotifier">The formationNotifier<see cref="IInternalFormationNotifier"/></param>
        internal AxisBoundaryAndResolutionFactory(
            IBusinessStateMachine stateMachine,
            IReadOnlyDiscreteAxis mergedDataAreaAxis,
            IInternalFormationNotifier formationNotifier)
        {
            // Nothing is checked here. A null axis is rejected only when CreateForScanAxis builds
            // the data-area instance.
            this._stateMachine = stateMachine;
            this._mergedDataAreaAxis = mergedDataAreaAxis;
            this._formationNotifier = formationNotifier;
        }

        /// <summary>
        /// This method creates the bounded value for a scan axis position.
        /// </summary>
        public IAxisBoundaryAndResolution CreateForScanAxis()
        {
            // Each call returns a new instance that subscribes to the state machine and to the
            // axis. Instances are not shared between callers.
            return new DataAreaBoundaryAndResolution(this._stateMachine, this._mergedDataAreaAxis);
        }

        /// <summary>
        /// This method creates the index axis position for a scan axis position.
        /// </summary>
        public IAxisBoundaryAndResolution CreateForVolumetricIndexAxis()
        {
            // Each call returns a new instance that subscribes to the formation notifier. It stays
            // attached until that instance is disposed.
            return new CurrentGroupColumnBoundaryAndResolution(this._formationNotifier);
        }
    }
}
