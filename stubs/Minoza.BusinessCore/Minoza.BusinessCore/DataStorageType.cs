// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore
{
    /// <summary>
    /// Where acquired data are stored.
    /// </summary>
    public enum DataStorageType
    {
        /// <summary>In memory.</summary>
        Ram,

        /// <summary>On the disk.</summary>
        Disk
    }
}
