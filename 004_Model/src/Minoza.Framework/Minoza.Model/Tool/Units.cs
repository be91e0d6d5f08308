/*
 * Holds the application-wide unit settings: a chosen unit system plus one unit-type choice per
 * measured quantity. The unit system choice reads a private field and writes through
 * ChangeUnitSystem. That method looks up the matching unit type in the static Metric and English
 * tables and pushes it into each dependent property. Time has a single option, Millisecond, and
 * does not follow the unit system. The other properties start on their Metric entry and offer both
 * entries of their table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using Minoza.Model.Display;

namespace Minoza.Model.Tool
{
    internal sealed class Units
    {
        private static Units _instance;
        /// <summary>
        /// Created lazily on first access and reused afterwards.
        /// </summary>
        public static Units Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Units();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Each table maps a unit system to the unit type used for one quantity. Only Metric and
        /// English have entries, so any other UnitSystem value makes the indexer in
        /// ChangeUnitSystem throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<UnitSystem, UnitType> DistanceUnitTypes = new Dictionary<UnitSystem, UnitType>
        {
            {UnitSystem.Metric, UnitType.MetricDistance},
            {UnitSystem.English, UnitType.EnglishDistance}
        };

        private static readonly Dictionary<UnitSystem, UnitType> VelocityUnitTypes = new Dictionary<UnitSystem, UnitType>
        {
            {UnitSystem.Metric, UnitType.MetricVelocity},
            {UnitSystem.English, UnitType.EnglishVelocity}
        };

        private static readonly Dictionary<UnitSystem, UnitType> ScanSpeedUnitTypes = new Dictionary<UnitSystem, UnitType>
        {
            {UnitSystem.Metric, UnitType.MetricScanSpeed},
            {UnitSystem.English, UnitType.EnglishScanSpeed}
        };

        private static readonly Dictionary<UnitSystem, UnitType> StepPerDistanceUnitTypes = new Dictionary<UnitSystem, UnitType>
        {
            {UnitSystem.Metric, UnitType.MetricStepsPerDistance},
            {UnitSystem.English, UnitType.EnglishStepsPerDistance}
        };

        private static readonly Dictionary<UnitSystem, UnitType> AttenuationPerDistanceUnitTypes = new Dictionary<UnitSystem, UnitType>
        {
            {UnitSystem.Metric, UnitType.MetricAttenuationPerDistance},
            {UnitSystem.English, UnitType.EnglishAttenuationPerDistance}
        };

        /// <summary>
        /// Backing store for CurrentUnitSystem, read by its getter lambda. It starts at the enum's
        /// default value, independent of the Metric defaults chosen for the unit types.
        /// </summary>
        private UnitSystem _currentUnitSystem;
        private readonly Dictionary<UnitCategory, ChoiceProperty<UnitType>> _currentUnitTypes;

        public ChoiceProperty<UnitSystem> CurrentUnitSystem { get; }
        /// <summary>
        /// Lookup by category. Scan speed has no entry here and is reachable only through
        /// ScanSpeedUnitType.
        /// </summary>
        public IReadOnlyDictionary<UnitCategory, ChoiceProperty<UnitType>> CurrentUnitTypes => _currentUnitTypes;

        public ChoiceProperty<UnitType> TimeUnitType { get; }
        public ChoiceProperty<UnitType> DistanceUnitType { get; }
        public ChoiceProperty<UnitType> VelocityUnitType { get; }
        public ChoiceProperty<UnitType> ScanSpeedUnitType { get; }
        public ChoiceProperty<UnitType> StepPerDistanceUnitType { get; }
        public ChoiceProperty<UnitType> AttenuationPerDistanceUnitType { get; }

        private Units()
        {
            // The value reads _currentUnitSystem and routes writes to ChangeUnitSystem, offering
            // every declared UnitSystem member.
            var unitSystemValue = ValueBuilderPool.Instance.GetChoiceValueBuilderInstance<UnitSystem>(null)
                .SetValue(() => _currentUnitSystem, ChangeUnitSystem)
                .SetAvailableItemsLocal(Enum.GetValues(typeof(UnitSystem)).Cast<UnitSystem>()).BuildResult();
            CurrentUnitSystem = PropertyBuilderPool.Instance.GetChoicePropertyBuilderInstance<UnitSystem>(null).SetSourceValue(unitSystemValue).BuildResult();

            // One-item choice, so the time unit stays Millisecond.
            var timeUnitTypeValue = ValueBuilderPool.Instance.GetChoiceValueBuilderInstance<UnitType>(null).SetValue(UnitType.Millisecond).SetAvailableItemsLocal(new[] {UnitType.Millisecond}).BuildResult();
            TimeUnitType = new ChoicePropertyBuilder<UnitType>().SetSourceValue(timeUnitTypeValue).BuildResult();

            // Available items are both table values, so switching systems can move the value
            // between them.
            var distanceUnitTypeValue = new ChoiceValueBuilder<UnitType>().SetValue(DistanceUnitTypes[UnitSystem.Metric]).SetAvailableItemsLocal(DistanceUnitTypes.Values).BuildResult();
            DistanceUnitType = new ChoicePropertyBuilder<UnitType>().SetSourceValue(distanceUnitTypeValue).BuildResult();

            var velocityUnitTypeValue = new ChoiceValueBuilder<UnitType>().SetValue(VelocityUnitTypes[UnitSystem.Metric]).SetAvailableItemsLocal(VelocityUnitTypes.Values).BuildResult();
            VelocityUnitType = new ChoicePropertyBuilder<UnitType>().SetSourceValue(velocityUnitTypeValue).BuildResult();

            var scanSpeedUnitTypeValue = new ChoiceValueBuilder<UnitType>().SetValue(ScanSpeedUnitTypes[UnitSystem.Metric]).SetAvailableItemsLocal(ScanSpeedUnitTypes.Values).BuildResult();
            ScanSpeedUnitType = new ChoicePropertyBuilder<UnitType>().SetSourceValue(scanSpeedUnitTypeValue).BuildResult();

            var stepPerDistanceUnitTypeValue = new ChoiceValueBuilder<UnitType>().SetValue(StepPerDistanceUnitTypes[UnitSystem.Metric]).SetAvailableItemsLocal(StepPerDistanceUnitTypes.Values).BuildResult();
            StepPerDistanceUnitType = new ChoicePropertyBuilder<UnitType>().SetSourceValue(stepPerDistanceUnitTypeValue).BuildResult();

            var attenuationPerDistanceUnitTypeValue = new ChoiceValueBuilder<UnitType>().SetValue(AttenuationPerDistanceUnitTypes[UnitSystem.Metric]).SetAvailableItemsLocal(AttenuationPerDistanceUnitTypes.Values).BuildResult();
            AttenuationPerDistanceUnitType = new ChoicePropertyBuilder<UnitType>().SetSourceValue(attenuationPerDistanceUnitTypeValue).BuildResult();

            _currentUnitTypes = new Dictionary<UnitCategory, ChoiceProperty<UnitType>>
            {
                {UnitCategory.Time, TimeUnitType},
                {UnitCategory.Distance, DistanceUnitType},
                {UnitCategory.Velocity, VelocityUnitType},
                {UnitCategory.StepsPerDistance, StepPerDistanceUnitType},
                {UnitCategory.AttenuationPerDistance, AttenuationPerDistanceUnitType}
            };
        }

        /// <summary>
        /// Example: setting CurrentUnitSystem to English sets DistanceUnitType to EnglishDistance,
        /// VelocityUnitType to EnglishVelocity, and likewise for scan speed, steps per distance and
        /// attenuation, while TimeUnitType remains Millisecond.
        /// </summary>
        private void ChangeUnitSystem(UnitSystem unitSystem)
        {
            // Stored first, so the getter lambda already returns the new system while the
            // unit-type properties below change.
            _currentUnitSystem = unitSystem;

            DistanceUnitType.Value = DistanceUnitTypes[unitSystem];
            VelocityUnitType.Value = VelocityUnitTypes[unitSystem];
            ScanSpeedUnitType.Value = ScanSpeedUnitTypes[unitSystem];
            StepPerDistanceUnitType.Value = StepPerDistanceUnitTypes[unitSystem];
            AttenuationPerDistanceUnitType.Value = AttenuationPerDistanceUnitTypes[unitSystem];
        }
    }
}
