// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Pipeline
{
    /// <summary>
    /// State of the data pipeline.
    /// </summary>
    public enum PipelineStatus
    {
        /// <summary>The pipeline produces no data.</summary>
        Inactive = 0,

        /// <summary>The pipeline is activated and produces data.</summary>
        Active = 1,

        /// <summary>The acquisition is started (same as <see cref="Active"/>).</summary>
        Started = Active
    }
}
