// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Mechanical
{
    /// <summary>
    /// How an encoder input decodes its signals.
    /// </summary>
    public enum DirectionMode
    {
        /// <summary>
        /// Two phase quadrature signals.
        /// </summary>
        Quadrature,

        /// <summary>
        /// Clock signal counting one way.
        /// </summary>
        UniDirectional,

        /// <summary>
        /// Clock and direction signals.
        /// </summary>
        BiDirectional
    }
}
