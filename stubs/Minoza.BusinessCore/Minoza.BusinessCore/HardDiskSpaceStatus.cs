// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore
{
    /// <summary>
    /// The space left on the disk where acquired data are recorded.
    /// </summary>
    public enum HardDiskSpaceStatus
    {
        /// <summary>The disk keeps the free space it should.</summary>
        Sufficient,

        /// <summary>The disk has less free space left than it should keep.</summary>
        Low
    }
}
