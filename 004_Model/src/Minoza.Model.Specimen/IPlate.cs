using System;
using System.Collections.Generic;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Specimen
{
    /// <summary>
    /// A plate.
    /// </summary>
    public interface IPlate : IDisposable
    {
        /// <summary>
        /// Gets the thickness.
        /// </summary>
        INumericProperty<double> Thickness { get; }

        /// <summary>
        /// Gets the length.
        /// </summary>
        INumericProperty<double> Length { get; }

        /// <summary>
        /// Gets the width.
        /// </summary>
        INumericProperty<double> Width { get; }

        /// <summary>
        /// Gets whether the part has a weld.
        /// </summary>
        IValueProperty<bool> HasWeld { get; }

        /// <summary>
        /// Gets the weld.
        /// </summary>
        IValueProperty<IWeld> Weld { get; }

        /// <summary>
        /// Gets whether the part has counterbores.
        /// </summary>
        IValueProperty<bool> HasCounterbore { get; }

        /// <summary>
        /// Gets the counterbores.
        /// </summary>
        IReadOnlyDictionary<CounterboreType, ICounterbore> Counterbores { get; }
    }
}
