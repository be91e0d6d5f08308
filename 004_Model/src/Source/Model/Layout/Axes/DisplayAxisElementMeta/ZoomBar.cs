using System;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Tool.Property;

namespace Minoza.Model.Layout.Axes;

/// <summary>
/// The zoom bar for an axis on <see cref="IDisplayAxis"/>.
/// </summary>
internal sealed class ZoomBar : IZoomBar
{

    #region IZoomBar

    /// <summary>
    /// <inheritdoc cref="IZoomBar.ZoomFactor"/>
    /// <br/>
    /// Value is reset each time an axis zoom is bound.
    /// </summary>
    public INumericProperty<Double> ZoomFactor => _zoomFactorProperty;

    /// <summary>
    /// <inheritdoc cref="IZoomBar.PanFactor"/>
    /// <br/>
    /// Value is reset each time an axis zoom is bound.
    /// </summary>
    public INumericProperty<Double> PanFactor => _panFactorProperty;

    /// <inheritdoc />
    /// <remarks>
    /// This will be swapped, use event binding to listen to changes.
    /// </remarks>
    public IValueProperty<Boolean> IsZoomable => _isZoomableProperty;

    #endregion IZoomBar

    #region Deps

    #region NumericPropertyDecorator<double>

    private readonly NumericPropertyDecorator<Double> _zoomFactorProperty;
    private readonly NumericPropertyDecorator<Double> _panFactorProperty;

    #endregion NumericPropertyDecorator<double>

    private readonly SwappableValueProperty<Boolean> _isZoomableProperty;

    #endregion Deps

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="referenceZoom">An axis zoom that will point to axis.</param>
    public ZoomBar(IAxisZoom referenceZoom)
    {
        // Checked before referenceZoom is read.
        if (referenceZoom is null)
        {
            throw new ArgumentNullException(nameof(referenceZoom));
        }

        var zoomFactor = referenceZoom.ZoomFactor;
        // The decorators wrap the zoom's own properties instead of copying their values.
        this._zoomFactorProperty = new NumericPropertyDecorator<Double>(zoomFactor);

        var panFactor = referenceZoom.PanFactor;
        this._panFactorProperty = new NumericPropertyDecorator<Double>(panFactor);

        var isZoomable = referenceZoom.IsZoomable;
        this._isZoomableProperty = new SwappableValueProperty<Boolean>(isZoomable);
    }

    #region IDisposable

    /// <inheritdoc />
    public void Dispose()
    {
        // Only the wrappers are disposed. referenceZoom itself is not disposed here.
        _zoomFactorProperty.Dispose();
        _panFactorProperty.Dispose();

        _isZoomableProperty.Dispose();
    }
    #endregion IDisposable
}
