/*
 * Builds and owns the reading pipeline for the selected group: the descriptor factory, reading
 * service, configurator factory, reading configurator, setter and active-readings accessor, all
 * created once in the constructor. Gate lookups for the factory and service come back through this
 * class and read the current group's C-scan gate selector on each call. On a group change,
 * SetCurrentGroup points the configurator factory and configurator at the group and resynchronizes
 * the reading list. ConfigureReadings links the readings data stream to the acquisition controller
 * before configuring. Dispose releases the accessor, configurator factory and configurator.
 */
using System;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Value.Presentation;
using Utils = Minoza.Model.Tool.PropertiesUtils;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Playback;
using Minoza.Model.Position;
using Minoza.Model.Specimen;
using Minoza.Model.Setup;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Gate;
using Minoza.Model.Probe;
using System.Linq;
using Minoza.Model.Data;

namespace Minoza.Model.Reading
{
	internal class ReadingsSettings : IReadingsSettings, IDisposable
	{
		private readonly ReadingConfiguratorFactory _readingConfiguratorFactory;
		private readonly IInternalGroups _groups;
		private readonly IInternalAcquisitionController _acquisitionController;
		private readonly IBusinessPipelineConfigurator _businessPipelineConfigurator;
		private readonly ReadingsConfigurator _readingConfigurator;
        /// <summary>
        /// Exposed as ReadingsSetter and built on the same configurator as the other members.
        /// </summary>
        private readonly ReadingsSetter _readingsSynchronizer;
		private readonly ActiveReadingsAccessor _activeReadingsAccessor;

		internal IReadingSource ReadingsSource { get; }
		public IReadingsSetter ReadingsSetter => _readingsSynchronizer;

		public IReadingService ReadingService { get; }

		public IChoiceProperty<IObservableReadOnlyList<IReading>> SelectedReadings => _activeReadingsAccessor.Selection;

		public IReadingSelection ReadingSelection => _readingConfigurator;

        internal ReadingDescriptorFactory ReadingDescriptorFactory { get; }
        public IReadingsConfigurator ReadingConfigurator => _readingConfigurator;

        internal TfmZoneCursorUpdater TfmZoneCursorUpdater => _readingConfigurator.TfmZoneCursorUpdater;

        internal ScanIndexZoneUpdater ScanIndexZoneUpdater => _readingConfigurator.ScanIndexZoneUpdater;

        public ReadingsSettings(IReadingSource readingSource, IInternalAcquisitionController acquisitionController,
			IInternalGroups groups, IInternalSpecimen specimen, ModelSetup modelSetup, IValueProperty<double> percentageMode,
			IBusinessPipelineConfigurator businessPipelineConfigurator,
			INumericProperty<int> thicknessEchoQuantity,
			IPositionAccessorBuilder positionAccessorBuilder,
            ICursorPositions oldCursorPositions,
            IPlaybackCommandManager playbackCommandManager, 
            bool isExecutingTests)
		{
			readingSource.ThrowIfNull(nameof(readingSource));
			acquisitionController.ThrowIfNull(nameof(acquisitionController));
			groups.ThrowIfNull(nameof(groups));
			specimen.ThrowIfNull(nameof(specimen));
			modelSetup.ThrowIfNull(nameof(modelSetup));
			percentageMode.ThrowIfNull(nameof(percentageMode));
			businessPipelineConfigurator.ThrowIfNull(nameof(businessPipelineConfigurator));
			thicknessEchoQuantity.ThrowIfNull(nameof(thicknessEchoQuantity));
			positionAccessorBuilder.ThrowIfNull(nameof(positionAccessorBuilder));

			this.ReadingsSource = readingSource;
			this._groups = groups;
			this._acquisitionController = acquisitionController;
			this._businessPipelineConfigurator = businessPipelineConfigurator;

            // The factory and the service get lambdas and this instance's gate methods, so they
            // read the current group at call time, not the group present during construction.
            this.ReadingDescriptorFactory = new ReadingDescriptorFactory(_groups.CurrentSelection,
                () => _groups.CurrentSelection.Value.ThicknessSource.Value,
                GetGateSynchronization);

            this.ReadingService = new ReadingService(readingSource, () => _groups.CurrentSelection.Value.ThicknessSource.Value, GetGateInfos, GetGateSynchronization, _groups.CurrentSelection);
                
			// Order matters here: the configurator factory needs the descriptor factory, and the
			// configurator, setter and accessor below are each built from the one created before.
			// Velocity is passed only when the group's technology is not PA. The unit type is null
			// when the group has no ultrasound formation. Both possible nulls go through
			// DefaultIfNull.
			_readingConfiguratorFactory = 
                new ReadingConfiguratorFactory(
                    acquisitionController,
                    acquisitionController, 
                    this.ReadingsSource, 
                    this.ReadingDescriptorFactory, 
                    businessPipelineConfigurator, 
                    _groups.GetCurrentGroup(), 
                    percentageMode,
                    Utils.DefaultIfNull(_groups.CurrentSelection.Value.GroupTechnology.Value != Technology.PA ? _groups.CurrentSelection.Value.Velocity.TotalVelocity : null), 
                    Utils.DefaultIfNull(_groups.CurrentSelection.Value.FormationSettings.UltrasoundFormation.Value?.AScanWindow.UltrasoundUnitType), 
                    playbackCommandManager, 
                    thicknessEchoQuantity, 
                    specimen, 
                    positionAccessorBuilder,
                    oldCursorPositions)
			    {
			        IsExecutingTests = isExecutingTests
			    };
			_readingConfigurator = _readingConfiguratorFactory.CreateInternalReadingConfigurator(_groups.GetCurrentGroup());
			_readingsSynchronizer = new ReadingsSetter(_readingConfigurator, _groups);

			// Seeded with the configurator's active readings as they stand right after it is
			// created for the current group.
			var activeReadingsAccessor = new ActiveReadingsAccessor(_readingConfigurator, _readingConfigurator.GetActiveReadings());
			this._activeReadingsAccessor = activeReadingsAccessor;
		}

