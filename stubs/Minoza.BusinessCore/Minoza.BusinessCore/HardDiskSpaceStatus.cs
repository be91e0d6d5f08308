// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore
{
    /// <summary>
    /// The space left on the disk where acquired data are stored. The stand-in stores no data on disk and names no status.
    /// </summary>
    public enum HardDiskSpaceStatus
    {
    }
}
