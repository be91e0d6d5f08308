using System;
using BaseUtil.Net.Data;
using BaseUtil.Net.Value.Presentation;
using OlyDataType = Minoza.BusinessCore.DataType;

namespace Minoza.Model.Layout.Data.Buffer
{
    /// <summary> Factory service to generically construct a two-dimensional data buffer with palette.
    ///
    /// </summary>
    interface ITwoDimensionalDataBufferFactory
    {
        /// <summary>
        /// Creates a two-dimensional buffer with a fixed size.
        /// </summary>
        /// <param name="sourceXAxis">The source discrete axis for the x-axis.</param>
        /// <param name="sourceYAxis">The source discrete axis for the y-axis.</param>
        /// <param name="targetedStartX">The targeted start position in X.</param>
        /// <param name="targetedEndX">The targeted end position in X.</param>
        /// <param name="targetXSize">The target x-size</param>
        /// <param name="targetYSize">The target y-size</param>
        /// <param name="dataType">The datatype for the plot</param>
        /// <param name="percentageMode">The configured percentage mode</param>
        /// <returns>The the two-dimensional data buffer composed from the given dimensions and the created one-dimensional buffer.</returns>
        ITwoDimensionalDataBufferWriter Create(
            IReadOnlyDiscreteAxis sourceXAxis,
            IReadOnlyDiscreteAxis sourceYAxis,
            double targetedStartX,
            double targetedEndX,
            int targetXSize,
            int targetYSize,
            OlyDataType dataType,
            IValueProperty<double> percentageMode);
    }
}
