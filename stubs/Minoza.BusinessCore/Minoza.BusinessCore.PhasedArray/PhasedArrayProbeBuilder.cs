// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Value;
using Minoza.BusinessCore.ProbeWedge;
using ProbeConfigurationType = Minoza.Model.Probe.ProbeConfigurationType;

namespace Minoza.BusinessCore.PhasedArray
{
    /// <summary>
    /// Builds a phased array probe of one configuration, starting from a default probe on a wedge of the given model.
    /// </summary>
    public sealed class PhasedArrayProbeBuilder : IPhasedArrayProbeBuilder
    {
        private readonly ProbeConfigurationType _configurationType;
        private readonly string _defaultWedgeModel;
        private readonly double _defaultWedgeVelocity;
        private readonly ProbeType _defaultType;
        private readonly PhasedArrayTransducerBuilder _transducerBuilder = new PhasedArrayTransducerBuilder();
        private readonly PhasedArrayWedgeBuilder _wedgeBuilder = new PhasedArrayWedgeBuilder();
        private readonly PhasedArrayDualWedgeBuilder _dualWedgeBuilder = new PhasedArrayDualWedgeBuilder();
        private readonly ObservableValue<bool> _isIntegratedWedge = EquipmentValues.Observable(false, nameof(IsIntegratedWedge));
        private readonly ObservableValue<bool> _isDualWedge = EquipmentValues.Observable(false, nameof(IsDualWedge));
        private readonly ObservableValue<ProbeOrientation> _orientation = EquipmentValues.Observable(ProbeOrientation.Near, nameof(Orientation));
        private readonly ObservableValue<ProbeType> _type = EquipmentValues.Observable(ProbeType.Contact, nameof(Type));
        private PhasedArrayTransducer _receiver;

        internal PhasedArrayProbeBuilder(ProbeConfigurationType configurationType, string defaultWedgeModel, double defaultWedgeVelocity, ProbeType defaultType)
        {
            _configurationType = configurationType;
            _defaultWedgeModel = defaultWedgeModel;
            _defaultWedgeVelocity = defaultWedgeVelocity;
            _defaultType = defaultType;
            Reset();
        }

        /// <summary>
        /// Edits the pulsing transducer.
        /// </summary>
        public IPhasedArrayTransducerBuilder TransducerBuilder => _transducerBuilder;

        /// <summary>
        /// Edits the wedge.
        /// </summary>
        public IPhasedArrayWedgeBuilder WedgeBuilder => _wedgeBuilder;

        /// <summary>
        /// Edits the dual wedge.
        /// </summary>
        public IPhasedArrayDualWedgeBuilder DualWedgeBuilder => _dualWedgeBuilder;

        /// <summary>
        /// Whether the wedge is part of the probe.
        /// </summary>
        public IObservableValue<bool> IsIntegratedWedge => _isIntegratedWedge;

        /// <summary>
        /// Whether the probe is built on the dual wedge rather than the wedge.
        /// </summary>
        public IObservableValue<bool> IsDualWedge => _isDualWedge;

        /// <summary>
        /// Orientation of the transducer on the wedge.
        /// </summary>
        public IObservableValue<ProbeOrientation> Orientation => _orientation;

        /// <summary>
        /// Type of the probe.
        /// </summary>
        public IObservableValue<ProbeType> Type => _type;

