// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;
using System.ComponentModel;
using BaseUtil.Net.Unit;

namespace BaseUtil.Net.Value
{
    /// <summary>
    /// A value that tells when it, its read-only state or its unit changes.
    /// </summary>
    public interface IObservableValue<T> : INotifyPropertyChanged
    {
        /// <summary>
        /// The value; setting it when read-only fails.
        /// </summary>
        T Value { get; set; }

        /// <summary>
        /// Whether the value may be set.
        /// </summary>
        bool IsReadOnly { get; }

        /// <summary>
        /// The unit the value is expressed in.
        /// </summary>
        UnitType Unit { get; }

        /// <summary>
        /// Raised when the value changes.
        /// </summary>
        event EventHandler ValueChanged;

        /// <summary>
        /// Raised when the read-only state changes.
        /// </summary>
        event EventHandler ReadOnlyChanged;

        /// <summary>
        /// Raised when the unit changes.
        /// </summary>
        event EventHandler UnitChanged;

        /// <summary>
        /// Raised when a value set was changed to fit before being kept.
        /// </summary>
        event ValueAdjustedEventHandler<T> ValueAdjusted;
    }
}
