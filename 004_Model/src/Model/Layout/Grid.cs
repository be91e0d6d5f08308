/*
 * Holds a grid's visibility and color as bound value properties and forwards cell-quantity
 * properties to its horizontal and vertical axis definitions. Visibility and color can only be set
 * through the Bind methods, which reject null.
 */
using System;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Display.Colors;
using Minoza.Model.Layout.Axes;


namespace Minoza.Model.Layout
{
    internal class Grid : IGrid
    {
        public IValueProperty<bool> IsVisible { get; private set; }

        public IValueProperty<AscanGridColorType> Color { get; private set; }

        public AxisGridDefinition HorizontalAxisDefinition { get; set; }

        public AxisGridDefinition VerticalAxisDefinition { get; set; }


        public void BindVisibility(IValueProperty<bool> visibilityAccessor)
        {
            if (visibilityAccessor == null)
                throw new ArgumentNullException("visibilityAccessor");

            IsVisible = visibilityAccessor;
        }

        public void BindColor(IValueProperty<AscanGridColorType> colorAccessor)
        {
            if (colorAccessor == null)
                throw new ArgumentNullException("colorAccessor");

            Color = colorAccessor;
        }

        /// <summary>
        /// Does nothing when HorizontalAxisDefinition is unset. The axis definitions must therefore
        /// be assigned before cell quantities are bound, or the binding is dropped without notice.
        /// A null accessor is not rejected here.
        /// </summary>
        public void BindHorizontalCellQuantity(INumericProperty<int> cellQuantityAccessor)
        {
            if (HorizontalAxisDefinition == null)
                return;
            
            HorizontalAxisDefinition.CellQuantity = cellQuantityAccessor;
        }

        public void BindVerticalCellQuantity(INumericProperty<int> cellQuantityAccessor)
        {
            if (VerticalAxisDefinition == null)
                return;
            
            VerticalAxisDefinition.CellQuantity = cellQuantityAccessor;
        }
    }
}
