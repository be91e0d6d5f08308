/*
 * Converts distances from a fixed source unit into the application's current distance unit, taken
 * from Tool.Units.Instance.DistanceUnitType. The constructor seeds the converter with that unit's
 * present value and registers a trigger on the property. Each change retargets the converter and
 * then raises UnitSystemChanged, so holders can rebuild scale transforms or rescale positions.
 * Dispose releases the trigger.
 */
using System;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value.Presentation;
using FoundationCLI.Geometry3D;

namespace Minoza.Model.Tool.Converter
{
    /// <summary>
    /// This class scales the source unit into the actual unit.
    /// Automatically updates the target unit if the actual unit changes.
    /// </summary>
    internal class UnitSystemConverter : IDisposable
    {
        public EventHandler UnitSystemChanged;

        private readonly UnitConverter<double> _distanceConverter;
        private readonly PropertyChangeActionTrigger _actionTrigger;


        public UnitSystemConverter(UnitType sourceUnit)
        {
            _distanceConverter = new UnitConverter<double>(Tool.Units.Instance.DistanceUnitType.Value, sourceUnit);
            _actionTrigger = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(Tool.Units.Instance.DistanceUnitType, HandleDistanceUnitTypeChange);
        }

        /// <summary>
        /// XYZ scale.
        /// </summary>
        /// <returns>The newly created transformation matrix.</returns>
        public TransformationMatrix CreateScaleTransform()
        {
            // Converting one source unit gives the factor that is applied equally to X, Y and Z.
            double distanceScale = _distanceConverter.Convert(1);
            return TransformationMatrix.CreateScale(new Vector(distanceScale, distanceScale, distanceScale));
        }

        public double ScalePosition(float position)
        {
            return _distanceConverter.Convert(position);
        }

        public void Dispose()
        {
            _actionTrigger?.Dispose();
        }

        private void HandleDistanceUnitTypeChange(UnitType unitType)
        {
            // Retargeting happens before the event is raised, so handlers that call
            // CreateScaleTransform or ScalePosition already get the new factor.
            _distanceConverter.TargetUnit = unitType;
            UnitSystemChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
