/*
 * Presents a phased array probe builder as a ProbeAdapter, and builds the builder and its
 * transducer and wedge views only on first use. The builder comes from the factory for the probe
 * key's configuration type. It is seeded from the probe that the getter returns, when a getter is
 * given. Overridden setters write through the base adapter and into the builder's transducer
 * fields. Orientation always lands in the builder, and reaches the base adapter only when there is
 * no integrated wedge. Cloning, wedge extraction and equality all go through
 * BuildPhasedArrayProbe, so they see whatever the builder currently holds.
 */
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using Minoza.BusinessCore.Conventional;
using Minoza.BusinessCore.PhasedArray;
using Minoza.Model.Probe.PhasedArray.Transducer;
using Minoza.Model.Probe.PhasedArray.Wedge;
using Minoza.Model.Tool.Converter;
using System;

namespace Minoza.Model.Probe.PhasedArray
{
    internal class MultiElementProbeAdapter : ProbeAdapter
    {
        /// <summary>
        /// Kept after construction because CreateWedgeAdapterFromIntegratedWedge and both Clone
        /// overloads hand it to new adapters.
        /// </summary>
        private readonly IPhasedArrayEquipmentBuilderFactory _phasedArrayEquipmentBuilderFactory;
        /// <summary>
        /// Every other lazy field and every override reaches the builder through this Value, so the
        /// first such access runs InitializeBuilder and calls probeGetter.
        /// </summary>
        private readonly Lazy<IPhasedArrayProbeBuilder> _phasedArrayProbeBuilder;
        private readonly Lazy<MultiElementTransducer> _multiElementTransducer;
        private readonly Lazy<MultiElementWedge> _multiElementWedge;
        private readonly Lazy<MultiElementDualWedge> _multiElementDualWedge;

        public override IMultiElementTransducer MultiElementTransducer => _multiElementTransducer.Value;

        /// <summary>
        /// Null when the builder reports no integrated wedge; see InitializeWedge.
        /// </summary>
        public override IMultiElementWedge MultiElementWedge => _multiElementWedge.Value;

        /// <summary>
        /// Like MultiElementWedge, this is non-null only for an integrated wedge, whatever the
        /// configuration type.
        /// </summary>
        public override IMultiElementDualWedge MultiElementDualWedge => _multiElementDualWedge.Value;

        public MultiElementProbeAdapter(IPhasedArrayEquipmentBuilderFactory phasedArrayEquipmentBuilderFactory,
            Func<PhasedArrayProbe> probeGetter, ProbeKey probeKey, bool isReadOnly, Predicate<ProbeKey> validateProbeKey)
            : base(probeKey, isReadOnly, validateProbeKey)
        {
            // Only the factory is checked; a null probeGetter is allowed and yields an unseeded
            // builder.
            _phasedArrayEquipmentBuilderFactory = phasedArrayEquipmentBuilderFactory ?? throw new ArgumentNullException(nameof(phasedArrayEquipmentBuilderFactory));
            _phasedArrayProbeBuilder = new Lazy<IPhasedArrayProbeBuilder>(() => InitializeBuilder(probeGetter));
            // IsReadOnly is read when the transducer is first requested, not when the adapter is
            // constructed.
            _multiElementTransducer = new Lazy<MultiElementTransducer>(() => new MultiElementTransducer(_phasedArrayProbeBuilder.Value.TransducerBuilder, IsReadOnly));
            _multiElementWedge = new Lazy<MultiElementWedge>(InitializeWedge);
            _multiElementDualWedge = new Lazy<MultiElementDualWedge>(InitializeDualWedge);
        }

        /// <summary>
        /// Returns a read-only adapter seeded with this probe's full built result. A dual phased
        /// array configuration gets a MultiElementDualWedgeAdapter and every other configuration
        /// gets a MultiElementWedgeAdapter. No getter and no key validator are passed, so the new
        /// adapter's state comes only from UpdateBuilderFromBusiness.
        /// </summary>
        public ProbeAdapter CreateWedgeAdapterFromIntegratedWedge()
        {
            if (ProbeKey.ProbeConfigurationType.IsDualPhasedArray())
            {
                var probeAdapterModel = new MultiElementDualWedgeAdapter(_phasedArrayEquipmentBuilderFactory, null, ProbeKey, true, null);
                probeAdapterModel.UpdateBuilderFromBusiness(BuildPhasedArrayProbe());
                return probeAdapterModel;
            }
            else
            {
                var probeAdapterModel = new MultiElementWedgeAdapter(_phasedArrayEquipmentBuilderFactory, null, ProbeKey, true, null);
                probeAdapterModel.UpdateBuilderFromBusiness(BuildPhasedArrayProbe());
                return probeAdapterModel;
            }
        }

        internal override PhasedArrayProbe BuildPhasedArrayProbe()
        {
            // Asks the builder for its result on every call; Equals, Clone and wedge extraction
            // all depend on this.
            return _phasedArrayProbeBuilder.Value.BuildResult();
        }

        protected override bool GetIsIntegratedWedge()
        {
            return _phasedArrayProbeBuilder.Value.IsIntegratedWedge.Value;
        }