		/// <summary>
		/// Disposes the accessor before the factory and the configurator it was built from.
		/// </summary>
		public void Dispose()
		{
            this._activeReadingsAccessor?.Dispose();
            this._readingConfiguratorFactory?.Dispose();
            this._readingConfigurator?.Dispose();

        }

		/// <summary>
		/// The configurator factory and the configurator are both pointed at the group from
		/// _groups.GetCurrentGroup(). The local reading list is synchronized before the list index
		/// is chosen.
		/// </summary>
		public void SetCurrentGroup(IGroup group)
		{
			_readingConfiguratorFactory.SetGroup(_groups.GetCurrentGroup());
			_readingConfigurator.SetGroup(_groups.GetCurrentGroup());

            _readingsSynchronizer.SynchronizeLocalListWithGroup();

			// Index is 0 when the group's reading selection equals its first available value and 1
			// for any other; selecting the second of three options still gives 1.
			_readingConfigurator.CurrentReadingListIndex.Value = _groups.CurrentSelection.Value.Readings.ReadingSelection.Value == _groups.CurrentSelection.Value.Readings.ReadingSelection.AvailableValues.First() ? 0 : 1;
		}

		/// <summary>
		/// Registers WriteData as the handler for Readings-frequency cycle data of the current
		/// group's ID. The resulting accessor goes to the acquisition controller before the
		/// configurator is set to the group and configures its readings.
		/// </summary>
		public void ConfigureReadings()
		{
            var groupId = _groups.CurrentSelection.Value.ID;
            IGroupDataAccessor groupDataAccessor = _businessPipelineConfigurator.SingleContextCScanData[PipelineFrequency.Readings, groupId]
                .RegisterCycleDataHandler(_acquisitionController.WriteData);
            _acquisitionController.SetReadingsGroupDataAccessor(groupDataAccessor);
            _readingConfigurator.SetGroup(_groups.GetCurrentGroup());
            _readingConfigurator.ConfigureCurrentReadings();
		}

		/// <summary>
		/// Falls back to Threshold and FirstPeak when no gate selector is reachable or no gate has
		/// this ID, the same defaults ReadingDescriptorFactory uses.
		/// </summary>
		public Tuple<GateEventType, GatePeakType> GetGateInfos(GateID gateId)
		{
			var gate = GetCurrentGateSelector()?.AvailableValues.FirstOrDefault(g => g.ID == (uint)gateId);
			if (gate != null)
				return Tuple.Create(gate.EventType.Value, gate.PeakType.Value);
			return Tuple.Create(GateEventType.Threshold, GatePeakType.FirstPeak);
		}

		/// <summary>
		/// Scans every reading list in order and returns the first reading of this type, or null if
		/// there is none.
		/// </summary>
		public IReading GetReading(ReadingType readingType)
		{
			foreach (var group in _activeReadingsAccessor.CurrentReadings)
			{
				foreach (var reading in group)
				{
					if (reading.Type == readingType)
						return reading;
				}
			}

			return null;
		}

		internal IObservableReadOnlyList<IObservableReadOnlyList<IInternalReading>> GetActiveReadings()
		{
			return _activeReadingsAccessor.CurrentReadings;
		}

		private IChoiceProperty<IGate> GetCurrentGateSelector()
		{
			return _groups.CurrentSelection.Value?.FormationSettings.UltrasoundFormation.Value?.CScanGateAccessor.GetCurrentGateSelector();
		}

		/// <summary>
		/// Needs a gate with this ID in the current selector. First throws
		/// InvalidOperationException when none matches, whereas GetGateInfos falls back to
		/// defaults.
		/// </summary>
		private GateSynchronizationType GetGateSynchronization(GateID gateId)
		{
			return GetCurrentGateSelector().AvailableValues.First(g => g.ID == (uint)gateId).SynchronizationType.Value;
		}
	}
}
