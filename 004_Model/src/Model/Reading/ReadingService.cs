/*
 * Lists the reading definitions that fit the currently selected group, grouped either by
 * measurement mode or by reading category. For each reading type, the reading source's requirement
 * is checked against the selected group's technology, inspection technique, gate availability and
 * feature flag. Each available type then becomes a definition paired with a thickness source built
 * from gate data. That gate data comes from the injected delegates, which are called again on
 * every request, so the results follow the current gate settings. When a gate is synchronized, a
 * second measure is added on the gate it is synchronized to.
 */
namespace Minoza.Model.Reading
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using BaseUtil.Net.Extensions;
    using BaseUtil.Net.Value.Presentation;

    using Minoza.Model.UltrasoundTechnology;
    using Minoza.Model.UltrasoundTechnology.Gate;

    /// <summary>
    /// Service for readings informations according to the specific parameters
    /// </summary>
    public class ReadingService : IReadingService
    {
        #region Fields
        private readonly IReadingSource _readingSource;

        /// <summary>
        /// Called only for CustomReading, and called anew each time such a definition is built.
        /// </summary>
        private readonly Func<IThicknessSource> _thicknessSourceGetter;

        /// <summary>
        /// Returns the event type and peak type for a gate. Every call to GetMeasureInfo goes
        /// through this delegate.
        /// </summary>
        private readonly Func<GateID, Tuple<GateEventType, GatePeakType>> _gateInfosGetter;

        private readonly IChoiceProperty<IGroup> _groupSelector;
        /// <summary>
        /// Decides whether a thickness reading gets a second measure, through
        /// GetReadingWithSynchronization.
        /// </summary>
        private readonly Func<GateID, GateSynchronizationType> _gateSynchronizationTypeGetter;
        #endregion

        #region Constructors
        public ReadingService(IReadingSource readingSource,
                              Func<IThicknessSource> thicknessSourceGetter,
                              Func<GateID, Tuple<GateEventType, GatePeakType>> gateInfosGetter,
                              Func<GateID, GateSynchronizationType> gateSynchronizationTypeGetter,
                              IChoiceProperty<IGroup> groupSelector)
        {
            readingSource.ThrowIfNull(nameof(readingSource));
            thicknessSourceGetter.ThrowIfNull(nameof(thicknessSourceGetter));
            gateInfosGetter.ThrowIfNull(nameof(gateInfosGetter));
            groupSelector.ThrowIfNull(nameof(groupSelector));
            gateSynchronizationTypeGetter.ThrowIfNull(nameof(gateSynchronizationTypeGetter));

            _readingSource = readingSource;
            _thicknessSourceGetter = thicknessSourceGetter;
            _gateInfosGetter = gateInfosGetter;
            _groupSelector = groupSelector;
            _gateSynchronizationTypeGetter = gateSynchronizationTypeGetter;
        }
        #endregion

        /// <summary>
        /// A mode is included only when every one of its reading types is available. For example, a
        /// mode with 3 types of which 2 pass is left out entirely. A mode with no reading types is
        /// also left out, because the count must be above zero.
        /// </summary>
        public IDictionary<MeasurementModeDefinition, IEnumerable<ReadingDefinition>> GetReadingDefinitionsByMeasurementMode()
        {
            var result = new Dictionary<MeasurementModeDefinition, IEnumerable<ReadingDefinition>>();

            foreach (var measurementMode in _readingSource.MeasurementModes)
            {
                var measurementModeDefinition = _readingSource.GetMeasurementModeDefinition(measurementMode);
                var readingTypesInMeasurementMode = _readingSource.GetReadingsByMeasurementMode(measurementMode);

                // Evaluated once with ToList, so the count comparison below uses a fixed list.
                var readingDefinitions = (from readingType in readingTypesInMeasurementMode
                                          where IsReadingAvailable(_groupSelector.Value, readingType)
                                          select GetReadingDefinition(readingType)).ToList();

                if (readingDefinitions.Count > 0 && readingTypesInMeasurementMode.Count == readingDefinitions.Count)
                {
                    result.Add(measurementModeDefinition, readingDefinitions);
                }
            }

            return result;
        }

        /// <summary>
        /// A category is kept when at least one of its reading types is available, and only the
        /// available types are listed. For example, 2 available out of 3 gives a category with 2
        /// definitions, unlike the all-or-nothing rule for measurement modes.
        /// </summary>
        public IDictionary<ReadingCategoryDefinition, IEnumerable<ReadingDefinition>> GetReadingDefinitionsByCategory()
        {
            var result = new Dictionary<ReadingCategoryDefinition, IEnumerable<ReadingDefinition>>();

            foreach (var readingCategory in _readingSource.ReadingCategories)
            {
                var readingCategoryDefinition = _readingSource.GetReadingCategoryDefinition(readingCategory);

                var readingDefinitions = (from readingType in _readingSource.GetReadingsByCategory(readingCategory)
                                          where IsReadingAvailable(_groupSelector.Value, readingType)
                                          select GetReadingDefinition(readingType)).ToList();

                if (readingDefinitions.Count > 0)
                {
                    result.Add(readingCategoryDefinition, readingDefinitions);
                }
            }

            return result;
        }

        /// <summary>
        /// Uses the enum's name as the mode key, so the enum name has to match the mode strings of
        /// the reading source. Unlike the methods above, it applies no availability filter.
        /// </summary>
        public IEnumerable<ReadingType> GetReadingTypes(MeasurementMode measurementMode)
        {
            return _readingSource.GetReadingsByMeasurementMode(measurementMode.ToString());
        }

        #region Private
        /// <summary>
        /// A reading with no requirement counts as available. The group argument is used only for
        /// the gate check, while technology and technique are read from the selector's current
        /// value. The non-short-circuit &amp; means every check runs even after an earlier one has
        /// failed.
        /// </summary>
        private bool IsReadingAvailable(IGroup group, ReadingType readingType)
        {
            var requirement = ReadingsConfiguratorBase.GetReadingRequirement(readingType);
            if (requirement == null)
            {
                return true;
            }

            var groupTechnology = _groupSelector.Value.GroupTechnology.Value;
            // This is null when the group has no conventional settings value, and in that case the
            // inspection technique check is skipped.
            var inspectionTechnique = _groupSelector.Value.FormationSettings.Conventional.Value?.InspectionTechnique.Value;

            var isReadingAvailable = requirement.IsGroupTechnologyRequirementMet(groupTechnology);

            if (inspectionTechnique != null)
            {
                isReadingAvailable = isReadingAvailable & requirement.IsInspectionTechniqueRequirementMet(inspectionTechnique.Value);
            }

            if (requirement.NeedAtLeastOneGateAvailable)
            {
                isReadingAvailable = isReadingAvailable & requirement.IsNeedAtLeastOneGateAvailableRequirementMet(group);
            }

            // Applied last, so a disabled feature hides the reading regardless of the other
            // results.
            isReadingAvailable = isReadingAvailable & requirement.FeatureEnabled;

            return isReadingAvailable;
        }

        /// <summary>
        /// Chooses which gate the thickness source measures. Gate 1 and gate 2 readings use their
        /// own gate. Thickness readings may add a synchronization measure. GLine1Velocity,
        /// OlyUTThickness and MultiEchoThickness use GateI. CustomReading uses the injected source,
        /// and any other type gets a null source.
        /// </summary>
        private ReadingDefinition GetReadingDefinition(ReadingType reading)
        {
            switch (reading)
            {
                case ReadingType.GLine1Thickness:
                    return GetReadingWithSynchronization(ReadingType.GLine1Thickness, GateID.Gate1);
                case ReadingType.GLine1Propagation:
                case ReadingType.G1Height:
                case ReadingType.G1Peak:
                case ReadingType.G1Width:
                case ReadingType.GLine1Amplitude:
                case ReadingType.GLine1BEvent:
                case ReadingType.G1SoundPath:
                case ReadingType.G1Time:
                    return _readingSource.GetReadingDefinition(reading, new ThicknessSource(this.GetMeasureInfo(GateID.Gate1), null));

                case ReadingType.GLine2Thickness:
                    return GetReadingWithSynchronization(ReadingType.GLine2Thickness, GateID.Gate2);
                case ReadingType.GLine2Propagation:
                case ReadingType.G2Height:
                case ReadingType.G2Peak:
                case ReadingType.G2Width:
                case ReadingType.GLine2Amplitude:
                case ReadingType.GLine2BEvent:
                case ReadingType.G2SoundPath:
                case ReadingType.G2Time:
                    return _readingSource.GetReadingDefinition(reading, new ThicknessSource(this.GetMeasureInfo(GateID.Gate2), null));

                case ReadingType.GLine1Velocity:
                case ReadingType.OlyUTThickness:
                case ReadingType.MultiEchoThickness:
                    return _readingSource.GetReadingDefinition(reading, new ThicknessSource(this.GetMeasureInfo(GateID.GateI), null));

                case ReadingType.CustomReading:
                    return _readingSource.GetReadingDefinition(reading, this._thicknessSourceGetter());

                default:
                    return _readingSource.GetReadingDefinition(reading, null);
            }
        }

        /// <summary>
        /// With NoSync the source has a single measure on the gate. Otherwise the second measure
        /// comes from the synchronization type, and the gate's own measure stays first.
        /// </summary>
        private ReadingDefinition GetReadingWithSynchronization(ReadingType reading, GateID gateId)
        {
            var synchronization = _gateSynchronizationTypeGetter(gateId);

            if (synchronization == GateSynchronizationType.NoSync)
            {
                return _readingSource.GetReadingDefinition(reading, new ThicknessSource(this.GetMeasureInfo(gateId), null));
            }

            return _readingSource.GetReadingDefinition(reading, new ThicknessSource(this.GetMeasureInfo(gateId), this.GetMeasureFromSynchronization(synchronization)));
        }

        private IThicknessMeasure GetMeasureInfo(GateID gateId)
        {
            // Item1 is the event type and Item2 is the peak type, in the order the
            // ThicknessMeasure constructor takes them.
            var gateEventTypeAndPeak = this._gateInfosGetter(gateId);
            return new ThicknessMeasure(gateId, gateEventTypeAndPeak.Item1, gateEventTypeAndPeak.Item2);
        }

        /// <summary>
        /// Maps each synchronization type to a fixed gate, event and peak. For example, Gate2Rising
        /// gives Gate1 with RisingFlank and FlankPeak. NoSync is handled by the caller, and any
        /// value not listed here throws.
        /// </summary>
        private IThicknessMeasure GetMeasureFromSynchronization(GateSynchronizationType synchronizationType)
        {
            switch (synchronizationType)
            {
                case GateSynchronizationType.Gate1Front:
                    return new ThicknessMeasure(GateID.GateI, GateEventType.FrontDet, GatePeakType.FlankPeak);
                case GateSynchronizationType.Gate2Rising:
                    return new ThicknessMeasure(GateID.Gate1, GateEventType.RisingFlank, GatePeakType.FlankPeak);
                case GateSynchronizationType.Gate2Peak:
                    return new ThicknessMeasure(GateID.Gate1, GateEventType.FrontDet, GatePeakType.FlankPeak);
                default:
                    throw new ArgumentOutOfRangeException(nameof(synchronizationType), synchronizationType, null);
            }
        }
        #endregion
    }
}
