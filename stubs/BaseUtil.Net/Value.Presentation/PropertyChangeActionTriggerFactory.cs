// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;

namespace BaseUtil.Net.Value.Presentation
{
    /// <summary>
    /// Makes the triggers that run an action when a property's or a value's value (or unit) changes.
    /// </summary>
    public static class PropertyChangeActionTriggerFactory
    {
        /// <summary>
        /// Runs <paramref name="action"/> with the new value each time the value of <paramref name="source"/> changes.
        /// </summary>
        public static PropertyChangeActionTrigger CreateValueActionTrigger<T>(this IReadOnlyValueProperty<T> source, Action<T> action)
        {
            CheckArguments(source, action);
            return new PropertyChangeActionTrigger(source, nameof(IReadOnlyValueProperty<T>.Value), () => action(source.Value));
        }

        /// <summary>
        /// Runs <paramref name="action"/> with the new value each time the value of <paramref name="source"/> changes.
        /// </summary>
        public static PropertyChangeActionTrigger CreateValueActionTrigger<T>(this IObservableValue<T> source, Action<T> action)
        {
            CheckArguments(source, action);
            return new PropertyChangeActionTrigger(source, nameof(IObservableValue<T>.Value), () => action(source.Value));
        }

        /// <summary>
        /// Runs <paramref name="action"/> with the new unit each time the unit of <paramref name="source"/> changes.
        /// </summary>
        public static PropertyChangeActionTrigger CreateUnitActionTrigger<T>(this IReadOnlyNumericProperty<T> source, Action<UnitType> action)
        {
            CheckArguments(source, action);
            return new PropertyChangeActionTrigger(source, nameof(IReadOnlyNumericProperty<T>.Unit), () => action(source.Unit));
        }

        private static void CheckArguments(object source, Delegate action)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
        }
    }
}
