/*
 * Exposes a conventional probe through a conventional probe builder that is created on first use
 * from the factory's dual probe builder. When a getter is given, the builder is filled from the
 * business probe the getter returns. Pulser and integrated-wedge views are created lazily over the
 * builder's sub-builders, and their Changed events are forwarded through RaiseChanged. Key field
 * edits update the base key and are mirrored into the pulser transducer builder. Cloning builds a
 * business probe from the current builder and hands it to a new adapter.
 */
namespace Minoza.Model.Probe.Conventional
{
    using System;

    using BaseUtil.Net.Value;
    using Minoza.BusinessCore.Conventional;
    using Minoza.Model.Probe.Conventional.Transducer;
    using Minoza.Model.Probe.Conventional.Wedge;

    internal class SingleElementProbeAdapter : ProbeAdapter
    {
        #region Private fields

        private readonly IConventionalEquipmentBuilderFactory _conventionalEquipmentBuilderFactory;
        /// <summary>
        /// Any member that reads this Value, including the setters and Equals, creates the builder
        /// and runs the probe getter at that moment.
        /// </summary>
        private readonly Lazy<IConventionalProbeBuilder> _conventionalProbeBuilder;
        private readonly Lazy<SingleElementTransducer> _singleElementPulser;
        private readonly SingleElementTransducer _singleElementReceiver;
        /// <summary>
        /// The Lazy caches a null result too. If the builder had no integrated wedge at first
        /// access, SingleElementWedge stays null for this instance.
        /// </summary>
        private readonly Lazy<SingleElementWedge> _singleElementWedge;

        #endregion

        #region ISingleElementEquipment members
        public override ISingleElementTransducer SingleElementPulser
        {
            get { return _singleElementPulser.Value; }
        }

        public override ISingleElementTransducer SingleElementReceiver
        {
            get { return _singleElementReceiver; }
        }

        public override ISingleElementWedge SingleElementWedge
        {
            get { return _singleElementWedge.Value; }
        }
        #endregion
        
        #region Constructor
        /// <summary>
        /// A null probeGetter leaves the builder empty. The getter is not called here but on first
        /// builder access.
        /// </summary>
        public SingleElementProbeAdapter(IConventionalEquipmentBuilderFactory conventionalEquipmentBuilderFactory, Func<ConventionalProbe> probeGetter, ProbeKey probeKey, bool isReadOnly, Predicate<ProbeKey> validateProbeKey)
            : base(probeKey, isReadOnly, validateProbeKey)
        {
            if (conventionalEquipmentBuilderFactory == null)
            {
                throw new ArgumentNullException("conventionalEquipmentBuilderFactory");
            }
            _conventionalEquipmentBuilderFactory = conventionalEquipmentBuilderFactory;

            // Lazy creation of EquipmentBuilder when used
            _conventionalProbeBuilder = new Lazy<IConventionalProbeBuilder>(() => InitializeBuilder(probeGetter));
            _singleElementPulser = new Lazy<SingleElementTransducer>(InitializeTransducer);

            // Lazy creation of wedge if integrated wedge is true
            _singleElementWedge = new Lazy<SingleElementWedge>(InitializeWedge);
        }
        #endregion

        /// <summary>
        /// Refills the existing builder, creating it first if needed. Which parts are copied
        /// depends on whether the probe has a wedge, as described at
        /// InitializeBuilderFromBusinessProbe.
        /// </summary>
        internal override void UpdateBuilderFromBusiness(IConventionalProbe probe)
        {
            InitializeBuilderFromBusinessProbe(_conventionalProbeBuilder.Value, probe);
        }

        internal override ConventionalProbe BuildConventionalProbe()
        {
            return _conventionalProbeBuilder.Value.BuildResult();
        }

        protected override bool GetIsIntegratedWedge()
        {
            return _conventionalProbeBuilder.Value.IsIntegratedWedge.Value;
        }

        internal override ProbeAdapter Clone(Predicate<ProbeKey> validateProbeKey, bool isReadOnly)
        {
            return Clone(validateProbeKey, _conventionalEquipmentBuilderFactory, isReadOnly);
        }

        /// <summary>
        /// The business probe is built now from the current builder state. The new adapter keeps
        /// the same ProbeKey and fills its own builder from that probe when the builder is first
        /// accessed.
        /// </summary>
        internal override ProbeAdapter Clone(Predicate<ProbeKey> validateProbeKey, IConventionalEquipmentBuilderFactory equipmentBuilderFactory, bool isReadOnly)
        {
            var probe = _conventionalProbeBuilder.Value.BuildResult();
            return new SingleElementProbeAdapter(equipmentBuilderFactory, () => probe, ProbeKey, isReadOnly, validateProbeKey);
        }

