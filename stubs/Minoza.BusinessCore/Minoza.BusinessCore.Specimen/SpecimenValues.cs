// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;

namespace Minoza.BusinessCore.Specimen
{
    /// <summary>
    /// Builds the values the specimen parts keep.
    /// </summary>
    internal static class SpecimenValues
    {
        internal static BoundedValue<double> Create(double value, double minimum, double maximum, double resolution, UnitType unit, string name)
        {
            return new BoundedValueBuilder<double>(nameof(SpecimenValues))
                .SetValue(value)
                .SetFullBoundary(minimum, maximum)
                .SetFixedResolution(resolution)
                .SetUnitType(unit)
                .BuildResult(name);
        }

        internal static BoundedValue<double> CreateDelegated(Func<double> getter, Action<double> setter, double minimum, double maximum, UnitType unit, string name)
        {
            return new BoundedValueBuilder<double>(nameof(SpecimenValues))
                .SetValue(getter, setter)
                .SetFullBoundary(minimum, maximum)
                .SetUnitType(unit)
                .BuildResult(name);
        }

        internal static ObservableValue<T> CreateObservable<T>(T value, string name, bool isReadOnly = false)
        {
            return new ObservableValueBuilder<T>(nameof(SpecimenValues))
                .SetValue(value)
                .SetReadOnly(isReadOnly)
                .BuildResult(name);
        }

        internal static ChoiceValue<T> CreateChoice<T>(IEnumerable<T> items, T value, string name, bool isReadOnly = false)
        {
            return new ChoiceValueBuilder<T>(nameof(SpecimenValues))
                .SetAvailableItemsLocal(items)
                .SetValue(value)
                .SetReadOnly(isReadOnly)
                .BuildResult(name);
        }
    }
}
