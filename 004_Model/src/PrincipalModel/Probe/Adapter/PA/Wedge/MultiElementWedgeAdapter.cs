/*
 * Adapts a single-wedge phased-array probe to ProbeAdapter. Its state is kept in a probe builder
 * that is created lazily from the factory and optionally seeded from a probe supplier. The
 * MultiElementWedge view edits the builder's WedgeBuilder. The orientation and identity overrides
 * also write into the builder, and UpdateBuilderFromBusiness reinitializes it from a business
 * probe. BuildPhasedArrayProbe assembles a new probe with only wedge and orientation. Clone passes
 * a probe built at clone time to the new adapter as its supplier.
 */
using System;
using Minoza.BusinessCore.PhasedArray;
using Minoza.Model.Tool.Converter;

namespace Minoza.Model.Probe.PhasedArray.Wedge
{
    internal class MultiElementWedgeAdapter : ProbeAdapter
    {
        private readonly IPhasedArrayEquipmentBuilderFactory _phasedArrayEquipmentBuilderFactory;

        private readonly Lazy<IPhasedArrayProbeBuilder> _phasedArrayProbeBuilder;

        private readonly Lazy<MultiElementWedge> _multiElementWedge;

        public override IMultiElementWedge MultiElementWedge
        {
            get { return _multiElementWedge.Value; }
        }

        /// <summary>
        /// probeGetter may be null. When it is given, it is called only when the builder is first
        /// created.
        /// </summary>
        public MultiElementWedgeAdapter( IPhasedArrayEquipmentBuilderFactory phasedArrayEquipmentBuilderFactory, Func<PhasedArrayProbe> probeGetter, ProbeKey probeKey, bool isReadOnly, Predicate<ProbeKey> validateProbeKey )
            : base( probeKey, isReadOnly, validateProbeKey )
        {
            if( phasedArrayEquipmentBuilderFactory == null )
            {
                throw new ArgumentNullException( "phasedArrayEquipmentBuilderFactory" );
            }

            _phasedArrayEquipmentBuilderFactory = phasedArrayEquipmentBuilderFactory;

            // Both the factory call and the supplier call wait until a member first reads
            // _phasedArrayProbeBuilder.Value.
            _phasedArrayProbeBuilder = new Lazy<IPhasedArrayProbeBuilder>( () => InitializeBuilder( probeGetter ) );
            _multiElementWedge = new Lazy<MultiElementWedge>( () =>  new MultiElementWedge( _phasedArrayProbeBuilder.Value.WedgeBuilder, IsReadOnly ) );
        }

        internal override PhasedArrayProbe BuildPhasedArrayProbe()
        {
            // Only Wedge and Orientation are filled. ProbeType is not set here, unlike in the dual
            // wedge adapter.
            return new PhasedArrayProbe
            {
                Wedge = _phasedArrayProbeBuilder.Value.BuildResult().Wedge,
                Orientation = _phasedArrayProbeBuilder.Value.Orientation.Value
            };
        }

        protected override TransducerOrientation GetTransducerOrientation()
        {
            // The business orientation in the builder is converted to the model enum on read and
            // back on write.
            return ModelEnumsConverter.Convert( _phasedArrayProbeBuilder.Value.Orientation.Value );
        }

        protected override void SetTransducerOrientation( TransducerOrientation transducerOrientation )
        {
            _phasedArrayProbeBuilder.Value.Orientation.Value = ModelEnumsConverter.Convert( transducerOrientation );
        }

        internal override ProbeAdapter Clone( Predicate<ProbeKey> validateProbeKey, bool isReadOnly )
        {
            // The built probe is captured by the lambda and seeds the clone's builder when that
            // builder is first used.
            var probe = _phasedArrayProbeBuilder.Value.BuildResult();
            return new MultiElementWedgeAdapter( _phasedArrayEquipmentBuilderFactory, () => probe, ProbeKey, isReadOnly, validateProbeKey );
        }

        internal override ProbeAdapter Clone( Predicate<ProbeKey> validateProbeKey, Minoza.BusinessCore.Conventional.IConventionalEquipmentBuilderFactory equipmentBuilderFactory, bool isReadOnly )
        {
            // Always throws. Only the phased-array clone overload is supported.
            throw new InvalidOperationException( "Cannot clone phased array probe with conventional factory." );
        }

        internal void UpdateBuilderFromBusiness( IPhasedArrayProbe probe )
        {
            // Reading Value creates the builder first, so a constructor supplier is applied before
            // this overwrite.
            _phasedArrayProbeBuilder.Value.Initialize( probe, false );
        }

        protected override void SetModel( string model )
        {
            // Updates the base first, then mirrors the value into the wedge builder so built
            // probes carry it.
            base.SetModel(model);

            _phasedArrayProbeBuilder.Value.WedgeBuilder.Model.Value = model;
        }

        protected override void SetSerie( string serie )
        {
            base.SetSerie(serie);

            _phasedArrayProbeBuilder.Value.WedgeBuilder.Serie.Value = serie;
        }

        protected override void SetUserDefinedIdentifier( string userDefinedIdentifier )
        {
            base.SetUserDefinedIdentifier(userDefinedIdentifier);

            _phasedArrayProbeBuilder.Value.WedgeBuilder.UserDefinedIdentifier.Value = userDefinedIdentifier;
        }

        protected override bool IsMultiElementTransducerOrientationReadOnly()
        {
            // Orientation remains editable regardless of IsReadOnly.
            return false;
        }

        private IPhasedArrayProbeBuilder InitializeBuilder( Func<PhasedArrayProbe> probeGetter )
        {
            // The kind of builder depends on the key's ProbeConfigurationType. With a null
            // supplier, the builder is returned unseeded.
            var builder = _phasedArrayEquipmentBuilderFactory.CreateProbeBuilder( ProbeKey.ProbeConfigurationType );

            if( null == probeGetter )
            {
                return builder;
            }

            var probe = probeGetter();

            // Only the wedge and orientation are seeded. The builder's Type and IsDualWedge keep
            // the factory's values.
            builder.WedgeBuilder.Initialize( probe.Wedge );
            builder.Orientation.Value = probe.Orientation;

            return builder;
        }

        public override bool Equals( object obj )
        {
            if( !base.Equals( obj ) )
            {
                return false;
            }

            // The cast relies on base.Equals having returned false for an object of another type.
            var other = (MultiElementWedgeAdapter)obj;

            // Compares freshly built probes, creating both builders if needed.
            return Equals( BuildPhasedArrayProbe(), other.BuildPhasedArrayProbe() );
        }

        public override int GetHashCode()
        {
            // Base hash times a per-class constant. Builder contents do not contribute.
            return base.GetHashCode()*24593;
        }
    }
}
