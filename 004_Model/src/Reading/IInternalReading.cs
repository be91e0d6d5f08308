/*
 * Internal reading that also acts as numeric, value and presenter property and notifies property
 * changes, so it can be bound as a UI value. It keeps the raw source value and its unit apart from
 * the displayed value, and carries its reading descriptor.
 */
using System.ComponentModel;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Tool;

namespace Minoza.Model.Reading
{
    internal interface IInternalReading : IReading,
                                          ISkinnyNumericProperty<double>,
                                          IValueProperty<double>,
                                          IReadOnlyValueProperty<double>,
                                          IReadOnlyPresenterProperty,
                                          INotifyPropertyChanged,
                                          IPresenterProperty
    {
        /// <summary>
        /// Raw value before any unit presentation; read it together with SourceUnit.
        /// </summary>
        double SourceValue { get; }

        UnitType SourceUnit { get; }

        ReadingDescriptor ReadingDescriptor { get; }
    }
}
