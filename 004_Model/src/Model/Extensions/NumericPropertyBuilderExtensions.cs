/*
 * Adds unit settings to a numeric property builder. Increments and decimal digits come from
 * UnitProperties, and the unit comes from the current choice for a category in Units.Instance,
 * when one exists.
 */
using System.Collections.Generic;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using Minoza.Model.Tool;

namespace Minoza.Model.Extensions
{
    internal static class NumericPropertyBuilderExtensions
    {
        public static NumericPropertyBuilder<double> AddDefaultUnitParameters(this NumericPropertyBuilder<double> numericPropertyBuilder, UnitType unitType)
        {
            // The increment list, default increment and decimal digit count for the unit are
            // passed together to AddUnitParameters, and the same builder is returned for chaining.
            IReadOnlyCollection<double> availableIncrements = UnitProperties.GetDefaultIncrementList(unitType);
            double defaultIncrement = UnitProperties.GetDefaultIncrement(unitType);
            int defaultDecimalDigitCount = UnitProperties.GetDefaultDecimalDigitCount(unitType);
            return numericPropertyBuilder.AddUnitParameters(unitType, availableIncrements, defaultIncrement, defaultDecimalDigitCount);
        }

        public static NumericPropertyBuilder<double> TrySetObservableModelUnit(this NumericPropertyBuilder<double> numericPropertyBuilder, UnitCategory unitCategory, UnitType fallbackUnitType)
        {
            // With a current choice for the category, the builder takes that choice's value as its
            // unit and gets default parameters for every unit the choice offers. Without one, only
            // the fallback unit is set and no unit parameters are added.
            if (Units.Instance.CurrentUnitTypes.TryGetValue(unitCategory, out ChoiceProperty<UnitType> unitType))
            {
                numericPropertyBuilder.SetUnit(unitType.ChoiceValue);
                foreach (UnitType availableUnitType in unitType.AvailableValues)
                {
                    numericPropertyBuilder.AddDefaultUnitParameters(availableUnitType);
                }
            }
            else
            {
                numericPropertyBuilder.SetUnit(fallbackUnitType);
            }
            return numericPropertyBuilder;
        }
    }
}
