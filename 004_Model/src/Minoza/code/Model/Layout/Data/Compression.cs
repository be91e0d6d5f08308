/*
 * Tracks whether compression is active on X, on Y, and on either, as three observable properties.
 * The X and Y values read and write private fields, and each of their setters notifies the
 * combined value. The combined value then recomputes IsActive as X or Y, reading through the X and
 * Y properties. Dispose releases the three properties.
 */
namespace Minoza.Model.Layout.Data
{
    using BaseUtil.Net.Value;
    using BaseUtil.Net.Value.Builder;
    using BaseUtil.Net.Value.Presentation;
    using Minoza.Model.Diagnostic;

    internal sealed class Compression : ICompression
    {
        public IValueProperty<bool> IsActiveOnX => _isActiveOnXProperty;

        public IValueProperty<bool> IsActiveOnY => _isActiveOnYProperty;

        public IValueProperty<bool> IsActive => _isActiveProperty;

        public Compression()
        {
            _isActiveOnX = false;
            _isActiveOnY = false;

            // The two pooled builders are reused for all three values and properties, and only the
            // first build chains call Reset.
            var observableValueBuilder = BaseUtil.Net.Utilities.ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging, ".ctor");
            var valuePropertyBuilder = BaseUtil.Net.Utilities.PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging, ".ctor");

            // Initialize IsActiveOnX Properties
            var observableValue = observableValueBuilder
                .Reset()
                .SetValue(() => _isActiveOnX, SetActiveOnX)
                .BuildResult("IsActiveOnX_Value");

            _isActiveOnXProperty = valuePropertyBuilder
                .Reset()
                .SetSourceValue(observableValue)
                .BuildResult("IsActiveOnX_Property");

            // Initialize IsActiveOnY Properties
            observableValue = observableValueBuilder
                .SetValue(() => _isActiveOnY, SetActiveOnY)
                .BuildResult("IsActiveOnY_Value");

            _isActiveOnYProperty = valuePropertyBuilder
                .SetSourceValue(observableValue)
                .BuildResult("IsActiveOnY_Property");

            // Initialize IsActive Properties
            _isActiveObservableValue = observableValueBuilder
                .SetValue(IsEitherActive, forceNotifyChanges: true)
                .BuildResult("IsActive_Value");

            _isActiveProperty = valuePropertyBuilder
                .SetSourceValue(_isActiveObservableValue)
                .BuildResult("IsActive_Property");
        }

        public void Dispose()
        {
            _isActiveOnXProperty?.Dispose();
            _isActiveOnYProperty?.Dispose();
            _isActiveProperty?.Dispose();
        }

        private void SetActiveOnX(bool active)
        {
            // The field is written before the notification because the notification makes IsActive
            // recompute, and that must see the new value; e.g. X set true while Y is false turns
            // IsActive true.
            _isActiveOnX = active;

            _isActiveObservableValue.NotifyValuePropertyChanged();
        }

        private void SetActiveOnY(bool active)
        {
            _isActiveOnY = active;

            _isActiveObservableValue.NotifyValuePropertyChanged();
        }

        /// <summary>
        /// Reads through the X and Y properties rather than the fields, so it returns whatever
        /// those properties report.
        /// </summary>
        private bool IsEitherActive() => IsActiveOnX.Value || IsActiveOnY.Value;

        private bool _isActiveOnX;

        private bool _isActiveOnY;

        private readonly ValueProperty<bool> _isActiveOnXProperty;

        private readonly ValueProperty<bool> _isActiveOnYProperty;

        private readonly ValueProperty<bool> _isActiveProperty;

        private readonly ObservableValue<bool> _isActiveObservableValue;
    }
}
