// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore
{
    /// <summary>
    /// Positions of the formation of a total focusing method group.
    /// </summary>
    public interface ITfmFormationPositionsProvider
    {
    }
}
