using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.UltrasoundTechnology.Sizing;

namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// The sizing settings of a group: the kind of sizing curve, its compliance and the selected point.
    /// </summary>
    public interface ISizing
    {
        /// <summary>
        /// Gets the kind of sizing curve in use.
        /// </summary>
        IChoiceProperty<SizingType> SizingType { get; }

        /// <summary>
        /// Gets the compliance of the sizing curves.
        /// </summary>
        ICompliance Compliance { get; }

        /// <summary>
        /// Gets the index of the selected point of the sizing curve.
        /// </summary>
        IObservableValue<int> SelectedSizingPointIndex { get; }
    }
}
