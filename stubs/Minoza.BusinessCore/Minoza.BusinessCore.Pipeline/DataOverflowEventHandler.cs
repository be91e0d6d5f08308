// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Pipeline
{
    /// <summary>
    /// Handles a change of the data overflow status.
    /// </summary>
    /// <param name="status">The new status.</param>
    /// <param name="source">The name of what raised the change.</param>
    public delegate void DataOverflowEventHandler(OverflowStatus status, string source);
}
