// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using Minoza.BusinessCore.Data;
using Minoza.BusinessCore.Data.Buffer;

namespace Minoza.BusinessCore.InspectionToScan
{
    /// <summary>
    /// A C-scan datum of a buffer with its cell.
    /// </summary>
    public sealed class PositionedCScanData : ITwoDimensionalPositionedCScanData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PositionedCScanData"/> class.
        /// </summary>
        /// <param name="indexOnXAxis">The cell on the X axis.</param>
        /// <param name="indexOnYAxis">The cell on the Y axis.</param>
        /// <param name="data">The datum.</param>
        public PositionedCScanData(int indexOnXAxis, int indexOnYAxis, ICScanData data)
        {
            IndexOnXAxis = indexOnXAxis;
            IndexOnYAxis = indexOnYAxis;
            Data = data;
        }

        /// <inheritdoc />
        public int IndexOnXAxis { get; }

        /// <inheritdoc />
        public int IndexOnYAxis { get; }

        /// <inheritdoc />
        public ICScanData Data { get; }
    }
}
