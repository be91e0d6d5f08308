// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using Minoza.BusinessCore.FullMatrixCapture;
using Minoza.BusinessCore.Specimen;
using FormationType = Minoza.Model.UltrasoundTechnology.FormationType;
using ConnectorIdentifier = Minoza.Model.UltrasoundTechnology.ConnectorIdentifier;
using TfmInspectionTechnique = Minoza.BusinessCore.FullMatrixCapture.InspectionTechnique;

namespace Minoza.BusinessCore.Engine
{
    /// <summary>
    /// A total focusing method group: columns over its computation zone, pulse echo or tandem wave sets, acquisition
    /// settings kept as set.
    /// </summary>
    internal sealed class TotalFocusingMethodContextGroup : ContextGroupBase, ITotalFocusingMethodContextGroup
    {
        private const int ElementQuantity = 64;
        private readonly TotalFocusingMethodContextCollection _contexts = new TotalFocusingMethodContextCollection();
        private readonly ObservableDictionary<WaveType, IVelocity> _velocities = new ObservableDictionary<WaveType, IVelocity>();
        private readonly TotalFocusingMethodComputationZone _computationZone;
        private List<WaveType> _waveTypesInTransmission = new List<WaveType> { BusinessCore.WaveType.Longitudinal };
        private List<WaveType> _waveTypesInReception = new List<WaveType> { BusinessCore.WaveType.Longitudinal };

        /// <summary>
        /// Creates a total focusing method group on a connector.
        /// </summary>
        internal TotalFocusingMethodContextGroup(uint id, ConnectorIdentifier connectorIdentifier, Technology connectorTechnology, IDataArea dataArea)
            : base(id, connectorIdentifier, Technology.FMCTFM, connectorTechnology, dataArea)
        {
            _computationZone = new TotalFocusingMethodComputationZone();
            ZoneOfInfluence = new TotalFocusingMethodZoneOfInfluence(_computationZone);
            UpdateColumns();
            _computationZone.ComputationZoneChanged += UpdateColumns;
            _velocities.Add(BusinessCore.WaveType.Longitudinal, new GroupVelocity(ValueFactory.Observable(5920.0)));
            FullMatrixCaptureSettings = ValueFactory.Observable<IFullMatrixCaptureSettings>(new FullMatrixCaptureSettings(5e6));
            Pulsers = new ObservableList<uint>(Enumerable.Range(1, ElementQuantity).Select(element => (uint)element));
            Receivers = new ObservableList<uint>(Enumerable.Range(1, ElementQuantity).Select(element => (uint)element));
            PulseWidthType = ValueFactory.Choice(BusinessCore.PulseWidthType.Automatic, (PulseWidthType[])Enum.GetValues(typeof(PulseWidthType)));
            AmplitudeFidelity = ValueFactory.Bounded(1.0, 0.0, 10.0, 0.1, UnitType.Decibel);
            NumberOfPointsPerLongitudinalWavelength = ValueFactory.Bounded(4.0, 0.0, 100.0, 0.1);
            NumberOfPointsPerTransverseWavelength = ValueFactory.Bounded(7.3, 0.0, 100.0, 0.1);
            ScattererAngle = ValueFactory.Bounded(0.0, -90.0, 90.0, 1.0, UnitType.Degree);
            IsScattererDirectional = ValueFactory.Observable(false);
        }

        /// <inheritdoc />
        public override FormationType FormationType => FormationType.TotalFocusingMethod;

        /// <inheritdoc />
        public ITotalFocusingMethodContextCollection ContextCollection => _contexts;

        /// <inheritdoc />
        public ITotalFocusingMethodComputationZone ComputationZone => _computationZone;

        /// <inheritdoc />
        public ITotalFocusingMethodZoneOfInfluence ZoneOfInfluence { get; }

        /// <inheritdoc />
        public IObservableValue<IFullMatrixCaptureSettings> FullMatrixCaptureSettings { get; }

