using System.Collections.Generic;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Specimen
{
    /// <summary>
    /// A pipe.
    /// </summary>
    public interface IPipe
    {
        /// <summary>
        /// Gets the inner radius.
        /// </summary>
        INumericProperty<double> InnerRadius { get; }

        /// <summary>
        /// Gets the outer radius.
        /// </summary>
        INumericProperty<double> OuterRadius { get; }

        /// <summary>
        /// Gets the outer diameter.
        /// </summary>
        INumericProperty<double> OuterDiameter { get; }

        /// <summary>
        /// Gets the wall thickness.
        /// </summary>
        INumericProperty<double> Thickness { get; }

        /// <summary>
        /// Gets the length.
        /// </summary>
        INumericProperty<double> Length { get; }

        /// <summary>
        /// Gets the angular opening.
        /// </summary>
        INumericProperty<double> AngularOpening { get; }

        /// <summary>
        /// Gets the direction the probe scans the pipe.
        /// </summary>
        IChoiceProperty<ScanOrientation> ScanOrientation { get; }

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
