// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.PhasedArray
{
    /// <summary>
    /// Information on the adapter plugged on a phased array connector.
    /// </summary>
    public interface IPhasedArrayAdapterInformation
    {
        /// <summary>
        /// Model of the adapter.
        /// </summary>
        string Model { get; }
    }
}
