/*
 * Turns a numeric source into a line cursor tied to a reference axis, and keeps a formatted,
 * colored label text in step with the source. The constructor stores the source and builds three
 * writable boolean flags and the read-only label property. It then subscribes so that every change
 * of the source rewrites the label. SetLabelValueConverter can later switch the label to a
 * converted value; a boolean state source decides whether conversion applies and also picks the
 * label color. Every value, property and subscription built here goes into one
 * DisposableComposite, so Dispose releases them together.
 */
using System;
using Minoza.Model.Layout.Axes;
using Minoza.Model.Position;
using Minoza.Model.Display.Colors;
using Minoza.Model.Data;
using Minoza.Model.Diagnostic;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using BaseUtil.Net.Value.Builder;
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Value;

namespace Minoza.Model.Layout.Cursors
{
    internal sealed class Cursor : IInternalCursor, ILineIndicator
    {
        /// <summary>
        /// Value must be assigned before CreateLabelText runs, because the first label is computed
        /// from Value.Value and Value.DecimalDigits. Color must also be set first, since it becomes
        /// the label property's color.
        /// </summary>
        public Cursor(IAxis referenceAxis, LabelPosition labelPosition, Color color, INumericProperty<double> source)
        {
            if (referenceAxis == null)
            {
                throw new ArgumentNullException(nameof(referenceAxis));
            }

            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            this.ReferenceAxis = referenceAxis;
            this.Color = color;
            this.LabelPosition = labelPosition;

            this.Value = source;

            this.IsVisible = this.CreateIsVisible();
            this.IsLabelVisible = this.CreateIsLabelVisible();
            this.IsSelected = this.CreateIsSelected();

            this._labelText = this.CreateLabelText(out this._labelTextValue);

            var valueSubscriber = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(source, this.HandleValueChanged);
            this._disposables.Add(valueSubscriber);
		}
        
        /// <summary>
        /// Passes the accessor's Position property to the main constructor. When
        /// takeAccessorOwnership is true, the accessor joins _disposables and is disposed with this
        /// cursor; otherwise the caller keeps it.
        /// </summary>
        public Cursor(IAxis referenceAxis, LabelPosition labelPosition, Color color, IPositionAccessor sourceAccessor, bool takeAccessorOwnership)
            : this(referenceAxis, labelPosition, color, sourceAccessor.Position)
        {
            if (takeAccessorOwnership)
            {
                this._disposables.Add(sourceAccessor);
            }
        }
		
		/// <summary>
		/// Installs a converter for the label. The label is recomputed and recolored at once from
		/// the current conversion state, and a subscription repeats both steps whenever that state
		/// changes.
		/// </summary>
		public void SetLabelValueConverter(ILimitedValueConverter<double> converter, Color labelColor, IReadOnlyValueProperty<bool> conversionStateSource)
		{
		    if (converter == null)
		    {
                throw new ArgumentNullException(nameof(converter));
		    }
		    
            if (conversionStateSource == null)
		    {
                throw new ArgumentNullException(nameof(conversionStateSource));
		    }
		    
			this._labelValueConverter = converter;
			this._conversionStateSource = conversionStateSource;
		    this._labelTextValue.SetValue(this.GetLabelText());

		    // While conversion is active the label uses labelColor; otherwise it falls back to the
		    // cursor's own Color.
		    this._labelText.Color = conversionStateSource.Value ? labelColor : this.Color;
		    
			var conversionStateSubscriber = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(conversionStateSource, (bool conversionState) => this.HandleConversionSourceStateChanged(conversionState, labelColor));
			this._disposables.Add(conversionStateSubscriber);
		}
		
		public IAxis ReferenceAxis { get; }
		
        public Orientation LineOrientation { get; set; }
		
        public LabelPosition LabelPosition { get; private set; }
		
        public IValueProperty<string> LabelText
		{
            get { return this._labelText; }
        }
		
        public INumericProperty<double> Value { get; private set; }
        
        public IValueProperty<bool> IsVisible { get; private set; }
		
        public IValueProperty<bool> IsLabelVisible { get; private set; }
		
        public Color Color { get; private set; }
		
        public CursorUsage Usage { get; set; }
		
        public IValueProperty<bool> IsSelected { get; private set; }
		
        /// <summary>
        /// Releases the value and conversion-state subscriptions and every value and property
        /// registered in _disposables, plus the position accessor when ownership was taken.
        /// </summary>
        public void Dispose()
		{
			this._disposables.Dispose();
		}

        #region Private
        /// <summary>
        /// This flag, IsLabelVisible and IsSelected all start false and stay writable by consumers.
        /// </summary>
        private IValueProperty<bool> CreateIsVisible()
        {
            var valueBuilder = GetObservableValueBuilder<bool>();
            
            valueBuilder.SetValue(false).SetReadOnly(false);

            return this.CreatePropertyFromCompleteValueBuilder(valueBuilder, "IsVisible");
        }

