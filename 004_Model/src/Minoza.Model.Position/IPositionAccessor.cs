using System;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Position
{
    /// <summary>
    /// Gives access to a position of a group on an axis (a cursor, the data cursor...).
    /// </summary>
    public interface IPositionAccessor : IDisposable
    {
        /// <summary>
        /// Gets the position as presented (in the display unit).
        /// </summary>
        INumericProperty<double> Position { get; }

        /// <summary>
        /// Gets the name given to the accessor for debugging.
        /// </summary>
        string DebugName { get; }

        /// <summary>
        /// Gets the position value (in the position's unit).
        /// </summary>
        IBoundedValue<double> PositionValue { get; }

        /// <summary>
        /// Gets the converter from the position's unit to the display unit, if any.
        /// </summary>
        IUnitConverter<double> Converter { get; }
    }
}
