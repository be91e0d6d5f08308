// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.Specimen
{
    /// <summary>
    /// The cap of a weld on one surface.
    /// </summary>
    public interface IWeldCap
    {
        /// <summary>
        /// The half width of the cap from the weld centre, in millimetres.
        /// </summary>
        IBoundedValue<double> Width { get; }

        /// <summary>
        /// The height of the cap above the surface, in millimetres.
        /// </summary>
        IBoundedValue<double> Height { get; }
    }
}
