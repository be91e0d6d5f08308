using BaseUtil.Net.Value;

namespace Minoza.Model.UltrasoundTechnology.Gate
{
    /// <summary>
    /// Creates the model gates of a formation.
    /// </summary>
    internal interface IModelGateFactory
    {
        /// <summary>
        /// Creates the model gate of a business gate.
        /// </summary>
        Gate Create(Minoza.BusinessCore.IGate businessGate, IObservableValue<double> contextRefractedAngle, IGateSynchronizerSourceUpdater synchronizerSourceUpdater, RectificationType rectificationType, AScanSynchronizationType ascanSynchronizationType);
    }
}
