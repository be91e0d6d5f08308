// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Data
{
    /// <summary>
    /// Status flags of a C-scan datum.
    /// </summary>
    public struct CScanDataStatus
    {
        /// <summary>Gets or sets whether no datum was acquired.</summary>
        public bool IsMissed { get; set; }

        /// <summary>Gets or sets whether the signal crossed the gate threshold.</summary>
        public bool IsDetected { get; set; }

        /// <summary>Gets or sets whether the signal saturated.</summary>
        public bool IsSaturated { get; set; }

        /// <summary>Gets or sets whether the gate was synchronized.</summary>
        public bool IsSynchronized { get; set; }

        /// <summary>Gets or sets whether the datum lies out of its valid range.</summary>
        public bool IsOutOfRange { get; set; }

        /// <summary>Gets or sets whether the datum was cleared.</summary>
        public bool IsCleared { get; set; }

        /// <summary>Gets or sets whether the amplitude is valid.</summary>
        public bool IsAmplitudeValid { get; set; }

        /// <summary>Gets or sets whether the position is valid.</summary>
        public bool IsPositionValid { get; set; }
    }
}
