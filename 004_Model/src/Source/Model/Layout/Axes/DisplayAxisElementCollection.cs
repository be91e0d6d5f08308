using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Layout.Axes;

/// <summary>
/// A dynamic list of instances of <see cref="DisplayAxisElement"/>.
/// </summary>
/// <seealso cref="IDisplayAxisElementCollection"/>
internal sealed class DisplayAxisElementCollection : LocalObservableList<DisplayAxisElement>, IInternalDisplayAxisElementCollection
{
    #region IInternalDisplayAxisElementCollection

    /// <summary>
    /// Exposes the concrete elements through the interface type expected by IReadOnlyList.
    /// </summary>
    IDisplayAxisElement IReadOnlyList<IDisplayAxisElement>.this[Int32 index] => this[index];

    /// <summary>
    /// Relies on IEnumerator&lt;T&gt; covariance to return the base enumerator as the interface
    /// type.
    /// </summary>
    IEnumerator<IDisplayAxisElement> IEnumerable<IDisplayAxisElement>.GetEnumerator() => base.GetEnumerator();

    #endregion IInternalDisplayAxisElementCollection

    /// <summary>
    /// Constructor.
    /// </summary>
    public DisplayAxisElementCollection() : base((BaseUtil.Net.Lock.INotificationLock)null)
    {
    }

    /// <summary>
    /// Activates all the elements.
    /// </summary>
    public void ActivateAll()
    {
        foreach (DisplayAxisElement element in this)
        {
            element.IsActive.Value = true;
        }
    }

    /// <summary>
    /// Deactivates all the elements.
    /// </summary>
    public void DeactivateAll()
    {
        foreach (DisplayAxisElement element in this)
        {
            element.IsActive.Value = false;
        }
    }

    /// <summary>
    /// Removes any and all indicators.
    /// </summary>
    public void RemoveIndicators()
    {
        foreach (var element in this)
        {
            element.Indicators.Clear();
        }
    }

    /// <summary>
    /// Bind the element's palette on the given palette.
    /// <para>Elements have no palette by default and therefore will ignore this.</para>
    /// </summary>
    /// <param name="observableModelPalette">Observable palette on which to sync our element's palette on.</param>
    public void BindModelPalette(IValueProperty<Display.Palette.IPalette> observableModelPalette)
    {
        foreach (DisplayAxisElement element in this)
        {
            // Elements without a palette bar are skipped, so binding is a no-op for them.
            if (element.HasPaletteBar)
            {
                element.PaletteBar.BindModelPalette(observableModelPalette);
            }
        }
    }

    /// <summary>
    /// Sets the element's palette.
    /// <para>Elements have no palette by default and therefore will ignore this.</para>
    /// </summary>
    /// <param name="modelPalette">Palette of the model data.</param>
    public void SetModelPalette(Display.Palette.IPalette modelPalette)
    {
        foreach (DisplayAxisElement element in this)
        {
            if (element.HasPaletteBar)
            {
                element.PaletteBar.ModelPalette.Value = modelPalette;
            }
        }
    }

    /// <summary>
    /// Adds an indicator.
    /// </summary>
    /// <param name="indicator">Indicator to add.</param>
    public void AddIndicator(IInternalAxisIndicator indicator)
    {
        foreach (var element in this)
        {
            // The same indicator instance is added to every element; nothing is copied.
            element.Indicators.Add(indicator);
        }
    }

    /// <summary>
    /// Swaps the current indicators from the given ones.
    /// </summary>
    /// <param name="indicators">List of indicators to swap.</param>
    public void SwapIndicators(IEnumerable<IInternalAxisIndicator> indicators)
    {
        // The sequence is materialized once, so a lazy source is enumerated a single time and
        // every element receives the same list.
        List<IInternalAxisIndicator> indicatorList = indicators.ToList();
        foreach (var element in this)
        {
            element.Indicators.Swap(indicatorList);
        }
    }

    /// <summary>
    /// <inheritdoc/>
    /// <br/>
    /// This method will also dispose all of its elements.
    /// </summary>
    protected override void ClearItems()
    {
        // Elements are disposed before the base clears them, because after clearing they are no
        // longer reachable from here.
        DisposeElements();
        base.ClearItems();
    }

    /// <summary>
    /// <inheritdoc/>
    /// <br/>
    /// This method will also dispose all of its elements.
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(Boolean disposing)
    {
        if (disposing)
        {
            // Elements are disposed only on explicit disposal, not from a finalizer path.
            DisposeElements();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Disposes all the elements of this list.
    /// </summary>
    private void DisposeElements()
    {
        foreach (DisplayAxisElement element in this)
        {
            element.Dispose();
        }
    }
}
