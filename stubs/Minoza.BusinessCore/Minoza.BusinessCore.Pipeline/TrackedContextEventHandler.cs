// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Pipeline
{
    /// <summary>
    /// Handles a change of the context the pipeline tracks.
    /// </summary>
    /// <param name="trackedContextId">The identifier of the tracked context.</param>
    public delegate void TrackedContextEventHandler(uint trackedContextId);
}
