/*
 * Keeps the display axes of a layout in two observable dictionaries: data axes keyed by axis type
 * and palette axes keyed by palette type. Each dictionary is exposed both as a public IDisplayAxis
 * view and as an internal view. The class answers queries over these axes, such as whether any
 * axis is zoomable or which data axis has a given orientation, and disposing it disposes and
 * removes every axis.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Collections;
using Minoza.Model.Data;
using Minoza.Model.Display.Palette;

namespace Minoza.Model.Layout.Axes;

/// <summary>
/// A collection of <see cref="IDisplayAxis"/>.
/// </summary>
/// <seealso cref="IDisplayAxisCollection"/>
internal sealed partial class DisplayAxisCollection : IInternalDisplayAxisCollection
{

    #region IDisplayAxisCollection

    /// <inheritdoc />
    public IObservableReadOnlyDictionary<AxisType, IDisplayAxis> DataAxes => _dataAxes;

    /// <inheritdoc />
    public IObservableDictionary<AxisType, IInternalDisplayAxis> InternalDataAxes => _dataAxes;

    /// <inheritdoc />
    public IObservableReadOnlyDictionary<PaletteType, IDisplayAxis> PaletteAxes => _paletteAxes;

    /// <inheritdoc />
    public Boolean ContainZoomableAxis
    {
        get
        {
            // Palette axes are checked first; data axes are only scanned when no palette axis is
            // zoomable. Two empty dictionaries yield false.
            if (!PaletteAxes.Any(axis => axis.Value.Zoom.IsZoomable.Value))
            {
                return DataAxes.Any(axis => axis.Value.Zoom.IsZoomable.Value);
            }
            return true;
        }
    }

    /// <inheritdoc />
    public IObservableDictionary<PaletteType, IInternalDisplayAxis> InternalPaletteAxes => _paletteAxes;

    /// <inheritdoc />
    public IEnumerable<IDisplayAxis> FindOrientedDataDisplayAxes(Orientation orientation)
    {
        // Deferred query over data axes only; orientations are read when the result is enumerated.
        return _dataAxes.Values.Where(displayAxis => displayAxis.Orientation.Value == orientation);
    }

    /// <inheritdoc />
    public IDisplayAxis GetFirstOrientedDataDisplayAxis(Orientation orientation)
    {
        List<IDisplayAxis> displayAxes = FindOrientedDataDisplayAxes(orientation).ToList();
        // Requires exactly one data axis with the orientation: none, or two or more, throw, so the
        // returned axis is also the only one.
        if (displayAxes.Count == 0 || displayAxes.Count > 1)
        {
            throw new InvalidOperationException("A scan must use one and only one axis by orientation.");
        }

        return displayAxes[0];
    }

    #endregion IDisplayAxisCollection

    /// <summary>
    /// Clear and dispose all elements of this collection.
    /// <remarks>
    /// This collection will be altered!
    /// </remarks>
    /// </summary>
    public void ClearAndDisposeElements()
    {
        ClearAndDisposeElements(_dataAxes);
        ClearAndDisposeElements(_paletteAxes);
    }

    #region Deps

    /// <summary>
    /// Each dictionary stores IInternalDisplayAxis values and serves them as IDisplayAxis through
    /// the read-only views above.
    /// </summary>
    private readonly ObservableCovariantDictionary<AxisType, IDisplayAxis, IInternalDisplayAxis> _dataAxes = new();
    private readonly ObservableCovariantDictionary<PaletteType, IDisplayAxis, IInternalDisplayAxis> _paletteAxes = new();

    #endregion Deps

    #region IDisposable Support

    /// <summary>
    /// Disposes all the display axes and clears the collection.
    /// </summary>
    public void Dispose()
    {
        ClearAndDisposeElements();
    }

    #endregion IDisposable Support
}
