/*
 * Holds one cursor value tagged with its axis, position type and group. Value changes are reported
 * to a model-wide callback, while PositionChanged is raised only when TriggerPositionChanged is
 * called. Extracting a setup converts the model enums to setup enums; applying a setup copies only
 * the value.
 */
using System;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Unit;
using Minoza.Model.Data;
using Minoza.Model.File;
using Minoza.Model.Setup;

namespace Minoza.Model.Position {
    internal class Position : ISetupable<PositionSetup> {
        /// <summary>
        /// Written directly by the constructor and by ApplySetup, both of which bypass the setter's
        /// notification.
        /// </summary>
        private double _value;
        private readonly Action _notifyModelSetupChanged;

        public AxisType ReferenceAxisType { get; }


        public PositionType Type { get; }


        public uint GroupId { get; }


        public double Value {
            get { return _value; }
            // The callback fires only when the new value differs, and it runs before the value is
            // stored, so a callback that reads Value still sees the old one.
            set {
                if (!value.Equals(_value)) {
                    _notifyModelSetupChanged.Invoke();
                }
                _value = value;
            }
        }

        public UnitType Unit => PositionUnitHelper.GetPositionUnit(ReferenceAxisType);

        public event EventHandler<double> PositionChanged;

        public Position(AxisType referenceAxisType, PositionType type, uint groupId, double value, Action notifyModelSetupChanged) {
            notifyModelSetupChanged.ThrowIfNull("notifyModelSetupChanged");

            ReferenceAxisType = referenceAxisType;
            Type = type;
            GroupId = groupId;
            _value = value;
            _notifyModelSetupChanged = notifyModelSetupChanged;
        }

        /// <summary>
        /// Setting Value does not raise this event, so callers must trigger it explicitly; it
        /// passes the current value.
        /// </summary>
        public void TriggerPositionChanged() {
            PositionChanged?.Invoke(this, _value);
        }

        public PositionSetup ExtractSetup() {
            return new PositionSetup() {
                Value = _value,
                Type = SetupEnumsConverter.Convert(Type),
                ReferenceAxisType = SetupEnumsConverter.Convert(ReferenceAxisType)
            };
        }

        public void ApplySetup(PositionSetup newSetup) {
            _value = newSetup.Value;
        }

        public bool CompareSetup(PositionSetup setupToCompare) {
            return setupToCompare.Equals(ExtractSetup());
        }
    }
}
