using Minoza.DataLayerToolbox.RAWCycleData.File;

namespace LegacyFileAdapter
{
    /// <summary>
    /// The encoder part of the memory of the raw cycles the data loader fills.
    /// </summary>
    partial class DataLoader
    {
        // The memory of the value of one encoder in the cycle.
        private static void AllocateRawCycleInternalMemoryAreasPerEncoder(RawCycleDataImpl rawCycle, int encoderIndex)
        {
            rawCycle.ConcreteEncoders.Add(rawCycle.DataAllocator.EncoderAllocator.Allocate(1, 1));
        }
    }
}
