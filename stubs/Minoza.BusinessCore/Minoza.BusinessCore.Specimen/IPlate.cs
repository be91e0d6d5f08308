// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.Specimen
{
    /// <summary>
    /// A flat plate, with or without a weld.
    /// </summary>
    public interface IPlate : IPart
    {
        /// <summary>
        /// The width, in millimetres.
        /// </summary>
        IBoundedValue<double> Width { get; }

        /// <summary>
        /// The thickness, in millimetres.
        /// </summary>
        IBoundedValue<double> Thickness { get; }

        /// <summary>
        /// Whether the plate has a weld.
        /// </summary>
        IObservableValue<bool> HasWeld { get; }

        /// <summary>
        /// The weld, or null when the plate has none.
        /// </summary>
        IWeld Weld { get; }
    }
}
