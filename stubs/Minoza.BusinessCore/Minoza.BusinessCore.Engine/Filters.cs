// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Engine
{
    /// <summary>
    /// The filters of the receiver the stand-in offers.
    /// </summary>
    internal static class Filters
    {
        /// <summary>No filter.</summary>
        internal static readonly Filter.FilterInfo None = new Filter.FilterInfo("None");

        /// <summary>The filters offered.</summary>
        internal static readonly Filter.FilterInfo[] All =
        {
            None,
            new Filter.FilterInfo("0.5 - 2.5 MHz"),
            new Filter.FilterInfo("1 - 5 MHz"),
            new Filter.FilterInfo("2 - 10 MHz"),
            new Filter.FilterInfo("5 - 15 MHz")
        };
    }
}
