/*
 * Factory helpers that build an observable source value and a property that exposes it, taking
 * pooled builders from ValueBuilderPool and PropertyBuilderPool. Each factory builds the value
 * first, then a property with that value as its source, and returns the property. The out
 * overloads also hand back the source value. Shorter overloads pass defaults on to fuller ones:
 * not read-only, an empty debug name and UnitType.Undefined. Delegated variants build the value
 * around a getter and a setter instead of a stored initial value.
 */
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Utilities;
using System;
using System.Collections.Generic;
using Minoza.Model.Tool;

namespace Minoza.Model.Tool
{
    public static class PropertiesUtils
    {
        /// <summary>
        /// Appended to the debug name to tell the value and the property apart. An empty debug name
        /// gives "_Value" and "_Property".
        /// </summary>
        private const string ValueSuffix = "_Value";
        private const string PropertySuffix = "_Property";

        /// <summary>
        /// Returns the given property, or, when it is null, a new property over an observable value
        /// holding default(T), such as 0 for int or null for reference types. Each pooled builder
        /// is reset before it is configured.
        /// </summary>
        public static IValueProperty<T> DefaultIfNull<T>(IValueProperty<T> value)
        {
            return value ??
                   PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<T>().Reset()
                       .SetSourceValue(
                           ValueBuilderPool.Instance.GetObservableValueBuilderInstance<T>().Reset().SetValue(default(T))
                               .BuildResult()).BuildResult();
        }

        /// <summary>
        /// Double-only extension form of the fallback. A null numeric property is replaced by one
        /// over a bounded value that starts at 0 with a minimum boundary of -1e+12; no maximum is
        /// set here.
        /// </summary>
        public static INumericProperty<double> DefaultIfNull(this INumericProperty<double> value)
        {
            return value ??
                   PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>().Reset().SetSourceValue(
                       ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>().Reset()
                           .SetMinimumBoundary(-1e+12).SetValue(0).BuildResult()).BuildResult();
        }

        /// <summary>
        /// Shortest form: the property is writable, and the source value is built but not returned.
        /// </summary>
        public static ValueProperty<T> CreateValueProperty<T>(T initialValue)
        {
            return CreateValueProperty(initialValue, false);
        }

        public static ValueProperty<T> CreateValueProperty<T>(T initialValue, bool isReadOnly)
        {
            ObservableValue<T> observableValue;
            return CreateValueProperty(initialValue, isReadOnly, out observableValue);
        }

        public static ValueProperty<T> CreateValueProperty<T>(T initialValue, bool isReadOnly,
            out ObservableValue<T> observableValue)
        {
            return CreateValueProperty(initialValue, isReadOnly, string.Empty, out observableValue);
        }

        /// <summary>
        /// Both objects get debug names made from debugName plus a suffix, so "Pressure" gives
        /// "Pressure_Value" and "Pressure_Property".
        /// </summary>
        public static ValueProperty<T> CreateValueProperty<T>(T initialValue, bool isReadOnly, string debugName,
            out ObservableValue<T> observableValue)
        {
            // The read-only flag is set on the value, not on the property.
            observableValue =
                ValueBuilderPool.Instance.GetObservableValueBuilderInstance<T>().SetValue(initialValue)
                    .SetReadOnly(isReadOnly).BuildResult(debugName + ValueSuffix);

            return PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<T>().SetSourceValue(observableValue)
                .BuildResult(debugName + PropertySuffix);
        }

        /// <summary>
        /// Delegated form that discards the source value; reads and writes go through getter and
        /// setter.
        /// </summary>
        public static ValueProperty<T> CreateDelegatedValueProperty<T>(Func<T> getter, Action<T> setter)
        {
            ObservableValue<T> observableValue;
            return CreateDelegatedValueProperty(getter, setter, out observableValue);
        }

        public static ValueProperty<T> CreateDelegatedReadOnlyValueProperty<T>(Func<T> getter,
            out ObservableValue<T> observableValue)
        {
            observableValue =
                ValueBuilderPool.Instance.GetObservableValueBuilderInstance<T>().SetValue(getter, true).BuildResult();

            // Unlike the writable delegated form, this one also marks the property itself
            // read-only.
            return PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<T>().SetSourceValue(observableValue)
                .SetReadOnly(true).BuildResult();
        }