        protected override bool IsMultiElementTransducerOrientationReadOnly()
        {
            // Orientation is editable only for an integrated wedge and is read-only otherwise.
            return !_phasedArrayProbeBuilder.Value.IsIntegratedWedge.Value;
        }

        protected override TransducerOrientation GetTransducerOrientation()
        {
            // An integrated wedge keeps orientation in the builder, converted to the model enum;
            // otherwise the base adapter's value is used.
            if (_phasedArrayProbeBuilder.Value.IsIntegratedWedge.Value)
            {
                return ModelEnumsConverter.Convert(_phasedArrayProbeBuilder.Value.Orientation.Value);
            }
            return base.GetTransducerOrientation();
        }

        protected override void SetTransducerOrientation(TransducerOrientation transducerOrientation)
        {
            // The builder's orientation is written in both cases; the base adapter is also updated
            // when the wedge is not integrated.
            if (!_phasedArrayProbeBuilder.Value.IsIntegratedWedge.Value)
            {
                base.SetTransducerOrientation(transducerOrientation);
            }
            _phasedArrayProbeBuilder.Value.Orientation.Value = ModelEnumsConverter.Convert(transducerOrientation);
        }

        internal override ProbeAdapter Clone(Predicate<ProbeKey> validateProbeKey, bool isReadOnly)
        {
            // The probe is built now, so the clone's getter returns this state even if this
            // adapter is edited before the clone first touches its builder.
            var probeBuilder = _phasedArrayProbeBuilder.Value.BuildResult();
            return new MultiElementProbeAdapter(_phasedArrayEquipmentBuilderFactory, () => probeBuilder, ProbeKey, isReadOnly, validateProbeKey);
        }

        internal override ProbeAdapter Clone(Predicate<ProbeKey> validateProbeKey, IConventionalEquipmentBuilderFactory equipmentBuilderFactory, bool isReadOnly)
        {
            // Phased array probes can only be cloned with the phased array factory held by this
            // adapter.
            throw new InvalidOperationException("Cannot clone phased array probe with conventional factory.");
        }

        protected override void SetModel(string model)
        {
            base.SetModel(model);
            // Model, serie and identifier are each stored in both the base adapter and the
            // transducer builder.
            _phasedArrayProbeBuilder.Value.TransducerBuilder.Model.Value = model;
        }

        protected override void SetSerie(string serie)
        {
            base.SetSerie(serie);
            _phasedArrayProbeBuilder.Value.TransducerBuilder.Serie.Value = serie;
        }

        protected override void SetUserDefinedIdentifier(string userDefinedIdentifier)
        {
            base.SetUserDefinedIdentifier(userDefinedIdentifier);
            _phasedArrayProbeBuilder.Value.TransducerBuilder.UserDefinedIdentifier.Value = userDefinedIdentifier;
        }

        private IPhasedArrayProbeBuilder InitializeBuilder(Func<PhasedArrayProbe> probeGetter)
        {
            var phasedArrayProbeBuilder = _phasedArrayEquipmentBuilderFactory.CreateProbeBuilder(ProbeKey.ProbeConfigurationType);
            // With no getter, the factory's fresh builder is returned as is.
            if (probeGetter == null)
            {
                return phasedArrayProbeBuilder;
            }

            var probe = probeGetter();
            // Overwrites the configuration type on the supplied probe's pulser and receiver so
            // they match the probe key before seeding.
            probe.Pulser.ProbeConfigurationType = ProbeKey.ProbeConfigurationType;
            probe.Receiver.ProbeConfigurationType = ProbeKey.ProbeConfigurationType;

            // The second argument is the inverse of the read-only flag.
            phasedArrayProbeBuilder.Initialize(probe, !IsReadOnly);
            return phasedArrayProbeBuilder;
        }

        private MultiElementWedge InitializeWedge()
        {
            // A probe without an integrated wedge exposes no wedge view.
            if (!_phasedArrayProbeBuilder.Value.IsIntegratedWedge.Value)
            {
                return null;
            }
            return new MultiElementWedge(_phasedArrayProbeBuilder.Value.WedgeBuilder, IsReadOnly);
        }

        private MultiElementDualWedge InitializeDualWedge()
        {
            if (!_phasedArrayProbeBuilder.Value.IsIntegratedWedge.Value)
            {
                return null;
            }
            return new MultiElementDualWedge(_phasedArrayProbeBuilder.Value.DualWedgeBuilder, IsReadOnly);
        }

        public override bool Equals(object obj)
        {
            // Base equality is checked first, then the type, and only then are the two built
            // probes compared.
            if (!base.Equals(obj))
            {
                return false;
            }
            var thisPhasedArrayModelBuilder = obj as MultiElementProbeAdapter;
            if (thisPhasedArrayModelBuilder == null)
            {
                return false;
            }
            return BuildPhasedArrayProbe().Equals(thisPhasedArrayModelBuilder.BuildPhasedArrayProbe());
        }

        public override int GetHashCode()
        {
            // Uses only the base hash, so adapters that are equal by Equals, which requires base
            // equality, share a hash code.
            return base.GetHashCode() * 3079;
        }
    }
}
