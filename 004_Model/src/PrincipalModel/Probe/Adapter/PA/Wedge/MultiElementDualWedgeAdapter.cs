/*
 * Adapts a dual linear phased-array probe to ProbeAdapter. Its state lives in a probe builder that
 * is created lazily and can be seeded from a probe supplier. The builder is changed through the
 * MultiElementDualWedge view (which wraps the builder's DualWedgeBuilder), through the orientation
 * and identity overrides, or wholesale through UpdateBuilderFromBusiness. BuildPhasedArrayProbe
 * reads the builder back into a new probe holding only type, dual wedge and orientation. Cloning
 * builds a probe now and hands it to the new adapter as its supplier.
 */
using System;
using Minoza.BusinessCore.PhasedArray;
using Minoza.Model.Tool.Converter;

namespace Minoza.Model.Probe.PhasedArray.Wedge
{
    internal class MultiElementDualWedgeAdapter : ProbeAdapter
    {
        private readonly IPhasedArrayEquipmentBuilderFactory _phasedArrayEquipmentBuilderFactory;

        private readonly Lazy<IPhasedArrayProbeBuilder> _phasedArrayProbeBuilder;

        private readonly Lazy<MultiElementDualWedge> _multiElementDualWedge;

        public override IMultiElementDualWedge MultiElementDualWedge
        {
            get { return _multiElementDualWedge.Value; }
        }

        /// <summary>
        /// probeGetter may be null. When it is given, it is not called until the builder is first
        /// needed.
        /// </summary>
        public MultiElementDualWedgeAdapter( IPhasedArrayEquipmentBuilderFactory phasedArrayEquipmentBuilderFactory, Func<PhasedArrayProbe> probeGetter, ProbeKey probeKey, bool isReadOnly, Predicate<ProbeKey> validateProbeKey )
            : base( probeKey, isReadOnly, validateProbeKey )
        {
            if( phasedArrayEquipmentBuilderFactory == null )
            {
                throw new ArgumentNullException( "phasedArrayEquipmentBuilderFactory" );
            }

            _phasedArrayEquipmentBuilderFactory = phasedArrayEquipmentBuilderFactory;

            // The builder, and any call to probeGetter, is deferred until a member first touches
            // _phasedArrayProbeBuilder.Value, and then happens once.
            _phasedArrayProbeBuilder = new Lazy<IPhasedArrayProbeBuilder>( () => InitializeBuilder( probeGetter ) );
            _multiElementDualWedge = new Lazy<MultiElementDualWedge>( () =>  new MultiElementDualWedge( _phasedArrayProbeBuilder.Value.DualWedgeBuilder, IsReadOnly ) );
        }

        internal override PhasedArrayProbe BuildPhasedArrayProbe()
        {
            // A new probe is assembled on each call. ProbeType is fixed to DualLinearPhasedArray
            // whatever the builder's Type holds. Only the dual wedge is taken from BuildResult,
            // and orientation is read straight from the builder.
            return new PhasedArrayProbe
            {
                ProbeType = ProbeType.DualLinearPhasedArray,
                DualWedge = _phasedArrayProbeBuilder.Value.BuildResult().DualWedge,
                Orientation = _phasedArrayProbeBuilder.Value.Orientation.Value
            };
        }

        internal override ProbeAdapter Clone( Predicate<ProbeKey> validateProbeKey, bool isReadOnly )
        {
            // Built once and captured by the lambda. The clone seeds its own builder from this
            // probe when it first uses that builder.
            var probe = _phasedArrayProbeBuilder.Value.BuildResult();
            return new MultiElementDualWedgeAdapter( _phasedArrayEquipmentBuilderFactory, () => probe, ProbeKey, isReadOnly, validateProbeKey );
        }

        internal override ProbeAdapter Clone( Predicate<ProbeKey> validateProbeKey, Minoza.BusinessCore.Conventional.IConventionalEquipmentBuilderFactory equipmentBuilderFactory, bool isReadOnly )
        {
            // Dual wedge adapters only clone with the phased-array factory. This overload always
            // throws.
            throw new InvalidOperationException( "Cannot clone phased array probe with conventional factory." );
        }

        internal void UpdateBuilderFromBusiness( IPhasedArrayProbe probe )
        {
            // Reading Value creates the builder first, so any constructor supplier is applied
            // before this Initialize overwrites it with the business probe.
            _phasedArrayProbeBuilder.Value.Initialize( probe, false );
        }

        public override bool Equals( object obj )
        {
            if( !base.Equals( obj ) )
            {
                return false;
            }

            // The cast relies on base.Equals having returned false for an object of another type.
            var other = (MultiElementDualWedgeAdapter)obj;

            // Compares freshly built probes, so the result follows the current builder contents.
            return Equals( BuildPhasedArrayProbe(), other.BuildPhasedArrayProbe() );
        }

        public override int GetHashCode()
        {
            // Uses the base hash with a per-class multiplier. Builder contents are left out.
            return base.GetHashCode()*18455;
        }

        private IPhasedArrayProbeBuilder InitializeBuilder( Func<PhasedArrayProbe> probeGetter )
        {
            // The kind of builder depends on the key's ProbeConfigurationType. Without a supplier,
            // the builder is returned as the factory made it.
            var builder = _phasedArrayEquipmentBuilderFactory.CreateProbeBuilder( ProbeKey.ProbeConfigurationType );

            if( null == probeGetter )
            {
                return builder;
            }

            // This is the only place the supplier is invoked.
            var probe = probeGetter();

            // Seeds the dual wedge and orientation from the supplied probe.
            builder.DualWedgeBuilder.Initialize( probe.DualWedge );
            builder.Orientation.Value = probe.Orientation;
            // IsDualWedge and Type are set only on this seeded path. A builder made without a
            // supplier keeps the factory's values for them.
            builder.IsDualWedge.Value = true;
            builder.Type.Value = ProbeType.DualLinearPhasedArray;

            return builder;
        }

        protected override TransducerOrientation GetTransducerOrientation()
        {
            // The builder stores orientation as a business value. It is converted to the model
            // TransducerOrientation on every read and converted back on every write.
            return ModelEnumsConverter.Convert( _phasedArrayProbeBuilder.Value.Orientation.Value );
        }

        protected override void SetTransducerOrientation( TransducerOrientation transducerOrientation )
        {
            _phasedArrayProbeBuilder.Value.Orientation.Value = ModelEnumsConverter.Convert( transducerOrientation );
        }

        protected override void SetModel( string model )
        {
            // The base setter runs first. The value is then mirrored into the dual wedge builder
            // so that built probes carry it.
            base.SetModel( model );

            _phasedArrayProbeBuilder.Value.DualWedgeBuilder.Model.Value = model;
        }

        protected override void SetSerie( string serie )
        {
            base.SetSerie( serie );

            // Same pattern as SetModel, writing into the dual wedge's Serie.
            _phasedArrayProbeBuilder.Value.DualWedgeBuilder.Serie.Value = serie;
        }

        protected override void SetUserDefinedIdentifier( string userDefinedIdentifier )
        {
            base.SetUserDefinedIdentifier( userDefinedIdentifier );

            // Same pattern, writing into the dual wedge's UserDefinedIdentifier.
            _phasedArrayProbeBuilder.Value.DualWedgeBuilder.UserDefinedIdentifier.Value = userDefinedIdentifier;
        }

        protected override bool IsMultiElementTransducerOrientationReadOnly()
        {
            // Orientation stays editable for this adapter regardless of IsReadOnly.
            return false;
        }
    }
}
