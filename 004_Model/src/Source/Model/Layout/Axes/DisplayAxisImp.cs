/*
 * Presents an axis for display. It wraps a shared reference axis in an InvertibleAxis and holds a
 * zoom, a collection of display elements, and choice properties for dock position, direction and
 * orientation. The direction property stores nothing of its own: its getter reads a private field,
 * and its setter forwards the value to the wrapping axis before recording it, so the wrapped view
 * follows each direction change.
 */
using System;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Layout.Axes;

/// <summary>
/// A display axis is an axis where it's position will be displayed.
/// <para>Many axes can point to the same <see cref="IInternalAxis"/>, similar to a screen window.</para>
/// </summary>
/// <seealso cref="IDisplayAxis"/>
internal sealed class DisplayAxis : IInternalDisplayAxis
{

    #region IInternalDisplayAxis

    /// <inheritdoc />
    public IInternalAxis InternalReferenceAxis => _referenceAxis;

    /// <inheritdoc />
    IAxis IDisplayAxis.ReferenceAxis => _referenceAxis;

    /// <inheritdoc />
    public IInternalAxisZoom InternalZoom { get; }

    /// <inheritdoc />
    IAxisZoom IDisplayAxis.Zoom => InternalZoom;

    /// <inheritdoc/>
    public DisplayAxisElementCollection Elements { get; }

    /// <inheritdoc />
    IInternalDisplayAxisElementCollection IInternalDisplayAxis.InternalElements => Elements;

    /// <inheritdoc />
    IObservableReadOnlyList<IDisplayAxisElement> IDisplayAxis.Elements => Elements;

    #endregion IInternalDisplayAxis

    #region IDisplayAxis

    /// <inheritdoc/>
    public IChoiceProperty<DockPosition> DockPosition => _dockPosition;

    /// <inheritdoc/>
    public IChoiceProperty<Direction> Direction => _directionProperty;

    /// <inheritdoc/>
    public IChoiceProperty<Orientation> Orientation => _orientation;

    #endregion IDisplayAxis

    #region Deps

    private readonly ChoiceProperty<DockPosition> _dockPosition;
    private readonly ChoiceProperty<Orientation> _orientation;

    /// <summary>
    /// Wrapper around the reference axis that receives each direction change.
    /// </summary>
    private readonly InvertibleAxis _referenceAxis;

    private readonly ChoiceProperty<Direction> _directionProperty;
    private readonly ChoiceValue<Direction> _directionValue;
    /// <summary>
    /// Backing value returned by the direction property's getter; only SetDirection writes it.
    /// </summary>
    private Direction _direction;

    #endregion Deps

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="referenceAxis">Reference axis that will be pointed to.</param>
    /// <param name="referenceZoom">Reference zoom that will be pointed to.</param>
    public DisplayAxis(IInternalAxis referenceAxis, IInternalAxisZoom referenceZoom)
    {
        if (referenceAxis is null)
        {
            throw new ArgumentNullException(nameof(referenceAxis));
        }

        this._referenceAxis = new InvertibleAxis(referenceAxis);
        this.InternalZoom = referenceZoom;

        Elements = new DisplayAxisElementCollection();

        // Each choice property starts at the enum's default value and offers every value the enum
        // declares.
        this._dockPosition = Tool.PropertiesUtils.CreateChoiceProperty(default(DockPosition), Enum.GetValues(typeof(DockPosition)).Cast<DockPosition>().ToArray());
        this._directionProperty = Tool.PropertiesUtils.CreateDelegatedChoiceProperty((Func<Direction>)(() => _direction), SetDirection, Enum.GetValues(typeof(Direction)).Cast<Direction>().ToArray(), out this._directionValue);

        this._orientation = Tool.PropertiesUtils.CreateChoiceProperty(default(Orientation), Enum.GetValues(typeof(Orientation)).Cast<Orientation>().ToArray());
    }

    #region IDisposable

    /// <inheritdoc />
    public void Dispose()
    {
        // Disposes the InvertibleAxis wrapper returned by InternalReferenceAxis, then the zoom and
        // elements. The direction choice value is disposed after its property.
        InternalReferenceAxis.Dispose();
        InternalZoom.Dispose();
        Elements.Dispose();

        _dockPosition.Dispose();
        _directionProperty.Dispose();
        _directionValue.Dispose();
        _orientation.Dispose();
    }

    #endregion IDisposable

    #region Logic

    private void SetDirection(Direction direction)
    {
        // The wrapping axis is updated first, so by the time the getter reports the new direction,
        // the axis already uses it.
        _referenceAxis.Direction = direction;
        _direction = direction;
    }

    #endregion Logic
}
