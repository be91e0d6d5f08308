/*
 * Adds a setter for whether reference gain is activated.
 */
namespace Minoza.Model.UltrasoundTechnology
{
    internal interface IInternalAmplitudeSettings : IAmplitudeSettings
    {
        void SetIsReferenceGainActivated(bool value);
    }
}
