/*
 * Combines stream reading and disposal with file-level counts of descriptors and cycles written,
 * plus the descriptor list.
 */
using System;
using System.Collections.Generic;
using Minoza.DataComponent.RawData;

namespace Minoza.DataAbstraction.RAWCycleDataFile;

internal interface IHistoricalReaderForTest : IDisposable, IStreamReader
{
    long DescriptorCurrentCountInFile { get; }
    long RawCycleTotalCountWrittenInFile { get; }

    IReadOnlyList<IRawCycleDescriptor> GetDescriptors();
}