        /// <inheritdoc />
        public TfmInspectionTechnique InspectionTechnique { get; private set; } = TfmInspectionTechnique.PulseEcho;

        /// <inheritdoc />
        public IReadOnlyList<WaveType> WaveTypesInTransmission => _waveTypesInTransmission;

        /// <inheritdoc />
        public IReadOnlyList<WaveType> WaveTypesInReception => _waveTypesInReception;

        /// <inheritdoc />
        public IObservableReadOnlyDictionary<WaveType, IVelocity> Velocities => _velocities;

        /// <inheritdoc />
        public IObservableList<uint> Pulsers { get; }

        /// <inheritdoc />
        public IObservableList<uint> Receivers { get; }

        /// <inheritdoc />
        public IChoiceValue<PulseWidthType> PulseWidthType { get; }

        /// <inheritdoc />
        public IBoundedValue<double> AmplitudeFidelity { get; }

        /// <inheritdoc />
        public IBoundedValue<double> NumberOfPointsPerLongitudinalWavelength { get; }

        /// <inheritdoc />
        public IBoundedValue<double> NumberOfPointsPerTransverseWavelength { get; }

        /// <inheritdoc />
        public IBoundedValue<double> ScattererAngle { get; }

        /// <inheritdoc />
        public IObservableValue<bool> IsScattererDirectional { get; }

        /// <inheritdoc />
        public bool TcgAimEnabled { get; set; }

        /// <inheritdoc />
        public override bool CanChangeFormationTypeTo(FormationType formationType)
        {
            // On the phased array connector it can become a phased array group of a generated formation again.
            return formationType == FormationType.TotalFocusingMethod
                   || (ConnectorTechnology == Technology.PhasedArray && (formationType == FormationType.Sectorial || formationType == FormationType.Linear
                                                                         || formationType == FormationType.Compound || formationType == FormationType.Custom));
        }

        /// <summary>
        /// One column (context) per index position of the computation zone, over its depths.
        /// </summary>
        private void UpdateColumns()
        {
            _contexts.Swap(Enumerable.Range(0, _computationZone.IndexOffsetCount.Value).Select(column => new KeyValuePair<uint, ITotalFocusingMethodContext>((uint)column,
                new TotalFocusingMethodContext((uint)column, _computationZone.IndexOffsetMinimum.Value + column * _computationZone.IndexOffsetStep.Value,
                                               _computationZone.DepthOffsetMinimum.Value, _computationZone.DepthOffsetMaximum.Value))));
        }

        /// <inheritdoc />
        public void SetInspectionTechnique(TfmInspectionTechnique inspectionTechnique)
        {
            InspectionTechnique = inspectionTechnique;
            var waveTypes = new List<WaveType> { BusinessCore.WaveType.Longitudinal };
            SetWaveTypes(waveTypes, inspectionTechnique == TfmInspectionTechnique.Tandem ? new List<WaveType> { BusinessCore.WaveType.Shear, BusinessCore.WaveType.Shear } : waveTypes);
        }

        /// <inheritdoc />
        public void SetWaveTypes(IReadOnlyList<WaveType> transmissionWaveTypes, IReadOnlyList<WaveType> receptionWaveTypes)
        {
            _waveTypesInTransmission = transmissionWaveTypes.ToList();
            _waveTypesInReception = receptionWaveTypes.ToList();
            bool usesShear = _waveTypesInTransmission.Concat(_waveTypesInReception).Contains(BusinessCore.WaveType.Shear);
            if (usesShear && !_velocities.ContainsKey(BusinessCore.WaveType.Shear))
            {
                _velocities.Add(BusinessCore.WaveType.Shear, new GroupVelocity(ValueFactory.Observable(3240.0)));
            }
            else if (!usesShear && _velocities.ContainsKey(BusinessCore.WaveType.Shear))
            {
                _velocities.Remove(BusinessCore.WaveType.Shear);
            }
        }
    }
}
