using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Position;

namespace Minoza.Model.Data
{
    /// <summary>
    /// The positions of the cursors: the reference and measure pairs and the data cursor, per axis and group.
    /// </summary>
    public interface ICursorPositions
    {
        /// <summary>
        /// Gets a value indicating whether the data can be sought on the scan axis.
        /// </summary>
        IValueProperty<bool> IsScanDataSeekable { get; }

        /// <summary>
        /// Gets a value indicating whether the data can be sought on the index axis.
        /// </summary>
        IValueProperty<bool> IsIndexDataSeekable { get; }

        /// <summary>
        /// Gets how the cursors move.
        /// </summary>
        IChoiceProperty<CursorMovingMode> MovingMode { get; }

        /// <summary>
        /// Gets the reference and measure cursors of the current group on an axis.
        /// </summary>
        IPositionPairWithDelta GetAccessorPairForCurrentGroup(AxisType axisType);

        /// <summary>
        /// Gets the data cursor of the current group on an axis.
        /// </summary>
        IPositionAccessor GetDataAccessorForCurrentGroup(AxisType axisType);

        /// <summary>
        /// Creates an accessor of the reference and measure cursors of a group on an axis.
        /// </summary>
        IPositionPairWithDelta CreateAccessorPair(AxisType axisType, uint groupId);

        /// <summary>
        /// Creates an accessor of the data cursor of a group on an axis.
        /// </summary>
        IPositionAccessor CreateDataAccessor(AxisType axisType, uint groupId);
    }
}
