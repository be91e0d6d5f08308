// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using BaseUtil.Net.Data;
using BaseUtil.Net.Value;
using Minoza.BusinessCore.Calibration;
using Minoza.BusinessCore.Conventional;
using Minoza.BusinessCore.FullMatrixCapture;
using Minoza.BusinessCore.InspectionToScan;
using Minoza.BusinessCore.Mechanical;
using Minoza.BusinessCore.PhasedArray;
using Minoza.BusinessCore.Pipeline;
using Minoza.BusinessCore.Playback;
using Minoza.BusinessCore.Setup;
using Minoza.BusinessCore.Specimen;
using Minoza.BusinessCore.Specimen.FactorySingle;
using AdjustmentType = Minoza.Model.Validation.AdjustmentType;
using ITofdCalibrationReporter = Minoza.Model.ITofdCalibrationReporter;
using State = Minoza.Model.State;

namespace Minoza.BusinessCore.Engine
{
    /// <summary>
    /// The business core of the stand-in: it creates the engine's objects, keeps them and gives the data pipeline the
    /// layout of the groups (contexts, points, A-scan window, gates) to produce cycles from.
    /// </summary>
    public sealed class BusinessCoreEngine : IBusinessCore
    {
        private const double TenthOfNanosecond = 1e-10;
        private readonly DataArea _dataArea;
        private readonly DataPipeline _dataPipeline;
        private readonly ContextGroupList _contextGroups;
        private readonly AcquisitionSettings _acquisitionSettings;
        private readonly SetupChangedWatcher _setupChangedWatcher = new SetupChangedWatcher();

        /// <summary>
        /// Creates the business core with a default plate, no group, in the setup state.
        /// </summary>
        public BusinessCoreEngine()
        {
            _dataPipeline = new DataPipeline();
            _dataArea = new DataArea(filters => new DataPlayback(_dataPipeline, _dataArea, filters));
            _contextGroups = new ContextGroupList(_dataArea);
            _contextGroups.CollectionChanged += OnContextGroupsChanged;
            DataStorageType = ValueFactory.Choice(BusinessCore.DataStorageType.Ram, (DataStorageType[])Enum.GetValues(typeof(DataStorageType)));
            _acquisitionSettings = new AcquisitionSettings(() => _contextGroups.OfType<IPhasedArrayConventionalContextGroup>().Sum(group => group.Contexts.Count));
            Encoding = new EncodingSystem();
            _dataPipeline.Encoding = Encoding;
            _dataPipeline.HardDiskSpaceStatusChanged = _dataArea.RaiseHardDiskSpaceStatusChanged;
            Mechanical = new MechanicalSystem();
            SpecimenFactory = new SpecimenFactory();
            Specimen = ValueFactory.Observable(SpecimenFactory.CreateDefaultPlate());
            _contextGroups.CurrentSpecimen = () => Specimen.Value;
            ConventionalTechnology = new ConventionalTechnology(new TimeCorrectedGain(), Specimen.Value);
            PhasedArrayTechnology = new PhasedArrayTechnology(new TimeCorrectedGain(), Specimen.Value);
            FullMatrixCaptureTechnology = new FullMatrixCaptureTechnology();
            CalibrationService = new CalibrationService(() => _contextGroups);
            LateralWave = new LateralWave();
            CurrentState = State.Setup;

            // Like an instrument out of the box: one phased array group on the phased array connector.
            _contextGroups.CreateContextGroup(DefaultGroupId, PhasedArrayTechnology.Connectors.Keys.First(), Technology.PhasedArray);
        }

        /// <summary>
        /// Identifier of the group the engine starts with.
        /// </summary>
        public const uint DefaultGroupId = 1;

        /// <inheritdoc />
        public event Action<IEnumerable<AdjustmentType>> ParameterAdjusted;

        /// <inheritdoc />
        public event Action<IEnumerable<GroupInformation>> InvalidTfmDelays;

        /// <inheritdoc />
        public State CurrentState { get; internal set; }

        /// <inheritdoc />
        public IDataAreaWithPlayback DataArea => _dataArea;

        /// <inheritdoc />
        public IReadOnlyDiscreteAxis MergedDataAreaAxis => _dataArea.ScanAxis;

        /// <inheritdoc />
        public IChoiceValue<DataStorageType> DataStorageType { get; }

        /// <inheritdoc />
        public IAcquisitionSettings AcquisitionSettings => _acquisitionSettings;

        /// <inheritdoc />
        public IDataPipeline DataPipeline => _dataPipeline;

        /// <inheritdoc />
        public IEncoding Encoding { get; }

        /// <inheritdoc />
        public IMechanical Mechanical { get; }

