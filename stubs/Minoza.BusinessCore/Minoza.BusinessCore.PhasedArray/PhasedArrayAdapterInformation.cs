// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.PhasedArray
{
    /// <summary>
    /// Information on a phased array adapter, as the model configures it.
    /// </summary>
    public class PhasedArrayAdapterInformation : IPhasedArrayAdapterInformation
    {
        /// <summary>
        /// Model of the adapter.
        /// </summary>
        public string Model { get; set; }
    }
}
