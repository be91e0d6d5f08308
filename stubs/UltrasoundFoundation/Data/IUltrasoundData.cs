// Stand-in for UltrasoundFoundation, the maker's ultrasound library, which can't be had: a small working replacement.
namespace UltrasoundFoundation.Data
{
    /// <summary>
    /// Data published for one acquisition cycle.
    /// </summary>
    public interface IUltrasoundData
    {
        /// <summary>The number of the acquisition configuration the data was made with.</summary>
        ulong ConfigurationNumber { get; }

        /// <summary>The identifier of the cycle.</summary>
        ulong CycleID { get; }

        /// <summary>When the cycle passed the stages of the acquisition.</summary>
        TimeStamps PublishedTimeStamps { get; }
    }
}
