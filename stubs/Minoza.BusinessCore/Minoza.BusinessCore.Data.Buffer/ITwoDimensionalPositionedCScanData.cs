// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Data.Buffer
{
    /// <summary>
    /// A C-scan datum of a buffer with its cell on the buffer axes.
    /// </summary>
    public interface ITwoDimensionalPositionedCScanData
    {
        /// <summary>Gets the index of the cell on the X axis.</summary>
        int IndexOnXAxis { get; }

        /// <summary>Gets the index of the cell on the Y axis.</summary>
        int IndexOnYAxis { get; }

        /// <summary>Gets the datum.</summary>
        ICScanData Data { get; }
    }
}
