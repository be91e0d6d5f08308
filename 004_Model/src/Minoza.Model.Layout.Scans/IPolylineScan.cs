using System.Collections.Generic;
using System.Windows;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Data;
using Minoza.Model.Display;

namespace Minoza.Model.Layout.Scans
{
    /// <summary>
    /// A scan that draws curves (A-scan, envelope...).
    /// </summary>
    public interface IPolylineScan : IScan
    {
        /// <summary>
        /// Gets the lines of the reference amplitudes.
        /// </summary>
        IReadOnlyList<ILineIndicator> ReferenceAmplitudeIndicators { get; }

        /// <summary>
        /// Gets the lines of the positions.
        /// </summary>
        IObservableReadOnlyList<ILineIndicator> PositionIndicators { get; }

        /// <summary>
        /// Gets whether the readings are shown on the scan.
        /// </summary>
        IValueProperty<bool> AreScanReadingsVisible { get; }

        /// <summary>
        /// Gets whether the reference amplitude lines are shown.
        /// </summary>
        IValueProperty<bool> AreReferenceAmplitudeIndicatorsVisible { get; }

        /// <summary>
        /// Gets whether the position lines are shown.
        /// </summary>
        IValueProperty<bool> ArePositionIndicatorsVisible { get; }

        /// <summary>
        /// Gets how the signal is drawn.
        /// </summary>
        IChoiceProperty<SignalAppearanceType> SignalAppearance { get; }

        /// <summary>
        /// Moves the cursors of a usage to a point of the scan.
        /// </summary>
        /// <param name="usage">The usage of the cursors moved.</param>
        /// <param name="pointPosition">The point, in axis values.</param>
        void MoveAllCursorsAt(CursorUsage usage, Point pointPosition);
    }
}
