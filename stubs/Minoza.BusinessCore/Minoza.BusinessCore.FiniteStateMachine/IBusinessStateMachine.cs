// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using State = Minoza.Model.State;

namespace Minoza.BusinessCore.FiniteStateMachine
{
    /// <summary>
    /// The engine's state machine: its state, the transitions the model asks for and the business core it drives.
    /// </summary>
    public interface IBusinessStateMachine
    {
        /// <summary>Raised when the state is about to change, with the state to reach.</summary>
        event EventHandler<State> StateChanging;

        /// <summary>Raised when the state changed, with the state reached.</summary>
        event EventHandler<State> StateChanged;

        /// <summary>Gets the current state.</summary>
        State CurrentState { get; }

        /// <summary>Gets the business core.</summary>
        IBusinessCore BusinessCore { get; }

        /// <summary>Goes to the setup state.</summary>
        void GoToSetup();

        /// <summary>Goes to the calibration state.</summary>
        void GoToCalibration();

        /// <summary>Goes to the analysis state.</summary>
        void GoToAnalysis();

        /// <summary>Goes to the acquisition state (resumes acquiring).</summary>
        void ResumeAcquisition();
    }
}
