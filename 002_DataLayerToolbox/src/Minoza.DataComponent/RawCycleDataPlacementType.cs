namespace Minoza.DataComponent
{
    /// <summary>
    /// How the cycles of a RAW file are placed. The files name the same placements in several ways.
    /// </summary>
    public enum RawCycleDataPlacementType
    {
        /// <summary>No placement: the file has no data section.</summary>
        Invalid = 0,

        /// <summary>No placement.</summary>
        Undefined = Invalid,

        /// <summary>One cycle after the other, wrapping around when the file is full.</summary>
        Historical = 1,

        /// <summary>One cycle after the other.</summary>
        History = Historical,

        /// <summary>Cycles placed at encoder positions of a patch.</summary>
        Encoder = 2,

        /// <summary>Cycles placed at encoder positions.</summary>
        ScanningIndexed = Encoder,

        /// <summary>Cycles placed at encoder positions.</summary>
        EncoderPositioningAlgorithm = Encoder,

        /// <summary>Cycles in fixed cells of a continuous (HDF5) file.</summary>
        Continuous = 3
    }
}
