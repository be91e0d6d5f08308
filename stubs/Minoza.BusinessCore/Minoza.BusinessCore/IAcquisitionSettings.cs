// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore
{
    /// <summary>
    /// The acquisition settings: rates and interleave.
    /// </summary>
    public interface IAcquisitionSettings
    {
        /// <summary>Gets the acquisition rate asked for.</summary>
        IBoundedValue<double> Rate { get; }

        /// <summary>Gets the acquisition rate applied.</summary>
        IBoundedValue<double> AppliedRate { get; }

        /// <summary>Gets the acquisition rate applied offline.</summary>
        IBoundedValue<double> OfflineAppliedRate { get; }

        /// <summary>Gets the pulse repetition frequency.</summary>
        IBoundedValue<double> PulseRepetitionFrequency { get; }

        /// <summary>Gets whether the groups are interleaved.</summary>
        IObservableValue<bool> InterleaveEnabled { get; }
    }
}
