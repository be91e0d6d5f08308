// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.Specimen
{
    /// <summary>
    /// A solid round bar.
    /// </summary>
    public interface IBar : IPart
    {
        /// <summary>
        /// The radius, in millimetres.
        /// </summary>
        IBoundedValue<double> Radius { get; }

        /// <summary>
        /// The direction the probe scans the bar.
        /// </summary>
        IChoiceValue<ScanOrientation> ScanOrientation { get; }
    }
}
