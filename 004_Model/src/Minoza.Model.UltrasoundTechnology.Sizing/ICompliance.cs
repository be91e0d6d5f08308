using System.Collections.Generic;
using BaseUtil.Net.Value.Presentation;
using UltrasoundFoundation;

namespace Minoza.Model.UltrasoundTechnology.Sizing
{
    /// <summary>
    /// The compliance of the sizing curves of a group: the curve family, the offsets of the reference and warning
    /// curves, and the curve being edited.
    /// </summary>
    public interface ICompliance
    {
        /// <summary>
        /// Gets the family of the curves.
        /// </summary>
        IReadOnlyChoiceProperty<CurveFamilyType> CurveFamily { get; }

        /// <summary>
        /// Gets the type of curve the sizing readings are taken on.
        /// </summary>
        IReadOnlyChoiceProperty<CurveType> CurveType { get; }

        /// <summary>
        /// Gets the offsets of the curves from the reference curve, in dB.
        /// </summary>
        IReadOnlyList<double> Offsets { get; }

        /// <summary>
        /// Gets the index of the curve being edited.
        /// </summary>
        IValueProperty<int> CurrentCurve { get; }

        /// <summary>
        /// Gets the offset of the curve being edited, in dB.
        /// </summary>
        INumericProperty<double> CurrentCurveOffSet { get; }
    }
}