        public static ValueProperty<T> CreateDelegatedValueProperty<T>(Func<T> getter, Action<T> setter,
            out ObservableValue<T> observableValue)
        {
            observableValue =
                ValueBuilderPool.Instance.GetObservableValueBuilderInstance<T>().SetValue(getter, setter).BuildResult();

            return PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<T>().SetSourceValue(observableValue)
                .BuildResult();
        }

        /// <summary>
        /// Choice property over a choice value whose items come from availableValues, with
        /// initialValue as the starting selection; the choice value is not returned.
        /// </summary>
        public static ChoiceProperty<T> CreateChoiceProperty<T>(T initialValue, IEnumerable<T> availableValues)
        {
            var choiceValue = ValueBuilderPool.Instance.GetChoiceValueBuilderInstance<T>().SetValue(initialValue)
                .SetAvailableItemsLocal(availableValues).BuildResult();
            return PropertyBuilderPool.Instance.GetChoicePropertyBuilderInstance<T>().SetSourceValue(choiceValue)
                .BuildResult();
        }

        /// <summary>
        /// The selection is read and written through getter and setter, and the choice value is
        /// handed back through the out parameter.
        /// </summary>
        public static ChoiceProperty<T> CreateDelegatedChoiceProperty<T>(Func<T> getter, Action<T> setter,
            IEnumerable<T> availableValues, out ChoiceValue<T> choiceValue)
        {
            choiceValue = ValueBuilderPool.Instance.GetChoiceValueBuilderInstance<T>().SetValue(getter, setter)
                .SetAvailableItemsLocal(availableValues).BuildResult();
            return PropertyBuilderPool.Instance.GetChoicePropertyBuilderInstance<T>().SetSourceValue(choiceValue)
                .BuildResult();
        }

        /// <summary>
        /// T must be IComparable here because the bounded-value builder is given a lower and an
        /// upper boundary of type T.
        /// </summary>
        public static NumericProperty<T> CreateNumericProperty<T>(T initialValue, T lowerBoundary, T upperBoundary)
            where T : IComparable
        {
            BoundedValue<T> boundedValue;
            return CreateNumericProperty(initialValue, lowerBoundary, upperBoundary, false, out boundedValue);
        }

        public static NumericProperty<T> CreateNumericProperty<T>(T initialValue, T lowerBoundary, T upperBoundary,
            bool isReadOnly, out BoundedValue<T> boundedValue) where T : IComparable
        {
            return CreateNumericProperty(initialValue, lowerBoundary, upperBoundary, isReadOnly, UnitType.Undefined,
                string.Empty, out boundedValue);
        }

        public static NumericProperty<T> CreateNumericProperty<T>(T initialValue, T lowerBoundary, T upperBoundary,
            bool isReadOnly, UnitType unit, string debugName, out BoundedValue<T> boundedValue)
            where T : IComparable
        {
            // Both boundaries are set together and resolution is set to unlimited; the unit and
            // the read-only flag go on the value rather than on the property.
            boundedValue = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<T>().SetValue(initialValue)
                .SetFullBoundary(lowerBoundary, upperBoundary).SetUnlimitedResolution().SetReadOnly(isReadOnly)
                .SetUnitType(unit).BuildResult(debugName + ValueSuffix);

            return PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<T>().SetSourceValue(boundedValue)
                .BuildResult(debugName + PropertySuffix);
        }

        /// <summary>
        /// Writable overload of the delegated numeric factory.
        /// </summary>
        public static NumericProperty<T> CreateDelegatedNumericProperty<T>(Func<T> valueGetter, Action<T> valueSetter,
            T lowerBoundary, T upperBoundary, UnitType unit, out BoundedValue<T> boundedValue) where T : IComparable
        {
            return CreateDelegatedNumericProperty(valueGetter, valueSetter, lowerBoundary, upperBoundary, unit, false,
                out boundedValue);
        }

        public static NumericProperty<T> CreateDelegatedNumericProperty<T>(Func<T> valueGetter, Action<T> valueSetter,
            T lowerBoundary, T upperBoundary, UnitType unit, bool isReadOnly, out BoundedValue<T> boundedValue)
            where T : IComparable
        {
            // Same setup as the stored numeric form, except that the value comes through
            // valueGetter and valueSetter and no debug name is given.
            boundedValue = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<T>().SetValue(valueGetter, valueSetter)
                .SetFullBoundary(lowerBoundary, upperBoundary).SetUnlimitedResolution().SetUnitType(unit)
                .SetReadOnly(isReadOnly).BuildResult();

            return PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<T>().SetSourceValue(boundedValue)
                .BuildResult();
        }
    }
}
