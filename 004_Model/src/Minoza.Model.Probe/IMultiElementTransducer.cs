using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Probe
{
    /// <summary>
    /// A phased array (multi-element) transducer.
    /// </summary>
    public interface IMultiElementTransducer
    {
        /// <summary>
        /// Gets the serial number.
        /// </summary>
        IValueProperty<string> SerialNumber { get; }

        /// <summary>
        /// Gets the frequency.
        /// </summary>
        INumericProperty<double> Frequency { get; }

        /// <summary>
        /// Gets the reference point.
        /// </summary>
        INumericProperty<double> ReferencePoint { get; }

        /// <summary>
        /// Gets the number of elements.
        /// </summary>
        INumericProperty<int> ElementQuantity { get; }

        /// <summary>
        /// Gets the length of an element.
        /// </summary>
        INumericProperty<double> ElementLength { get; }
    }
}
