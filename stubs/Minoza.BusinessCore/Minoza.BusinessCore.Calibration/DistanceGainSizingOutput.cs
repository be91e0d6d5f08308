// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;

namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// A distance gain sizing curve computed from its inputs: the gain that brings the reference echo to the
    /// reference amplitude; accepting it calibrates the group.
    /// </summary>
    public sealed class DistanceGainSizingOutput : IDistanceGainSizingOutput
    {
        private readonly Action _accept;

        /// <summary>
        /// Creates the output computed from <paramref name="input"/>.
        /// </summary>
        public DistanceGainSizingOutput(DistanceGainSizingInput input, DistanceGainSizingStatus status, double referenceGain, bool isGainUpdate, Action accept)
        {
            Input = input;
            Status = status;
            ReferenceGain = referenceGain;
            IsGainUpdate = isGainUpdate;
            _accept = accept;
        }

        /// <summary>
        /// The inputs the curve was computed from.
        /// </summary>
        public DistanceGainSizingInput Input { get; }

        /// <inheritdoc/>
        public DistanceGainSizingStatus Status { get; }

        /// <summary>
        /// The gain that brings the reference echo to the reference amplitude, in decibels.
        /// </summary>
        public double ReferenceGain { get; }

        /// <summary>
        /// Whether the curve was computed again after a gain change.
        /// </summary>
        public bool IsGainUpdate { get; }

        /// <summary>
        /// Whether the curve is shown.
        /// </summary>
        public bool IsPreviewed { get; private set; }

        /// <summary>
        /// Whether the curve was kept.
        /// </summary>
        public bool IsAccepted { get; private set; }

        /// <inheritdoc/>
        public bool HasError()
        {
            return Status != DistanceGainSizingStatus.Success;
        }

        /// <inheritdoc/>
        public void Preview()
        {
            IsPreviewed = !HasError();
        }

        /// <inheritdoc/>
        public void Accept()
        {
            if (HasError() || IsAccepted)
            {
                return;
            }

            _accept?.Invoke();
            IsAccepted = true;
        }
    }
}
