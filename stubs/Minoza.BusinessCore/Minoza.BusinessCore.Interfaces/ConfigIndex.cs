// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Interfaces
{
    /// <summary>
    /// The indexes of the pipeline configurations the engine launches by itself.
    /// </summary>
    public enum ConfigIndex : uint
    {
        /// <summary>The C-scan data the engine launches for each group.</summary>
        LaunchedSingleContextCScanData = 1,

        /// <summary>The A-scan the engine launches for each group.</summary>
        LaunchedSingleContextAScan = 2,

        /// <summary>The final A-scan of the merged GPS processing.</summary>
        MergedGpsFinalSingleContextAScan = 3
    }
}