        /// <inheritdoc />
        public IContextGroupList ContextGroups => _contextGroups;

        /// <inheritdoc />
        public IObservableValue<ISpecimen> Specimen { get; }

        /// <inheritdoc />
        public ISpecimenFactory SpecimenFactory { get; }

        /// <inheritdoc />
        public IConventionalTechnology ConventionalTechnology { get; }

        /// <inheritdoc />
        public IPhasedArrayTechnology PhasedArrayTechnology { get; }

        /// <inheritdoc />
        public IFullMatrixCaptureTechnology FullMatrixCaptureTechnology { get; }

        /// <inheritdoc />
        public ICalibrationService CalibrationService { get; }

        /// <inheritdoc />
        public ILateralWave LateralWave { get; }

        /// <inheritdoc />
        public ISetupChangedWatcher SetupChangedWatcher => _setupChangedWatcher;

        /// <inheritdoc />
        public BusinessSetup ExtractSetup()
        {
            var setup = new BusinessSetup();
            setup.DataAreaSetup.ScanStart = _dataArea.ScanStart.Value;
            setup.DataAreaSetup.ScanEnd = _dataArea.ScanEnd.Value;
            setup.DataAreaSetup.ScanResolution = _dataArea.ScanResolution.Value;
            setup.DataAreaSetup.IndexStart = _dataArea.IndexStart.Value;
            setup.DataAreaSetup.IndexEnd = _dataArea.IndexEnd.Value;
            setup.DataAreaSetup.IndexResolution = _dataArea.IndexResolution.Value;
            return setup;
        }

        /// <inheritdoc />
        public ITofdCalibrator CreateTofdCalibrations(IPhasedArrayConventionalContextGroup group, ITofdCalibrationReporter reporter)
        {
            return new TofdCalibrator(group, reporter);
        }

        /// <summary>Gives the data pipeline the layout of every group, and tells whether data can be played back.</summary>
        internal void UpdateAcquisition(bool canPlayback)
        {
            _dataPipeline.GroupLayouts.Clear();
            foreach (IContextGroup group in _contextGroups)
            {
                _dataPipeline.GroupLayouts[group.ID] = CreateLayout(group);
            }

            _acquisitionSettings.Update();
            _dataArea.SetCanPlayback(canPlayback);
        }

        private static GroupLayout CreateLayout(IContextGroup group)
        {
            var layout = new GroupLayout();
            if (group is IPhasedArrayConventionalContextGroup paGroup)
            {
                double velocity = paGroup.Velocity.TotalVelocity.Value;
                layout.ContextCount = paGroup.Contexts.Count;
                layout.PointCount = paGroup.AScanWindow.PointsQuantity.Value;
                layout.AScanStart = paGroup.AScanWindow.StartInTime.Value * TenthOfNanosecond;
                layout.AScanRange = paGroup.AScanWindow.RangeInTime.Value * TenthOfNanosecond;
                layout.Velocity = velocity;
                layout.RefractedAngle = paGroup.Contexts.Count > 0 ? paGroup.Contexts[0].BeamPositioning.RefractedAngle.Value : 0.0;
                layout.Gates.Clear();
                foreach (IGate gate in paGroup.Gates.Values.Where(g => g.IsEnabled.Value))
                {
                    layout.Gates.Add(new GateLayout
                    {
                        Id = (ushort)gate.ID,
                        Start = 2.0 * gate.Start.Value / velocity,
                        Range = 2.0 * gate.Width.Value / velocity,
                        Threshold = gate.Threshold.Value
                    });
                }
            }
            else if (group is ITotalFocusingMethodContextGroup tfmGroup)
            {
                layout.TfmColumnCount = tfmGroup.ContextCollection.Count;
                layout.TfmPointCountPerColumn = tfmGroup.ComputationZone.DepthOffsetCount.Value;
            }

            return layout;
        }

        private void OnContextGroupsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A new phased array group on the phased array connector gets the beams of its default formation.
            foreach (IPhasedArrayConventionalContextGroup group in (e.NewItems ?? new object[0]).OfType<IPhasedArrayConventionalContextGroup>()
                         .Where(g => g.GroupTechnology == Technology.PhasedArray && g.ConnectorTechnology == Technology.PhasedArray && g.BeamGenerationParameters == null))
            {
                PhasedArrayTechnology.GroupBeamParametersFactory.SetContextGroup(group);
                PhasedArrayTechnology.BeamGenerator.Configure(PhasedArrayTechnology.GroupBeamParametersFactory.RecreateBeamGenerationParameters(), group);
            }

            _setupChangedWatcher.NotifySetupChanged(nameof(ContextGroups));
            UpdateAcquisition(_dataArea.CanPlayback.Value);
        }
    }
}
