using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Specimen
{
    /// <summary>
    /// A section of a weld bevel.
    /// </summary>
    public interface IWeldSection
    {
        /// <summary>
        /// Gets the height.
        /// </summary>
        INumericProperty<double> Height { get; }
    }
}
