/*
 * Holds the drawable state of a cursor on two axes: a mutable dictionary of segments, selection
 * and visibility flags, and a label formatted from an optional numeric value. Other classes
 * replace the segments, while consumers see them through the interface as a read-only observable
 * dictionary. UpdateAxis rebinds the axes, main axis and value without rebuilding the label
 * properties.
 */
using Minoza.Model.Layout.Axes;
using Minoza.Model.Display.Colors;
using Minoza.Model.Data;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Collections;
using Minoza.Model.Tool;
using Minoza.Model.Diagnostic;
using BaseUtil.Net.Utilities;

namespace Minoza.Model.Layout.Cursors
{
	internal class TwoDimensionalCursor : ITwoDimensionalCursor
	{
		public IAxis XAxis { get; private set; }

		public IAxis YAxis { get; private set; }

        public Color Color { get; private set; }

		public IValueProperty<bool> IsSelected
		{
			get { return _isSelected; }
		}

		public IValueProperty<bool> IsVisible
		{
			get { return _isVisible; }
		}

        public CursorUsage Usage { get; private set; }

        public AxisType MainAxis { get; private set; }

		public INumericProperty<double> Value { get; private set; }

		public IValueProperty<string> LabelText { get; private set; }

		public IValueProperty<bool> IsLabelVisible { get; private set; }

		IObservableReadOnlyDictionary<int, TwoDimensionalSegment> ITwoDimensionalCursor.Segments
		{
			get { return SegmentsInternal; }
		}

		/// <summary>
		/// DataCursor and the volumetric cursors write through this dictionary, replacing its
		/// content with Swap.
		/// </summary>
		public ObservableDictionary<int, TwoDimensionalSegment> SegmentsInternal { get; } = new ObservableDictionary<int, TwoDimensionalSegment>();

        /// <summary>
        /// _disposables is created before the two Create calls because both register into it. Color
        /// is set before CreateLabelText since the label property takes it.
        /// </summary>
        public TwoDimensionalCursor(IAxis xAxis, IAxis yAxis, Color color, CursorUsage usage, AxisType mainAxis, INumericProperty<double> value = null)
		{
            XAxis = xAxis;
            YAxis = yAxis;
            Color = color;
            Usage = usage;
            MainAxis = mainAxis;
			Value = value;
			_disposables = new DisposableComposite();

			IsLabelVisible = CreateIsLabelVisible();
			LabelText = CreateLabelText();
		}

        /// <summary>
        /// Value defaults to null, so a call without it clears the label source and GetLabelText
        /// then returns an empty string. Color and Usage stay unchanged.
        /// </summary>
        public void UpdateAxis(IAxis xAxis, IAxis yAxis, AxisType mainAxis, INumericProperty<double> value = null)
        {
            XAxis = xAxis;
            YAxis = yAxis;
            MainAxis = mainAxis;
            Value = value;
        }

		public void Dispose()
		{
			SegmentsInternal.Dispose();
			_isSelected.Dispose();
			_isVisible.Dispose();
			_disposables.Dispose();
		}
		
		private IValueProperty<bool> CreateIsLabelVisible()
		{
			var stringCreationSite = nameof(CreateIsLabelVisible);
			var instanceName = nameof(IsLabelVisible);
			
			var valueBuilder = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging, stringCreationSite);

			var observableValue = 
				valueBuilder
				.SetValue(false)
				.SetReadOnly(false)
				.BuildResult(instanceName + "_Value");

			_disposables.Add(observableValue);

			var valueProperty = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging, stringCreationSite)
				.SetSourceValue(observableValue)
				.BuildResult(instanceName + "_Property");

			_disposables.Add(valueProperty);
			return valueProperty;
		}

		private ValueProperty<string> CreateLabelText()
		{
			var stringCreationSite = nameof(CreateLabelText);
			var instanceName = nameof(LabelText);

			var valueBuilder = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<string>(DiagnosticSingleton.HandlePropertyLogging, stringCreationSite);

			// The label observable is given a delegate, so its text comes from GetLabelText over
			// the current Value.
			var observableValue =
				valueBuilder.SetValue(() => GetLabelText(), true)
				.BuildResult(instanceName + "_Value");

			_disposables.Add(observableValue);

			var valueProperty = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<string>(DiagnosticSingleton.HandlePropertyLogging, stringCreationSite)
				.SetSourceValue(observableValue)
				.SetColor(Color)
				.SetReadOnly(true)
				.BuildResult(instanceName + "_Property");

			_disposables.Add(valueProperty);
			return valueProperty;
		}

		/// <summary>
		/// For example, Value 3.14159 with DecimalDigits 3 formats with "N3" and gives "3.142"; a
		/// null Value gives an empty string.
		/// </summary>
		private string GetLabelText()
		{
            if (this.Value == null)
            {
                return string.Empty;
            }

            var locationValue = this.Value.Value;
            var precisionDigits = this.Value.DecimalDigits;

            return locationValue.ToString("N" + precisionDigits);
        }

		private readonly DisposableComposite _disposables;
		
		/// <summary>
		/// The cursor starts unselected and, unlike IsLabelVisible, visible. These two properties
		/// are disposed directly in Dispose rather than through _disposables.
		/// </summary>
		private readonly ValueProperty<bool> _isSelected = PropertiesUtils.CreateValueProperty(false);

        private readonly ValueProperty<bool> _isVisible = PropertiesUtils.CreateValueProperty(true);
    }
}
