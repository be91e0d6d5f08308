/*
 * Adapts a phased-array contact probe to the ProbeAdapter base. It keeps all wedge state in a
 * contact probe builder that is taken from the equipment builder factory on first use. The
 * MultiElementWedge view wraps that builder's WedgeBuilder, and BuildPhasedArrayProbe reads the
 * same builder, so edits made through the view show up in built probes. Cloning creates a fresh
 * adapter and seeds only its wedge from this adapter's current probe. Equality compares built
 * probes once the base check passes.
 */
using System;
using Minoza.BusinessCore.PhasedArray;

namespace Minoza.Model.Probe.PhasedArray.Wedge
{
    internal class MultiElementContactWedgeAdapter : ProbeAdapter
    {
        private readonly IPhasedArrayEquipmentBuilderFactory _phasedArrayEquipmentBuilderFactory;

        /// <summary>
        /// Created on first access. The wedge view, BuildPhasedArrayProbe and Clone all go through
        /// this one instance.
        /// </summary>
        private readonly Lazy<IPhasedArrayContactProbeBuilder> _phasedArrayContactProbeBuilder;

        private readonly Lazy<MultiElementWedge> _multiElementWedge;

        public override IMultiElementWedge MultiElementWedge
        {
            get { return _multiElementWedge.Value; }
        }

        public MultiElementContactWedgeAdapter( IPhasedArrayEquipmentBuilderFactory phasedArrayEquipmentBuilderFactory, ProbeKey probeKey, bool isReadOnly, Predicate<ProbeKey> validateProbeKey )
            : base( probeKey, isReadOnly, validateProbeKey )
        {
            if( phasedArrayEquipmentBuilderFactory == null )
            {
                throw new ArgumentNullException( "phasedArrayEquipmentBuilderFactory" );
            }

            _phasedArrayEquipmentBuilderFactory = phasedArrayEquipmentBuilderFactory;

            _phasedArrayContactProbeBuilder = new Lazy<IPhasedArrayContactProbeBuilder>( () => _phasedArrayEquipmentBuilderFactory.CreateContactProbeBuilder() );
            // IsReadOnly is read when the view is first requested, not when the adapter is
            // constructed.
            _multiElementWedge = new Lazy<MultiElementWedge>( () => new MultiElementWedge( _phasedArrayContactProbeBuilder.Value.WedgeBuilder, IsReadOnly ) );
        }

        internal override PhasedArrayProbe BuildPhasedArrayProbe()
        {
            return _phasedArrayContactProbeBuilder.Value.BuildResult();
        }

        internal override ProbeAdapter Clone( Predicate<ProbeKey> validateProbeKey, bool isReadOnly )
        {
            // The clone gets a new builder from the same factory and shares no builder instance
            // with this adapter.
            var clone = new MultiElementContactWedgeAdapter( _phasedArrayEquipmentBuilderFactory, ProbeKey, isReadOnly, validateProbeKey );
            // Forces creation of the clone's builder and copies in just the wedge of this
            // adapter's built probe.
            clone._phasedArrayContactProbeBuilder.Value.WedgeBuilder.Initialize( BuildPhasedArrayProbe().Wedge );
            return clone;
        }

        internal override ProbeAdapter Clone( Predicate<ProbeKey> validateProbeKey, Minoza.BusinessCore.Conventional.IConventionalEquipmentBuilderFactory equipmentBuilderFactory, bool isReadOnly )
        {
            // Contact adapters can only be cloned with the phased-array factory. This overload
            // always throws.
            throw new InvalidOperationException( "Cannot clone phased array probe with conventional factory." );
        }

        public override bool Equals( object obj )
        {
            if( !base.Equals( obj ) )
            {
                return false;
            }

            // The cast relies on base.Equals having returned false for an object of another type.
            var other = (MultiElementContactWedgeAdapter)obj;

            // Equality follows the builders' current contents. Calling it forces both builders to
            // be created.
            return Equals( BuildPhasedArrayProbe(), other.BuildPhasedArrayProbe() );
        }

        public override int GetHashCode()
        {
            // Only the base hash, scaled by a per-class constant, contributes. Builder contents do
            // not affect the hash.
            return base.GetHashCode()*6151;
        }
    }
}
