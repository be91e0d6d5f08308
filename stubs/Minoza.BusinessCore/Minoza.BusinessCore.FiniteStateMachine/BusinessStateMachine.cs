// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using Minoza.BusinessCore.Engine;
using State = Minoza.Model.State;

namespace Minoza.BusinessCore.FiniteStateMachine
{
    /// <summary>
    /// The engine's state machine: it starts in the setup state with a new business core, and on each transition
    /// tells it is changing, gives the business core its new state (the data pipeline runs in acquisition, the data can
    /// be played back in analysis) and tells it changed.
    /// </summary>
    public sealed class BusinessStateMachine : IBusinessStateMachine
    {
        private readonly BusinessCoreEngine _businessCore;

        /// <summary>
        /// Creates the state machine with a new business core, in the setup state.
        /// </summary>
        public BusinessStateMachine()
            : this(new BusinessCoreEngine())
        {
        }

        /// <summary>
        /// Creates the state machine of a business core, in the state of the business core.
        /// </summary>
        public BusinessStateMachine(BusinessCoreEngine businessCore)
        {
            _businessCore = businessCore ?? throw new ArgumentNullException(nameof(businessCore));
        }

        /// <inheritdoc />
        public event EventHandler<State> StateChanging;

        /// <inheritdoc />
        public event EventHandler<State> StateChanged;

        /// <inheritdoc />
        public State CurrentState => _businessCore.CurrentState;

        /// <inheritdoc />
        public IBusinessCore BusinessCore => _businessCore;

        /// <inheritdoc />
        public void GoToSetup()
        {
            GoTo(State.Setup);
        }

        /// <inheritdoc />
        public void GoToCalibration()
        {
            GoTo(State.Calibration);
        }

        /// <inheritdoc />
        public void GoToAnalysis()
        {
            GoTo(State.Analysis);
        }

        /// <inheritdoc />
        public void ResumeAcquisition()
        {
            GoTo(State.Acquisition);
        }

        private void GoTo(State state)
        {
            StateChanging?.Invoke(this, state);
            bool acquiring = state == State.Acquisition || state == State.Calibration;
            _businessCore.UpdateAcquisition(state == State.Analysis);
            if (acquiring)
            {
                _businessCore.DataPipeline.Activate();
            }
            else
            {
                _businessCore.DataPipeline.Deactivate();
            }

            _businessCore.CurrentState = state;
            StateChanged?.Invoke(this, state);
        }
    }
}
