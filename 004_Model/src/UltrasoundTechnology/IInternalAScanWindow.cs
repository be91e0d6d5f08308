/*
 * Internal A-scan window with an observable unit type, unit settings and a read-only flag. It also
 * has calls to switch context by id, apply a group setup and set the window.
 */
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using Minoza.Model.Setup;

namespace Minoza.Model.UltrasoundTechnology
{
    internal interface IInternalAScanWindow : IAScanWindow
    {
        IObservableValue<UnitType> UnitType { get; }

        IInternalUltrasoundUnitTypeSettings UltrasoundUnitTypeSettings { get; }

        IObservableValue<bool> IsReadOnly { get; }

        void UpdateCurrentContext(int currentContextId);

        void ApplySetup(GroupSetup groupSetup);

        /// <summary>
        /// Sets start, range, point quantity, an auto point-quantity flag and a reference angle in
        /// one call.
        /// </summary>
        void SetWindow(double start, double range, int pointQuantity, bool autoPointQuantity, double referenceAngle);
    }
}
