// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Data
{
    /// <summary>
    /// Where something (a beam, a gate) starts and ends.
    /// </summary>
    /// <typeparam name="TPosition">The kind of position.</typeparam>
    public interface IPositionAccessor<out TPosition>
    {
        /// <summary>Gets where it starts.</summary>
        TPosition Start { get; }

        /// <summary>Gets where it ends.</summary>
        TPosition End { get; }
    }
}
