// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Interfaces
{
    /// <summary>
    /// The indexes (pipeline frequencies) of the pipeline configurations of a group the engine launches by itself: those the
    /// model's views and readings configure (Minoza.Model.Layout.Configuration.PipelineFrequency: A-scan 60, readings 5).
    /// </summary>
    public enum ConfigIndex : uint
    {
        /// <summary>The C-scan data the engine launches for each group (the readings').</summary>
        LaunchedSingleContextCScanData = 5,

        /// <summary>The A-scan the engine launches for each group (the A-scan view's).</summary>
        LaunchedSingleContextAScan = 60,

        /// <summary>The final A-scan of the merged GPS processing (the reference rate's).</summary>
        MergedGpsFinalSingleContextAScan = 5
    }
}
