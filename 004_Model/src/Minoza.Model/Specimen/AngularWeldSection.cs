/*
 * Wraps a business angular weld section for the view and adds an editable Angle property in
 * degrees on top of the base weld section. The constructor seeds Angle from the business object.
 * UpdateBusinessAngularWeldSection later switches the base to a new business object and copies its
 * angle. SetReadOnly and Dispose pass on to Angle after or before the base does its own work.
 */
using System;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.Specimen;
using Minoza.Model.Diagnostic;

namespace Minoza.Model.Specimen
{
    /// <summary>
    /// View model class for an angular weld section.
    /// </summary>
    public class AngularWeldSection : WeldSection, IAngularWeldSection
    {
        private readonly NumericProperty<double> _angle;

        public INumericProperty<double> Angle
        {
            get { return _angle; }
        }

        public AngularWeldSection(Minoza.BusinessCore.Specimen.IAngularWeldSection businessAngularWeldSection, INotificationLock notificationLock)
            : base(businessAngularWeldSection, notificationLock)
        {
            if (businessAngularWeldSection == null)
            {
                throw new ArgumentNullException(nameof(businessAngularWeldSection));
            }

            if (notificationLock == null)
            {
                throw new ArgumentNullException(nameof(notificationLock));
            }

            // Angle starts from the business Angle, is editable, and uses degree units. The array
            // and the numbers after it are passed to the builder as its unit parameters.
            _angle = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging)
                .SetSourceValue(businessAngularWeldSection.Angle)
                .SetReadonly(false)
                .AddUnitParameters(UnitType.AngleDegree, new[] { 0.1, 1d, 5d }, 1d, 1)
                .SetUnit(UnitType.AngleDegree)
                .BuildResult("Angle_Property");

            _angle.UpdateDebugInformation(GetType().FullName);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _angle.Dispose();
            }
            base.Dispose(disposing);
        }

        internal void UpdateBusinessAngularWeldSection(Minoza.BusinessCore.Specimen.IAngularWeldSection businessAngularWeldSection)
        {
            UpdateBusinessWeldSection(businessAngularWeldSection);
            // The new business object is not null-checked here, so a null argument fails when its
            // Angle is read.
            _angle.BoundedValue = businessAngularWeldSection.Angle;
        }

        internal override void SetReadOnly(bool isReadOnly)
        {
            base.SetReadOnly(isReadOnly);
            // Angle is not covered by the base call, so it is set here to keep it in step with the
            // rest of the section.
            _angle.IsReadOnly = isReadOnly;
        }
    }
}
