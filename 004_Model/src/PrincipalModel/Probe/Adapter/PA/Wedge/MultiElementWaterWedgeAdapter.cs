/*
 * Adapts a phased-array water probe to ProbeAdapter. Its wedge state is held in a water probe
 * builder that is obtained lazily from the equipment builder factory. The MultiElementWedge view
 * wraps that builder's WedgeBuilder, so view edits are reflected in BuildPhasedArrayProbe. Clone
 * makes a new adapter and copies only the wedge of this adapter's built probe into it. Equality
 * compares built probes after the base check.
 */
using System;
using Minoza.BusinessCore.PhasedArray;

namespace Minoza.Model.Probe.PhasedArray.Wedge
{
    internal class MultiElementWaterWedgeAdapter : ProbeAdapter
    {
        private readonly IPhasedArrayEquipmentBuilderFactory _phasedArrayEquipmentBuilderFactory;

        /// <summary>
        /// Created on first access and shared by the wedge view, BuildPhasedArrayProbe and Clone.
        /// </summary>
        private readonly Lazy<IPhasedArrayProbeBuilder> _phasedArrayProbeBuilder;

        private readonly Lazy<MultiElementWedge> _multiElementWedge;

        public override IMultiElementWedge MultiElementWedge
        {
            get { return _multiElementWedge.Value; }
        }

        public MultiElementWaterWedgeAdapter( IPhasedArrayEquipmentBuilderFactory phasedArrayEquipmentBuilderFactory, ProbeKey probeKey, bool isReadOnly, Predicate<ProbeKey> validateProbeKey )
            : base( probeKey, isReadOnly, validateProbeKey )
        {
            if( phasedArrayEquipmentBuilderFactory == null )
            {
                throw new ArgumentNullException( "phasedArrayEquipmentBuilderFactory" );
            }

            _phasedArrayEquipmentBuilderFactory = phasedArrayEquipmentBuilderFactory;

            _phasedArrayProbeBuilder = new Lazy<IPhasedArrayProbeBuilder>( () => _phasedArrayEquipmentBuilderFactory.CreateWaterProbeBuilder() );
            // IsReadOnly is read when the view is first requested, not at construction.
            _multiElementWedge = new Lazy<MultiElementWedge>( () => new MultiElementWedge( _phasedArrayProbeBuilder.Value.WedgeBuilder, IsReadOnly ) );
        }

        internal override PhasedArrayProbe BuildPhasedArrayProbe()
        {
            return _phasedArrayProbeBuilder.Value.BuildResult();
        }

        internal override ProbeAdapter Clone( Predicate<ProbeKey> validateProbeKey, bool isReadOnly )
        {
            // The clone obtains its own builder from the same factory.
            var clone = new MultiElementWaterWedgeAdapter( _phasedArrayEquipmentBuilderFactory, ProbeKey, isReadOnly, validateProbeKey );
            // Creates the clone's builder and transfers just the wedge from this adapter's built
            // probe.
            clone._phasedArrayProbeBuilder.Value.WedgeBuilder.Initialize( BuildPhasedArrayProbe().Wedge );
            return clone;
        }

        internal override ProbeAdapter Clone( Predicate<ProbeKey> validateProbeKey, Minoza.BusinessCore.Conventional.IConventionalEquipmentBuilderFactory equipmentBuilderFactory, bool isReadOnly )
        {
            // Only phased-array cloning is supported here. This overload always throws.
            throw new InvalidOperationException( "Cannot clone phased array probe with conventional factory." );
        }

        public override bool Equals( object obj )
        {
            if( !base.Equals( obj ) )
            {
                return false;
            }

            // The cast relies on base.Equals having returned false for an object of another type.
            var other = (MultiElementWaterWedgeAdapter)obj;

            // Compares built probes, which creates both builders if they do not exist yet.
            return Equals( BuildPhasedArrayProbe(), other.BuildPhasedArrayProbe() );
        }

        public override int GetHashCode()
        {
            // Only the base hash times a per-class constant. Builder contents are left out.
            return base.GetHashCode()*12289;
        }
    }
}
