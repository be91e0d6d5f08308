// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;

namespace Minoza.BusinessCore.Engine
{
    /// <summary>
    /// Builds the BaseUtil.Net values the stand-in keeps its settings in.
    /// </summary>
    internal static class ValueFactory
    {
        /// <summary>Builds a value within bounds, on a resolution, in a unit.</summary>
        internal static BoundedValue<T> Bounded<T>(T value, T minimum, T maximum, T resolution, UnitType unit = UnitType.None)
        {
            return new BoundedValueBuilder<T>(nameof(ValueFactory))
                .SetValue(value)
                .SetFullBoundary(minimum, maximum)
                .SetFixedResolution(resolution)
                .SetUnitType(unit)
                .BuildResult();
        }

        /// <summary>Builds a plain value.</summary>
        internal static ObservableValue<T> Observable<T>(T value)
        {
            return new ObservableValueBuilder<T>(nameof(ValueFactory)).SetValue(value).BuildResult();
        }

        /// <summary>Builds a value chosen among items.</summary>
        internal static ChoiceValue<T> Choice<T>(T value, IEnumerable<T> items)
        {
            return new ChoiceValueBuilder<T>(nameof(ValueFactory)).SetValue(value).SetAvailableItemsLocal(items).BuildResult();
        }
    }
}
