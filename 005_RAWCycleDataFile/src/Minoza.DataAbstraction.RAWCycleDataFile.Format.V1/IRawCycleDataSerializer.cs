namespace Minoza.DataAbstraction.RAWCycleDataFile.Format.V1
{
    /// <summary>
    /// Writes and reads raw cycles in a file format.
    /// </summary>
    internal interface IRawCycleDataSerializer
    {
    }
}
