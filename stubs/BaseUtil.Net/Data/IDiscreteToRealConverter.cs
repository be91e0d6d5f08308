// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
namespace BaseUtil.Net.Data
{
    /// <summary>
    /// Gives the value at an index of a discrete axis.
    /// </summary>
    public interface IDiscreteToRealConverter
    {
        /// <summary>
        /// The value at <paramref name="index"/>.
        /// </summary>
        double ToDouble(int index);
    }
}
