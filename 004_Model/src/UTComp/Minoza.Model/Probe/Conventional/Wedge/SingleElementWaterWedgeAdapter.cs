/*
 * Adapts a water probe builder to the ProbeAdapter contract for a single-element wedge. The
 * factory is only called once the wedge, a build or a clone first needs the builder, and the wedge
 * view is then built on that builder's WedgeBuilder. A clone receives a fresh builder from the
 * supplied factory, initialized with just the wedge of this adapter's built probe. Equality
 * compares fully built probes on both sides.
 */
using System;
using Minoza.BusinessCore.Conventional;

namespace Minoza.Model.Probe.Conventional.Wedge
{
    internal class SingleElementWaterWedgeAdapter : ProbeAdapter
    {
        private readonly IConventionalEquipmentBuilderFactory _conventionalEquipmentBuilderFactory;
        /// <summary>
        /// Lazy, so that constructing the adapter does not yet call the factory.
        /// </summary>
        private readonly Lazy<IConventionalWaterProbeBuilder> _conventionalWaterProbeBuilder;
        private readonly Lazy<SingleElementWedge> _singleElementWedge;

        public override ISingleElementWedge SingleElementWedge
        {
            get { return _singleElementWedge.Value; }
        }

        public SingleElementWaterWedgeAdapter(IConventionalEquipmentBuilderFactory conventionalEquipmentBuilderFactory, ProbeKey probeKey, bool isReadOnly, Predicate<ProbeKey> validateProbeKey) 
            : base(probeKey, isReadOnly, validateProbeKey)
        {
            if (conventionalEquipmentBuilderFactory == null)
                throw new ArgumentNullException("conventionalEquipmentBuilderFactory");

            _conventionalEquipmentBuilderFactory = conventionalEquipmentBuilderFactory;
            _conventionalWaterProbeBuilder = new Lazy<IConventionalWaterProbeBuilder>(() => _conventionalEquipmentBuilderFactory.CreateWaterProbeBuilder());
            // IsReadOnly is captured when the wedge is first read, not when the adapter is
            // constructed.
            _singleElementWedge = new Lazy<SingleElementWedge>(() => new SingleElementWedge(_conventionalWaterProbeBuilder.Value.WedgeBuilder, IsReadOnly));
        }

        internal override ConventionalProbe BuildConventionalProbe()
        {
            // Each call produces a new probe from the builder's current state.
            return _conventionalWaterProbeBuilder.Value.BuildResult();
        }

        internal override ProbeAdapter Clone(Predicate<ProbeKey> validateProbeKey, bool isReadOnly)
        {
            // Delegates to the overload below, passing this adapter's own factory.
            return Clone(validateProbeKey, _conventionalEquipmentBuilderFactory, isReadOnly);
        }

        internal override ProbeAdapter Clone(Predicate<ProbeKey> validateProbeKey, IConventionalEquipmentBuilderFactory equipmentBuilderFactory, bool isReadOnly)
        {
            var clone = new SingleElementWaterWedgeAdapter(equipmentBuilderFactory, ProbeKey, isReadOnly, validateProbeKey);
            // Accessing Value forces the clone's builder into existence. Only the Wedge of this
            // adapter's built probe is copied across.
            clone._conventionalWaterProbeBuilder.Value.WedgeBuilder.Initialize(BuildConventionalProbe().Wedge);
            return clone;
        }

        public override bool Equals(object obj)
        {
            // The cast runs only after base.Equals succeeds. Both adapters then build a probe for
            // the comparison.
            if (!base.Equals(obj)) return false;

            SingleElementWaterWedgeAdapter other = (SingleElementWaterWedgeAdapter) obj;

            return Equals(BuildConventionalProbe(), other.BuildConventionalProbe());
        }

        public override int GetHashCode()
        {
            // The hash comes from base state only, which stays consistent with Equals because
            // Equals requires base.Equals. The factor 769 sets this adapter type apart from the
            // others.
            const int position = 769;
            return base.GetHashCode() * position;
        }
    }
}
