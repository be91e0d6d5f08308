using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Specimen
{
    /// <summary>
    /// A cap of a weld.
    /// </summary>
    public interface IWeldCap
    {
        /// <summary>
        /// Gets the width.
        /// </summary>
        INumericProperty<double> Width { get; }

        /// <summary>
        /// Gets the height.
        /// </summary>
        INumericProperty<double> Height { get; }
    }
}
