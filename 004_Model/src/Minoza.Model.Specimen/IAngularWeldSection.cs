using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Specimen
{
    /// <summary>
    /// A section of a weld bevel with an angle.
    /// </summary>
    public interface IAngularWeldSection : IWeldSection
    {
        /// <summary>
        /// Gets the angle.
        /// </summary>
        INumericProperty<double> Angle { get; }
    }
}
