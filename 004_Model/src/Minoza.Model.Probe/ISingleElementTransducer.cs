using System;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Probe
{
    /// <summary>
    /// A conventional (single element) transducer.
    /// </summary>
    public interface ISingleElementTransducer
    {
        /// <summary>
        /// Occurs when a value of the transducer changed.
        /// </summary>
        event Action Changed;

        /// <summary>
        /// Gets the diameter of a round element.
        /// </summary>
        INumericProperty<double> Diameter { get; }

        /// <summary>
        /// Gets the geometry of the element.
        /// </summary>
        IChoiceProperty<GeometryType> ElementGeometry { get; }

        /// <summary>
        /// Gets the frequency.
        /// </summary>
        INumericProperty<double> Frequency { get; }

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        IValueProperty<string> SerialNumber { get; }

        /// <summary>
        /// Gets the length of the first side of a rectangular element.
        /// </summary>
        INumericProperty<double> SideOneLength { get; }

        /// <summary>
        /// Gets the length of the second side of a rectangular element.
        /// </summary>
        INumericProperty<double> SideTwoLength { get; }
    }
}
