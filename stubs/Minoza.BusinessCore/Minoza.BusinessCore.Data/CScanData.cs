// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Data
{
    /// <summary>
    /// A C-scan datum: its value and status.
    /// </summary>
    public struct CScanData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CScanData"/> struct.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="status">The status.</param>
        public CScanData(float value, CScanDataStatus status)
        {
            Value = value;
            Status = status;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CScanData"/> struct from a C-scan datum of a cycle.
        /// </summary>
        /// <param name="data">The datum.</param>
        public CScanData(ICScanData data)
            : this(data.Value, data.Status)
        {
        }

        /// <summary>Gets the value.</summary>
        public float Value { get; }

        /// <summary>Gets the status.</summary>
        public CScanDataStatus Status { get; }
    }
}
