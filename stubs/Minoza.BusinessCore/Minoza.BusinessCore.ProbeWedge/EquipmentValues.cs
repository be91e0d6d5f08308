// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Collections;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;

namespace Minoza.BusinessCore.ProbeWedge
{
    /// <summary>
    /// Creates the values the engine's equipment, technology and focal law settings expose.
    /// </summary>
    internal static class EquipmentValues
    {
        /// <summary>
        /// A value kept by the engine.
        /// </summary>
        internal static ObservableValue<T> Observable<T>(T value, string name)
        {
            return new ObservableValueBuilder<T>(name).SetValue(value).BuildResult(name);
        }

        /// <summary>
        /// An unbounded value kept by the engine.
        /// </summary>
        internal static BoundedValue<T> Unbounded<T>(T value, UnitType unit, string name)
        {
            return new BoundedValueBuilder<T>(name).SetValue(value).SetUnlimitedBoundary().SetUnitType(unit).BuildResult(name);
        }

        /// <summary>
        /// A value kept by the engine between its limits.
        /// </summary>
        internal static BoundedValue<T> Bounded<T>(T value, T minimum, T maximum, UnitType unit, string name)
        {
            return new BoundedValueBuilder<T>(name).SetValue(value).SetFullBoundary(minimum, maximum).SetUnitType(unit).BuildResult(name);
        }

        /// <summary>
        /// A value kept by the engine among the given choices.
        /// </summary>
        internal static ChoiceValue<T> Choice<T>(T value, string name, params T[] choices)
        {
            return new ChoiceValueBuilder<T>(name).SetValue(value).SetAvailableItemsLocal(choices).BuildResult(name);
        }

        /// <summary>
        /// A value kept by the engine among choices it updates.
        /// </summary>
        internal static ChoiceValue<T> Choice<T>(T value, IObservableReadOnlyList<T> choices, string name)
        {
            return new ChoiceValueBuilder<T>(name).SetValue(value).SetAvailableItemsExternal(choices).BuildResult(name);
        }
    }
}
