/*
 * Assembles IndicationEntry objects from a type, status, key-information flag, numeric value, unit
 * and optional resolution or color. Callers call Reset, then the setters, then BuildResult.
 * BuildResult turns the bounded value into a read-only numeric property and names the entry
 * through the reading source. Distance units get special handling: the stored value is converted
 * to millimetres, the property displays in the application's current distance unit, and millimetre
 * and mil display parameters are added.
 */
namespace Minoza.Model.Indication
{
    using System;
    using System.Collections.Generic;

    using BaseUtil.Net.Unit;
    using BaseUtil.Net.Utilities;
    using BaseUtil.Net.Value;
    using BaseUtil.Net.Value.Builder;
    using BaseUtil.Net.Value.Presentation;
    using BaseUtil.Net.Value.Presentation.Builder;

    using Minoza.Model.Reading;
    using Minoza.Model.Tool;

    /// <summary>
    /// Specific builder for <see cref="IndicationEntry"/>. It allows to reset
    /// all values making possible to reuse builder to build several instances.
    /// </summary>
    internal class IndicationEntryBuilder
    {
        /// <summary>
        /// Sole step size used for the millimetre and mil display parameters of length entries.
        /// </summary>
        private const double DefaultIncrement = 1.0;

        private readonly BoundedValueBuilder<double> _valueBuilder;
        private readonly NumericPropertyBuilder<double> _propertyBuilder;
        private readonly IReadingSource _readingSource;

        /// <summary>
        /// Shared by every length property this builder produces; it only ever holds
        /// DefaultIncrement.
        /// </summary>
        private readonly List<double> _increments = new List<double> { DefaultIncrement };

        private EntryType _type;
        private ReadingStatus _status;
        private bool _isKeyInformation;
        private bool _isLength;

        /// <summary>
        /// Raw value and unit last passed in. They survive Reset, so SetUnit reconverts whatever
        /// SetValue last stored.
        /// </summary>
        private double _lastValue;
        private UnitType _lastUnit;

        public IndicationEntryBuilder(IReadingSource readingSource)
        {
            if (readingSource == null)
            {
                throw new ArgumentNullException("readingSource");
            }

            this._readingSource = readingSource;

            this._valueBuilder = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>();
            this._propertyBuilder = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>();
            // Entries are display-only, so the property builder is made read-only here and again
            // after each of its Resets.
            this._propertyBuilder.SetReadonly(true);
            this.ResetIndicationValues();
        }

        /// <summary>
        /// Clears both inner builders and the entry fields but keeps _lastValue and _lastUnit. Call
        /// SetValue for each new entry before SetUnit so that the conversion uses the right number.
        /// </summary>
        public IndicationEntryBuilder Reset()
        {
            this._valueBuilder.Reset();
            this._propertyBuilder.Reset();
            this._propertyBuilder.SetReadonly(true);
            this._isLength = false;

            this.ResetIndicationValues();

            return this;
        }

        public IndicationEntryBuilder SetType(EntryType type)
        {
            this._type = type;

            return this;
        }

        public IndicationEntryBuilder SetStatus(ReadingStatus status)
        {
            this._status = status;

            return this;
        }

        public IndicationEntryBuilder SetIsKeyInformation(bool isKeyInformation)
        {
            this._isKeyInformation = isKeyInformation;

            return this;
        }

        public IndicationEntryBuilder SetResolution(double resolution)
        {
            this._valueBuilder.SetFixedResolution(resolution);

            return this;
        }

        /// <summary>
        /// Converts to millimetres only when the current unit is a distance. Reset clears
        /// _isLength, so a call made before SetUnit stores the raw number and SetUnit converts it
        /// afterwards. Example: SetValue(1000) then SetUnit(Mil) first stores 1000 unconverted;
        /// SetUnit then calls SetValue(1000) again, which now converts 1000 Mil to millimetres.
        /// </summary>
        public IndicationEntryBuilder SetValue(double value)
        {
            this._lastValue = value;

            if (this._isLength)
            {
                var convertedValue = UnitUtils.Convert(this._lastValue, this._lastUnit, UnitType.MilliMeter);
                this._valueBuilder.SetValue(convertedValue);
            }
            else
            {
                this._valueBuilder.SetValue(value);
            }

            return this;
        }

        public IndicationEntryBuilder SetColor(Color color)
        {
            this._propertyBuilder.SetColor(color);

            return this;
        }

        public IndicationEntryBuilder AddUnitParameters(UnitType targetUnit, IEnumerable<double> increments, double defaultIncrement, int decimalDigits)
        {
            this._propertyBuilder.AddUnitParameters(targetUnit, increments, defaultIncrement, decimalDigits);

            return this;
        }

        public IndicationEntryBuilder SetUnit(UnitType unit)
        {
            this._lastUnit = unit;
            // A unit counts as a length when UnitUtils puts it in the Distance category.
            this._isLength = UnitUtils.GetUnitTypeCategory(unit) == UnitCategory.Distance;

            if (this._isLength)
            {
                // Length values are always stored in millimetres, while the property shows them in
                // the distance unit currently chosen in Tool.Units.
                this._valueBuilder.SetUnitType(UnitType.MilliMeter);
                this._propertyBuilder.SetUnit(Tool.Units.Instance.DistanceUnitType.ChoiceValue);

                // Set value again to settle back the conversion.
                return this.SetValue(this._lastValue);
            }

            // Non-distance units are stored and shown as given, without conversion.
            this._valueBuilder.SetUnitType(unit);
            this._propertyBuilder.SetUnit(unit);

            return this;
        }

        public IndicationEntry BuildResult()
        {
            return this.BuildResult(null);
        }

        /// <summary>
        /// The value is built first because the property wraps it. The entry name is empty when the
        /// type carries no reading type; otherwise the reading source derives it from the reading
        /// type and thickness source.
        /// </summary>
        public IndicationEntry BuildResult(string debugName)
        {
            var valueResult = this._valueBuilder.BuildResult(debugName);
            var propertyResult = this.BuildProperty(valueResult, debugName);

            var name = this._type.ReadingType.HasValue ? this._readingSource.GetReadingName(this._type.ReadingType.Value, this._type.ThicknessSource) : string.Empty;
            return new IndicationEntry(this._type, this._status, this._isKeyInformation, propertyResult, name);
        }

        /// <summary>
        /// Only length properties get display parameters here: millimetres with 2 decimals and mils
        /// with 3, both stepping by 1.0. Other entries get only the parameters added through
        /// AddUnitParameters, if any.
        /// </summary>
        private NumericProperty<double> BuildProperty(IBoundedValue<double> boundedValue, string debugName)
        {
            this._propertyBuilder.SetSourceValue(boundedValue);
            if (this._isLength)
            {
                this._propertyBuilder.AddUnitParameters(UnitType.MilliMeter, this._increments, DefaultIncrement, 2);
                this._propertyBuilder.AddUnitParameters(UnitType.Mil, this._increments, DefaultIncrement, 3);
            }

            return this._propertyBuilder.BuildResult(debugName);
        }

        /// <summary>
        /// Status defaults to Invalid, so an entry built without SetStatus reports Invalid; this
        /// includes every key entry from IndicationFactory.
        /// </summary>
        private void ResetIndicationValues()
        {
            this._type = default(EntryType);
            this._status = ReadingStatus.Invalid;
            this._isKeyInformation = false;
        }
    }
}
