using System.Drawing;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Value.Presentation;
using DefectTypeDataSource;

namespace Minoza.Model.Indication
{
    /// <summary>
    /// An indication: a defect recorded with its positions, readings and picture.
    /// </summary>
    public interface IIndication
    {
        /// <summary>
        /// Gets the identifier.
        /// </summary>
        IndicationIdentifier Identifier { get; }

        /// <summary>
        /// Gets the group it was taken on.
        /// </summary>
        IGroupInformation Group { get; }

        /// <summary>
        /// Gets the reference number.
        /// </summary>
        IValueProperty<string> ReferenceNumber { get; }

        /// <summary>
        /// Gets the comment.
        /// </summary>
        IValueProperty<string> Comment { get; }

        /// <summary>
        /// Gets the kind of defect.
        /// </summary>
        IChoiceProperty<IDefectType> DefectType { get; }

        /// <summary>
        /// Gets the evaluation status.
        /// </summary>
        IChoiceProperty<EvaluationStatus> EvaluationStatus { get; }

        /// <summary>
        /// Gets the recorded values.
        /// </summary>
        IObservableReadOnlyList<IIndicationEntry> Entries { get; }

        /// <summary>
        /// Gets the picture of the screen when it was taken.
        /// </summary>
        Bitmap Image { get; }
    }
}
