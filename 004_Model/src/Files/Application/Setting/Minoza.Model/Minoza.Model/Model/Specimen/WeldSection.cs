/*
 * Wraps a business weld section's height in an editable numeric property with millimetre and inch
 * settings. The constructor seeds the property from the business height. UpdateBusinessWeldSection
 * writes later heights into that same property, SetReadOnly toggles whether it can be edited, and
 * Dispose releases it.
 */
using System;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.Specimen;
using Minoza.Model.Diagnostic;
using Minoza.Model.Tool;

namespace Minoza.Model.Specimen
{
    public class WeldSection : IWeldSection, IDisposable
    {
        private readonly NumericProperty<double> _height;

        public INumericProperty<double> Height => _height;

        public WeldSection(Minoza.BusinessCore.Specimen.IWeldSection businessWeldSection, INotificationLock notificationLock)
        {
            // Both arguments are checked before anything is built, so a null one throws
            // ArgumentNullException and no property is created.
            if (businessWeldSection == null)
            {
                throw new ArgumentNullException(nameof(businessWeldSection));
            }

            if (notificationLock == null)
            {
                throw new ArgumentNullException(nameof(notificationLock));
            }

            _height = PropertyBuilderPool.Instance
                .GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging, ".ctor")
                .SetSourceValue(businessWeldSection.Height)
                .SetReadonly(false)
                .AddUnitParameters(UnitType.mm, new[] { 0.01, 0.1, 1, 10 }, 1, 2)
                .AddUnitParameters(UnitType.inch, new[] { 0.001, 0.05, 0.5, 1 }, 0.5, 3)
                .SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
                .BuildResult("Height_Property");
            _height.UpdateDebugInformation(GetType().FullName, ".ctor");
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the true path, which Dispose uses, releases the property.
                _height?.Dispose();
            }
        }

        internal void UpdateBusinessWeldSection(Minoza.BusinessCore.Specimen.IWeldSection businessWeldSection)
        {
            // There is no null check here, so the caller must pass a non-null business section.
            _height.BoundedValue = businessWeldSection.Height;
        }

        internal virtual void SetReadOnly(bool isReadOnly)
        {
            // Subclasses can override this to include their own properties in the read-only
            // toggle.
            _height.IsReadOnly = isReadOnly;
        }
    }
}
