/*
 * Builds an Indication from the live state of a group. It starts with key entries for scan, index
 * and a formation-specific position, followed by one entry per reading in every reading list.
 * Create takes either the current group or a group looked up by identifier, and both paths go
 * through InternalCreate. InternalCreate also raises ScreenShotEvent so that a subscriber can
 * supply the image. Every entry comes from one shared IndicationEntryBuilder that is Reset before
 * each use, so entries must not be built concurrently. The defect type list is created once in the
 * constructor and passed to each indication.
 */
namespace Minoza.Model.Indication
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using BaseUtil.Net.Collections;
    using BaseUtil.Net.Unit;

    using DefectTypeDataSource;

    using Minoza.Model.Data;
    using Minoza.Model.Reading;
    using Minoza.Model.Position;
    using Minoza.Model.UltrasoundTechnology;
    using Minoza.Model.Extensions;

    internal class IndicationFactory : IIndicationFactory
    {
        private readonly IInternalGroups _groups;
        /// <summary>
        /// Nested lists of readings; every reading of every inner list becomes an entry of each new
        /// indication.
        /// </summary>
        private readonly IObservableReadOnlyList<IObservableReadOnlyList<IInternalReading>> _readings;
        private readonly IndicationEntryBuilder _builder;
        /// <summary>
        /// Created once and handed to every Indication as its defect type choices.
        /// </summary>
        private readonly List<IDefectType> _defectTypes;

        /// <summary>
        /// Raised once per created indication with fresh args; the handler's ScreenShot becomes the
        /// indication's Image.
        /// </summary>
        public event EventHandler<ScreenShotEventArgs> ScreenShotEvent;

        public IndicationFactory(IInternalGroups groups, IObservableReadOnlyList<IObservableReadOnlyList<IInternalReading>> readings, IReadingSource readingSource)
        {
            if (groups == null)
            {
                throw new ArgumentNullException("groups");
            }
            if (readings == null)
            {
                throw new ArgumentNullException("readings");
            }

            this._groups = groups;
            this._readings = readings;

            // readingSource is checked for null by the builder's constructor rather than here.
            this._builder = new IndicationEntryBuilder(readingSource);

            this._defectTypes = DefectTypeUtils.CreateDefectTypes(new DefectTypeSource());
        }

        public Indication Create(IndicationIdentifier id)
        {
            var group = this._groups.GetCurrentGroup();
            return this.InternalCreate(id, group);
        }

        public Indication Create(IndicationIdentifier id, uint groupIdentifier)
        {
            IInternalGroup group;
            // Throws ArgumentException when no group has groupIdentifier, instead of falling back
            // to the current group.
            if (!this._groups.TryGetById(groupIdentifier, out group))
            {
                throw new ArgumentException("This group was not found", "groupIdentifier");
            }

            return this.InternalCreate(id, group);
        }
        private Indication InternalCreate(IndicationIdentifier id, IInternalGroup group)
        {
            // GroupInformation is built from the group's ID, current auto name value and user
            // name.
            var result = new Indication(id, new GroupInformation(group.ID,group.AutoName.Value, group.UserName), this._defectTypes);

            // Key entries are added before reading entries, so the entry list starts with scan and
            // index.
            var entries = new List<IndicationEntry>();
            entries.AddRange(CreateKeyEntries(group));
            entries.AddRange(CreateReadingEntries(group));

            result.InternalEntries.AddRange(entries);

            // Without a subscriber the args stay as constructed, and Image takes their ScreenShot
            // as it is.
            var screenShot = new ScreenShotEventArgs();
            if (this.ScreenShotEvent != null)
            {
                this.ScreenShotEvent(this, screenShot);
            }

            result.Image = screenShot.ScreenShot;

            return result;
        }

        /// <summary>
        /// Scan and index are always present, and the formation type decides a third key entry.
        /// Contact, Sectorial and Compound add an angle, the three linear variants add a VPA, Depth
        /// adds a depth entry when a position exists, and None adds nothing. An unknown formation
        /// type throws ArgumentOutOfRangeException.
        /// </summary>
        private IEnumerable<IndicationEntry> CreateKeyEntries(IInternalGroup group)
        {
            var entries = new List<IndicationEntry>
                          {
                              this.CreateScanEntry(group),
                              this.CreateIndexEntry(group)
                          };

            switch (group.FormationSettings.Type.Value)
            {
                case FormationType.None:
                    break;
                case FormationType.Contact:
                    entries.Add(this.CreateAngleEntry(group.FormationSettings.Conventional.Value.Contexts));
                    break;
                case FormationType.Linear:
                case FormationType.TemporallyLinear:
                case FormationType.TemporallyAndSpatiallyLinear:
                    entries.Add(this.CreateVpaEntry(group.FormationSettings.Linear.Value.Contexts));
                    break;
                case FormationType.Sectorial:
                    entries.Add(this.CreateAngleEntry(group.FormationSettings.Sectorial.Value.Contexts));
                    break;
                case FormationType.Compound:
                    entries.Add(this.CreateAngleEntry(group.FormationSettings.Compound.Value.Contexts));
                    break;
                case FormationType.Depth:
                    var depthEntry = this.TryCreateDepthEntry(group);
                    if (depthEntry != null)
                    {
                        entries.Add(depthEntry);
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException("FormationType");
            }

            return entries;
        }

        private IndicationEntry CreateScanEntry(IInternalGroup group)
        {
            var scanValue = group.ScanDataCursor.Position;
            return this._builder.Reset()
                                .SetValue(scanValue.Value)
                                .SetUnit(scanValue.Unit)
                                .SetIsKeyInformation(true)
                                .SetType(EntryType.Create(DataPositionType.Scan))
                                .BuildResult();
        }

        private IndicationEntry CreateIndexEntry(IInternalGroup group)
        {
            // Only the TemporallyAndSpatiallyLinear formation reads the index from the index data
            // cursor; every other formation uses the probe assembly's mechanical index offset.
            var indexValue = group.FormationSettings.Type.Value == FormationType.TemporallyAndSpatiallyLinear
                                 ? group.IndexDataCursor.Position
                                 : group.SourceProbeAssembly.Value.MechanicalSettings.IndexOffset;
            return this._builder.Reset()
                                .SetValue(indexValue.Value)
                                .SetUnit(indexValue.Unit)
                                .SetIsKeyInformation(true)
                                .SetType(EntryType.Create(DataPositionType.Index))
                                .BuildResult();
        }

        private IndicationEntry TryCreateDepthEntry(IInternalGroup group)
        {
            // Depth comes from the first ParentDepth position on the UT axis. With no such
            // position, the depth entry is left out rather than failing.
            var positions = group.PositionList.GetPositions(AxisType.UT, PositionType.ParentDepth);
            if (!positions.Any())
            {
                return null;
            }

            var referencePosition = positions[0];
            return this.CreatePositionEntry(referencePosition, EntryType.Create(DataPositionType.Depth));
        }

        private IndicationEntry CreatePositionEntry(Minoza.Model.Position.Position position, EntryType type)
        {
            return this._builder.Reset()
                                .SetValue(position.Value)
                                .SetUnit(position.Unit)
                                .SetIsKeyInformation(true)
                                .SetType(type)
                                .BuildResult();
        }

        private IndicationEntry CreateAngleEntry(IContextCollection contexts)
        {
            return this._builder.Reset()
                                .SetValue(contexts.ContextSelector.CurrentContextAngle.Value)
                                .SetUnit(contexts.ContextSelector.CurrentContextAngle.Unit)
                                .SetIsKeyInformation(true)
                                .SetType(EntryType.Create(DataPositionType.Angle))
                                .BuildResult();
        }

        /// <summary>
        /// No SetUnit call here, and _isLength is false after Reset, so the VPA value is stored
        /// without length conversion.
        /// </summary>
        private IndicationEntry CreateVpaEntry(IContextCollection contexts)
        {
            return this._builder.Reset()
                                .SetValue(contexts.ContextSelector.CurrentContextVPA.Value)
                                .SetIsKeyInformation(true)
                                .SetType(EntryType.Create(DataPositionType.VPA))
                                .BuildResult();
        }

        private IEnumerable<IndicationEntry> CreateReadingEntries(IInternalGroup group)
        {
            var entries = new List<IndicationEntry>();

            // Entries follow the order of the outer list, then of each inner list.
            foreach (var listOfReadings in this._readings)
            {
                entries.AddRange(listOfReadings.Select(reading => this.CreateReadingEntry(reading, group)));
            }

            return entries;
        }

        private IndicationEntry CreateReadingEntry(IInternalReading reading, IInternalGroup group)
        {
            // Ultrasound readings are converted through the depth cursor unit converter of the
            // group's A-scan window, so they appear in that converter's target unit. Other
            // readings keep their source value and unit.
            if (IsUltrasoundReading(reading.Type))
            {
                var converter = group.InternalFormationSettings.GetInternalUltrasoundFormation().InternalAScanWindow.UltrasoundUnitTypeSettings.DepthCursorUnitConverter;
                return this.CreateReadingEntry(reading, converter);
            }

            return this.CreateReadingEntry(reading);
        }

        private static bool IsUltrasoundReading(ReadingType readingType)
        {
            // Only the depth, projection and surface ultrasound reading types count.
            return readingType == ReadingType.UltrasoundDepth
                   || readingType == ReadingType.UltrasoundProjection
                   || readingType == ReadingType.UltrasoundSurface;
        }

        private IndicationEntry CreateReadingEntry(IInternalReading reading)
        {
            return this._builder.Reset()
                                .SetValue(reading.SourceValue)
                                .SetUnit(reading.SourceUnit)
                                .SetIsKeyInformation(false)
                                .SetType(EntryType.Create(reading.Type, reading.ReadingDescriptor.GetGateInfo()))
                                .SetStatus(reading.Status.Value)
                                .BuildResult();
        }

        private IndicationEntry CreateReadingEntry(IInternalReading reading, IUnitConverter<double> converter)
        {
            // The converted value is set before the target unit, so if that unit is a distance the
            // builder converts it once more to millimetres for storage.
            return this._builder.Reset()
                                .SetValue(converter.Convert(reading.SourceValue))
                                .SetUnit(converter.TargetUnit)
                                .SetIsKeyInformation(false)
                                .SetType(EntryType.Create(reading.Type, reading.ReadingDescriptor.GetGateInfo()))
                                .SetStatus(reading.Status.Value)
                                .BuildResult();
        }
    }
}
