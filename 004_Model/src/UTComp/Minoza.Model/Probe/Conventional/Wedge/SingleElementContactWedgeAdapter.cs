/*
 * Adapts a contact probe builder to the ProbeAdapter contract for a single-element wedge. Both the
 * builder and the wedge view are lazy. The factory is only called once the wedge, a build or a
 * clone first needs them, and the wedge view is then built on the builder's WedgeBuilder. A clone
 * gets a fresh builder from the given factory, seeded with only the wedge of this adapter's built
 * probe. Equality compares fully built probes.
 */
using System;
using Minoza.BusinessCore.Conventional;

namespace Minoza.Model.Probe.Conventional.Wedge
{
    internal class SingleElementContactWedgeAdapter : ProbeAdapter
    {
        private readonly IConventionalEquipmentBuilderFactory _conventionalEquipmentBuilderFactory;
        /// <summary>
        /// Deferred so that creating the adapter does not create a builder.
        /// </summary>
        private readonly Lazy<IConventionalContactProbeBuilder> _conventionalContactProbeBuilder;
        private readonly Lazy<SingleElementWedge> _singleElementWedge;

        public override ISingleElementWedge SingleElementWedge
        {
            get { return _singleElementWedge.Value; }
        }

        public SingleElementContactWedgeAdapter(IConventionalEquipmentBuilderFactory conventionalEquipmentBuilderFactory, ProbeKey probeKey, bool isReadOnly, Predicate<ProbeKey> validateProbeKey) 
            : base(probeKey, isReadOnly, validateProbeKey)
        {
            if (conventionalEquipmentBuilderFactory == null)
                throw new ArgumentNullException("conventionalEquipmentBuilderFactory");

            _conventionalEquipmentBuilderFactory = conventionalEquipmentBuilderFactory;
            _conventionalContactProbeBuilder = new Lazy<IConventionalContactProbeBuilder>(() => _conventionalEquipmentBuilderFactory.CreateContactProbeBuilder());
            // IsReadOnly is read when the wedge is first accessed, not at construction.
            _singleElementWedge = new Lazy<SingleElementWedge>(() => new SingleElementWedge(_conventionalContactProbeBuilder.Value.WedgeBuilder, IsReadOnly));
        }

        /// <summary>
        /// Builds a new probe from the builder's current state on each call.
        /// </summary>
        internal override ConventionalProbe BuildConventionalProbe()
        {
            return _conventionalContactProbeBuilder.Value.BuildResult();
        }

        internal override ProbeAdapter Clone(Predicate<ProbeKey> validateProbeKey, bool isReadOnly)
        {
            // Reuses this adapter's own factory.
            return Clone(validateProbeKey, _conventionalEquipmentBuilderFactory, isReadOnly);
        }

        internal override ProbeAdapter Clone(Predicate<ProbeKey> validateProbeKey, IConventionalEquipmentBuilderFactory equipmentBuilderFactory, bool isReadOnly)
        {
            var clone = new SingleElementContactWedgeAdapter(equipmentBuilderFactory, ProbeKey, isReadOnly, validateProbeKey);
            // Reading Value here forces the clone's builder to be created. Only the Wedge part of
            // this adapter's built probe is copied into it.
            clone._conventionalContactProbeBuilder.Value.WedgeBuilder.Initialize(BuildConventionalProbe().Wedge);
            return clone;
        }

        public override bool Equals(object obj)
        {
            // The cast below is reached only after base.Equals has succeeded. Both sides then
            // build a probe for the comparison.
            if (!base.Equals(obj)) return false;

            SingleElementContactWedgeAdapter other = (SingleElementContactWedgeAdapter)obj;

            return Equals(BuildConventionalProbe(), other.BuildConventionalProbe());
        }

        public override int GetHashCode()
        {
            // Only base state feeds the hash. Equals requires base.Equals, so equal adapters still
            // hash alike. The factor 389 differs from the other wedge adapters' factors.
            const int position = 389;
            return base.GetHashCode() * position;
        }
	}
}
