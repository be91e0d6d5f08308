// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.Specimen
{
    /// <summary>
    /// A section of a weld bevel.
    /// </summary>
    public interface IWeldSection
    {
        /// <summary>
        /// The height of the section, in millimetres.
        /// </summary>
        IBoundedValue<double> Height { get; }
    }
}