        /// <summary>
        /// Puts the default probe back: an "Unknown" 16 element 5 MHz transducer on the default wedge.
        /// </summary>
        public void Reset()
        {
            SetReadOnly(false);
            _transducerBuilder.Initialize(new PhasedArrayTransducer
            {
                Serie = "Default",
                Model = "Unknown",
                UserDefinedIdentifier = string.Empty,
                Housing = string.Empty,
                Frequency = 5e6,
                Elevation = 0.01,
                ProbeConfigurationType = _configurationType,
                PrimaryAxis = new PhasedArrayAxisLayout { Type = PhasedArrayAxisLayoutType.Primary, ElementQuantity = 16, ElementLength = 0.0005, ElementGap = 0.0001, CasingLength = 0.0096 },
                SecondaryAxis = new PhasedArrayAxisLayout { Type = PhasedArrayAxisLayoutType.Secondary, ElementQuantity = 1, ElementLength = 0.01 }
            });
            bool isSized = _defaultWedgeModel == "Unknown";
            _wedgeBuilder.Initialize(new PhasedArrayWedge
            {
                Serie = "Default",
                Model = _defaultWedgeModel,
                UserDefinedIdentifier = string.Empty,
                Angle = isSized ? 36.0 : 0.0,
                Velocity = _defaultWedgeVelocity,
                Height = isSized ? 0.02 : 0.0,
                Length = isSized ? 0.03 : 0.0,
                Width = isSized ? 0.03 : 0.0
            });
            _dualWedgeBuilder.Initialize(new PhasedArrayDualWedge { Serie = "Default", Model = "Unknown", UserDefinedIdentifier = string.Empty, ConfigurationType = _configurationType });
            _receiver = null;
            _isIntegratedWedge.SetValue(false);
            _isDualWedge.SetValue(false);
            _orientation.SetValue(ProbeOrientation.Near);
            _type.SetValue(_defaultType);
        }

        /// <summary>
        /// Takes the values of a probe; its dimensions stay editable when <paramref name="isEditable"/> is set.
        /// </summary>
        public void Initialize(IPhasedArrayProbe probe, bool isEditable = false)
        {
            SetReadOnly(false);
            if (probe.Pulser != null)
            {
                _transducerBuilder.Initialize(probe.Pulser);
            }

            if (probe.Wedge != null)
            {
                _wedgeBuilder.Initialize(probe.Wedge);
            }

            if (probe.DualWedge != null)
            {
                _dualWedgeBuilder.Initialize(probe.DualWedge);
            }

            _receiver = probe.Receiver == null || ReferenceEquals(probe.Receiver, probe.Pulser) ? null : new PhasedArrayTransducer(probe.Receiver);
            _isIntegratedWedge.SetValue(probe.IsIntegratedWedge);
            _isDualWedge.SetValue(probe.Wedge == null && probe.DualWedge != null);
            _orientation.SetValue(probe.Orientation);
            _type.SetValue(probe.ProbeType);
            SetReadOnly(!isEditable);
        }

        /// <summary>
        /// Takes a transducer (pulser and receiver) and a wedge.
        /// </summary>
        public void Initialize(IPhasedArrayTransducer pulser, IPhasedArrayWedge wedge)
        {
            _transducerBuilder.Initialize(pulser);
            _wedgeBuilder.Initialize(wedge);
            _receiver = null;
            _isDualWedge.SetValue(false);
        }

        /// <summary>
        /// Takes a pulser, a receiver and a dual wedge.
        /// </summary>
        public void Initialize(IPhasedArrayTransducer pulser, IPhasedArrayTransducer receiver, IPhasedArrayDualWedge dualWedge)
        {
            _transducerBuilder.Initialize(pulser);
            _dualWedgeBuilder.Initialize(dualWedge);
            _receiver = receiver == null || ReferenceEquals(receiver, pulser) ? null : new PhasedArrayTransducer(receiver);
            _isDualWedge.SetValue(true);
        }

        /// <summary>
        /// The probe from the current values: on the dual wedge with its own receiver, or on the wedge with the pulser as receiver.
        /// </summary>
        public PhasedArrayProbe BuildResult()
        {
            PhasedArrayTransducer pulser = _transducerBuilder.BuildResult();
            bool isDual = _isDualWedge.Value;
            return new PhasedArrayProbe
            {
                Pulser = pulser,
                Receiver = isDual ? (_receiver == null ? new PhasedArrayTransducer(pulser) : new PhasedArrayTransducer(_receiver)) : pulser,
                Wedge = isDual ? null : _wedgeBuilder.BuildResult(),
                DualWedge = isDual ? _dualWedgeBuilder.BuildResult() : null,
                IsIntegratedWedge = _isIntegratedWedge.Value,
                Orientation = _orientation.Value,
                ProbeType = _type.Value
            };
        }

        private void SetReadOnly(bool isReadOnly)
        {
            _transducerBuilder.SetReadOnly(isReadOnly);
            _wedgeBuilder.SetReadOnly(isReadOnly);
            _dualWedgeBuilder.SetReadOnly(isReadOnly);
        }
    }
}
