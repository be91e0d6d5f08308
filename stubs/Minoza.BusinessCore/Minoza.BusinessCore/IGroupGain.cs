// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore
{
    /// <summary>
    /// The gains of a group.
    /// </summary>
    public interface IGroupGain
    {
        /// <summary>Gets the acquisition (hardware) gain.</summary>
        IBoundedValue<double> AcquisitionGain { get; }

        /// <summary>Gets the soft gain.</summary>
        IBoundedValue<double> SoftGain { get; }

        /// <summary>Gets the reference gain.</summary>
        IBoundedValue<double> ReferenceGain { get; }

        /// <summary>Gets whether a reference gain is set.</summary>
        IObservableValue<bool> HasAReferenceGain { get; }

        /// <summary>Gets the adjustment gain.</summary>
        IBoundedValue<double> AdjustmentGain { get; }

        /// <summary>Gets the total gain.</summary>
        IBoundedValue<double> TotalGain { get; }
    }
}