        private IValueProperty<bool> CreateIsLabelVisible()
        {
            var valueBuilder = GetObservableValueBuilder<bool>();
            
            valueBuilder.SetValue(false).SetReadOnly(false);
            
            return this.CreatePropertyFromCompleteValueBuilder(valueBuilder, "IsLabelVisible");
        }

        private IValueProperty<bool> CreateIsSelected()
        {
            var valueBuilder = GetObservableValueBuilder<bool>();
            
            valueBuilder.SetValue(false).SetReadOnly(false);
            
            return this.CreatePropertyFromCompleteValueBuilder(valueBuilder, "IsSelected");
        }

        /// <summary>
        /// The property is read-only, so the underlying observable comes back through the out
        /// parameter and is kept in _labelTextValue; all later label updates go through SetValue on
        /// it.
        /// </summary>
        private ValueProperty<string> CreateLabelText(out ObservableValue<string> observableValue)
        {
            observableValue = GetObservableValueBuilder<string>()
                .SetValue(this.GetLabelText())
                .BuildResult("LabelText_Value");
            
            this._disposables.Add(observableValue);

            var valueProperty = GetValuePropertyBuilder<string>()
                .SetSourceValue(observableValue)
                .SetColor(this.Color)
                .SetReadOnly(true)
                .BuildResult("LabelText_Property");

            this._disposables.Add(valueProperty);
            return valueProperty;
        }

        /// <summary>
        /// The builder must already carry its initial value and read-only setting. Debug names get
        /// suffixes, so "IsVisible" yields "IsVisible_Value" and "IsVisible_Property".
        /// </summary>
        private IValueProperty<T> CreatePropertyFromCompleteValueBuilder<T>(ObservableValueBuilder<T> valueBuilder, string mainDebugName)
        {
            var observableValue = valueBuilder.BuildResult(mainDebugName + "_Value");
            this._disposables.Add(observableValue);

            var valueProperty = GetValuePropertyBuilder<T>()
                .SetSourceValue(observableValue)
                .BuildResult(mainDebugName + "_Property");
            
            this._disposables.Add(valueProperty);
            return valueProperty;
        }

        private string GetLabelText()
        {
            var locationValue = this.Value.Value;

            // The converter null check comes first, so _conversionStateSource, which is set
            // together with the converter, is only read once it exists. The raw value is shown
            // unless that state is true.
            if (this._labelValueConverter == null || !this._conversionStateSource.Value)
            {
                return this.GetFormatedLabelValue(locationValue);
            }

            double convertedValue;
            // A failed conversion shows "---" instead of a number.
            if (!this._labelValueConverter.TryConvert(locationValue, out convertedValue, true))
            {
                return "---";
            }

            return this.GetFormatedLabelValue(convertedValue);
        }

        /// <summary>
        /// Uses the "N" format with the source's DecimalDigits, so 1234.567 with 2 digits gives
        /// "1,234.57" under an en-US culture; the current culture decides the separators.
        /// </summary>
        private string GetFormatedLabelValue(double value)
        {
            var precisionDigits = this.Value.DecimalDigits;

            return value.ToString("N" + precisionDigits);
        }

        /// <summary>
        /// The new value is ignored because GetLabelText reads Value.Value itself.
        /// </summary>
        private void HandleValueChanged(double value)
        {
            this._labelTextValue.SetValue(this.GetLabelText());
        }

        /// <summary>
        /// Sets the color first and then the text, so the label switches between the converted and
        /// raw number together with its color.
        /// </summary>
        private void HandleConversionSourceStateChanged(bool canBeConverted, Color labelColor)
        {
            this._labelText.Color = canBeConverted ? labelColor : this.Color;

            this._labelTextValue.SetValue(this.GetLabelText());
        }

        /// <summary>
        /// Builders come from shared pools and are created with
        /// DiagnosticSingleton.HandlePropertyLogging as their logging handler.
        /// </summary>
        private static ObservableValueBuilder<T> GetObservableValueBuilder<T>()
        {
            return ValueBuilderPool.Instance.GetObservableValueBuilderInstance<T>(DiagnosticSingleton.HandlePropertyLogging, nameof(GetObservableValueBuilder));
        }

        private static ValuePropertyBuilder<T> GetValuePropertyBuilder<T>()
        {
            return PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<T>(DiagnosticSingleton.HandlePropertyLogging, nameof(GetValuePropertyBuilder));
        }
        #endregion

        #region Private :
        /// <summary>
        /// Initialized at declaration so it already exists when the Create methods in the
        /// constructor add to it.
        /// </summary>
        private readonly DisposableComposite _disposables = new DisposableComposite();

        private readonly ObservableValue<string> _labelTextValue;
        private readonly ValueProperty<string> _labelText;

        /// <summary>
        /// Null until SetLabelValueConverter runs; this field and _conversionStateSource are always
        /// set together.
        /// </summary>
        private ILimitedValueConverter<double> _labelValueConverter;
        
        private IReadOnlyValueProperty<bool> _conversionStateSource;
        #endregion
    }
}
