// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.Specimen
{
    /// <summary>
    /// A section of a weld bevel with sloped sides.
    /// </summary>
    public interface IAngularWeldSection : IWeldSection
    {
        /// <summary>
        /// The angle of the sides from the vertical, in degrees.
        /// </summary>
        IBoundedValue<double> Angle { get; }
    }
}