        /// <summary>
        /// The base key is updated first. The model is then copied into the pulser builder, so a
        /// business probe built afterwards carries the new value.
        /// </summary>
        protected override void SetModel(string model)
        {
            base.SetModel(model);
            _conventionalProbeBuilder.Value.PulserTransducerBuilder.Model.Value = model;
        }

        protected override void SetSerie(string serie)
        {
            base.SetSerie(serie);
            _conventionalProbeBuilder.Value.PulserTransducerBuilder.Serie.Value = serie;
        }

        protected override void SetUserDefinedIdentifier(string userDefinedIdentifier)
        {
            base.SetUserDefinedIdentifier(userDefinedIdentifier);
            _conventionalProbeBuilder.Value.PulserTransducerBuilder.UserDefinedIdentifier.Value = userDefinedIdentifier;
        }

        /// <summary>
        /// The wedge adapter reuses this probe's key, is read-only and has no validator. It is then
        /// filled from a business probe built from this probe.
        /// </summary>
        public SingleElementWedgeAdapter CreateWedgeAdapterFromIntegratedWedge()
        {
            // This method is used for backward compatibility with PDP creation
            // Create an empty wedge and then initialize it with the current probe information
            var wedgeAdapter = new SingleElementWedgeAdapter(_conventionalEquipmentBuilderFactory, null, ProbeKey, true, null);

            var wedgeAsProbe = wedgeAdapter as ProbeAdapter;
            // If the adapter is not a ProbeAdapter, it is returned without being filled.
            if (wedgeAsProbe == null)
            {
                return wedgeAdapter;
            }

            wedgeAsProbe.UpdateBuilderFromBusiness(this.BuildConventionalProbe());
            return wedgeAdapter;
        }

        #region Lazy method creation

        private SingleElementTransducer InitializeTransducer()
        {
            var transducer = new SingleElementTransducer(_conventionalProbeBuilder.Value.PulserTransducerBuilder, IsReadOnly);
            // Subscribed once per adapter, because the Lazy creates the transducer a single time.
            transducer.Changed += OnPulserOrWedgeChanged;
            return transducer;
        }

        private SingleElementWedge InitializeWedge()
        {
            if (_conventionalProbeBuilder.Value.IsIntegratedWedge.Value == false)
            {
                return null;
            }

            var wedge = new SingleElementWedge(_conventionalProbeBuilder.Value.WedgeBuilder, IsReadOnly);
            wedge.Changed += OnPulserOrWedgeChanged;
            return wedge;
        }

        private IConventionalProbeBuilder InitializeBuilder(Func<ConventionalProbe> probeGetter)
        {
            // Conventional probes are always dual
            var builder = _conventionalEquipmentBuilderFactory.CreateDualProbeBuilder();
            if (probeGetter == null)
            {
                return builder;
            }

            var probe = probeGetter();
            InitializeBuilderFromBusinessProbe(builder, probe);

            return builder;
        }

        private static void InitializeBuilderFromBusinessProbe(IConventionalProbeBuilder builder, IConventionalProbe conventionalProbe)
        {
            // Without a wedge, only the pulser and the configuration type are copied. With a
            // wedge, the builder's own Initialize takes the whole probe.
            if (conventionalProbe.Wedge == null)
            {
                builder.PulserTransducerBuilder.Initialize(conventionalProbe.Pulser);
                builder.Type.Value = conventionalProbe.ProbeConfigurationType;
            }
            else
            {
                builder.Initialize(conventionalProbe);
            }
        }

        /// <summary>
        /// After base equality, builds a business probe from each adapter and compares them. This
        /// creates both builders if they do not exist yet.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!base.Equals(obj))
            {
                return false;
            }

            var other = (SingleElementProbeAdapter)obj;
            return Equals(BuildConventionalProbe(), other.BuildConventionalProbe());
        }

        public override int GetHashCode()
        {
            // Derived from the base hash alone. Equality that passes here has also passed
            // base.Equals.
            return base.GetHashCode() * 397;
        }
        #endregion

        #region Change notifier
        /// <summary>
        /// Lets pulser and wedge edits reach listeners of the adapter itself.
        /// </summary>
        private void OnPulserOrWedgeChanged()
        {
            RaiseChanged();
        }
        #endregion
    }
}
