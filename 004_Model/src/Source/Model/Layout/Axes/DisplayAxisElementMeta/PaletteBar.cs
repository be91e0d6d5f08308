using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Tool.Property;

namespace Minoza.Model.Layout.Axes;

/// <summary>
/// The palette bar for an axis on <see cref="IDisplayAxis"/>.
/// </summary>
internal sealed class PaletteBar : IPaletteBar
{

    #region Props

    /// <inheritdoc />
    /// <remarks>
    /// This will be swapped, use event binding to listen to changes.
    /// </remarks>
    public IValueProperty<Display.Palette.IPalette> ModelPalette => _modelPalette;

    #endregion Props

    #region Deps

    private readonly ValueProperty<Display.Palette.IPalette> _defaultModelPalette;
    private readonly SwappableValueProperty<Display.Palette.IPalette> _modelPalette;

    #endregion Deps

    /// <summary>
    /// Constructor.
    /// </summary>
    public PaletteBar()
    {
        // The palette is null until a model palette is bound or set.
        this._defaultModelPalette = Tool.PropertiesUtils.CreateValueProperty<Display.Palette.IPalette>(null);
        this._modelPalette = new SwappableValueProperty<Display.Palette.IPalette>(_defaultModelPalette);
    }

    #region Public

    /// <inheritdoc />
    /// <param name="modelPalette">The external palette to bind on.</param>
    public void BindModelPalette(IValueProperty<Display.Palette.IPalette> modelPalette)
    {
        _modelPalette.SwapSource(modelPalette, forceUpdate: true);
    }

    #endregion Public

    #region IDisposable

    /// <inheritdoc />
    public void Dispose()
    {
        // Only the default palette is disposed. A palette bound from outside is not disposed here.
        _defaultModelPalette.Dispose();
    }

    #endregion IDisposable
}
