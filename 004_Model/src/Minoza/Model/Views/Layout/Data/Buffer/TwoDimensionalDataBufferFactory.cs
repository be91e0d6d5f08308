/*
 * Builds a TwoDimensionalDataBuffer for one data type. It creates a palette converter for that
 * type and percentage mode, and passes CreateCopy of each source axis to the buffer. Amplitude
 * data gets the amplitude compression comparer, and every other data type gets the
 * maximum-position comparer. The buffer is marked to dispose the converter it was given.
 */
namespace Minoza.Model.Layout.Data.Buffer
{
    using System.Collections.Generic;
    using BaseUtil.Net.Data;
    using BaseUtil.Net.Extensions;
    using BaseUtil.Net.Value.Presentation;
    using BusinessCore;
    using BusinessCore.Data;
    using Model.Tool;

    internal class TwoDimensionalDataBufferFactory : ITwoDimensionalDataBufferFactory
    {
        private readonly IDataPaletteConverterFactory _cScanDataPaletteConverterFactory;
        private readonly IDataComparerFactory _dataComparerFactory;

        public TwoDimensionalDataBufferFactory(IDataPaletteConverterFactory cScanDataPaletteConverterFactory,
            IDataComparerFactory dataComparerFactory)
        {
            // Both factories are checked here, so Create can use them without further null checks.
            cScanDataPaletteConverterFactory.ThrowIfNull(nameof(cScanDataPaletteConverterFactory));
            dataComparerFactory.ThrowIfNull(nameof(dataComparerFactory));
            _cScanDataPaletteConverterFactory = cScanDataPaletteConverterFactory;
            _dataComparerFactory = dataComparerFactory;
        }

        public ITwoDimensionalDataBufferWriter Create(IReadOnlyDiscreteAxis sourceXAxis,
            IReadOnlyDiscreteAxis sourceYAxis,
            double targetedStartX,
            double targetedEndX,
            int targetXSize,
            int targetYSize,
            DataType dataType, 
            IValueProperty<double> percentageMode)
        {
            var paletteConverter = _cScanDataPaletteConverterFactory.Create(dataType, percentageMode);
            var xAxisCopy = sourceXAxis.CreateCopy();
            var yAxisCopy = sourceYAxis.CreateCopy();

            IComparer<CScanData> comparer;
            // Only Amplitude uses the amplitude comparer; any other DataType falls to the
            // maximum-position comparer.
            if (dataType == DataType.Amplitude)
            {
                comparer = _dataComparerFactory.CreateCScanAmplitudeCompressionComparer();
            }
            else
            {
                comparer = _dataComparerFactory.CreateCScanMaximumPositionCompressionComparer();
            }

            return new TwoDimensionalDataBuffer(xAxisCopy, targetedStartX, targetedEndX, targetXSize, yAxisCopy, targetYSize, comparer, paletteConverter)
            {
                AutoDisposePaletteConverter = true
            };
        }
    }
}
