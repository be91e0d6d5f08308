/*
 * Adapts a bare wedge builder to the ProbeAdapter contract, with no contact or water probe around
 * it. The builder is taken lazily from the WedgeBuilder of a dual probe builder and, when a wedge
 * getter is given, seeded with that wedge. BuildConventionalProbe wraps the built wedge in a probe
 * marked as the Wedge configuration. Model, serie and identifier setters update both the base and
 * the builder. Changes made through the wedge view raise the adapter's Changed.
 */
using System;
using Minoza.BusinessCore.Conventional;

namespace Minoza.Model.Probe.Conventional.Wedge
{
    internal class SingleElementWedgeAdapter : ProbeAdapter
    {
        private readonly IConventionalEquipmentBuilderFactory _conventionalEquipmentBuilderFactory;
        private readonly Lazy<SingleElementWedge> _singleElementWedge;
        private readonly Lazy<IConventionalWedgeBuilder> _conventionalWedgeBuilder;

        public override ISingleElementWedge SingleElementWedge
        {
            get { return _singleElementWedge.Value; }
        }

        /// <summary>
        /// wedgeGetter may be null, in which case the builder keeps the state the factory gave it.
        /// Otherwise it is invoked once, on first builder access, not here.
        /// </summary>
        public SingleElementWedgeAdapter(IConventionalEquipmentBuilderFactory conventionalEquipmentBuilderFactory, Func<ConventionalWedge> wedgeGetter, 
            ProbeKey probeKey, bool isReadOnly, Predicate<ProbeKey> validateProbeKey) 
            : base(probeKey, isReadOnly, validateProbeKey)
        {
            if (conventionalEquipmentBuilderFactory == null)
                throw new ArgumentNullException("conventionalEquipmentBuilderFactory");

            _conventionalEquipmentBuilderFactory = conventionalEquipmentBuilderFactory;
            _conventionalWedgeBuilder = new Lazy<IConventionalWedgeBuilder>(() => InitializeBuilder(wedgeGetter));
            // The wedge view depends on the builder Lazy, so accessing it also creates the
            // builder.
            _singleElementWedge = new Lazy<SingleElementWedge>(InitializeWedge);
        }

        internal override void UpdateBuilderFromBusiness(IConventionalProbe probe)
        {
            // Overwrites the builder with the given probe's wedge. If the builder has not been
            // created yet, it is first created and seeded from the getter.
            _conventionalWedgeBuilder.Value.Initialize(probe.Wedge);
        }

        internal override ConventionalProbe BuildConventionalProbe()
        {
            // Each call builds a new wedge and marks the result with ProbeConfigurationType.Wedge.
            return new ConventionalProbe {Wedge = _conventionalWedgeBuilder.Value.BuildResult(), ProbeConfigurationType = ProbeConfigurationType.Wedge};
        }

        internal override ProbeAdapter Clone(Predicate<ProbeKey> validateProbeKey, bool isReadOnly)
        {
            return Clone(validateProbeKey, _conventionalEquipmentBuilderFactory, isReadOnly);
        }

        internal override ProbeAdapter Clone(Predicate<ProbeKey> validateProbeKey, IConventionalEquipmentBuilderFactory equipmentBuilderFactory, bool isReadOnly)
        {
            // The wedge is built now. Edits made to this adapter after cloning do not reach the
            // clone, whose getter returns this snapshot when its builder is first created.
            ConventionalWedge wedge = _conventionalWedgeBuilder.Value.BuildResult();
            return new SingleElementWedgeAdapter(equipmentBuilderFactory, () => wedge, ProbeKey, isReadOnly, validateProbeKey);
        }

        protected override void SetModel(string model)
        {
            // Sets the base first and then the builder, so both hold the same model.
            base.SetModel(model);
            _conventionalWedgeBuilder.Value.Model.Value = model;
        }

        protected override void SetSerie(string serie)
        {
            base.SetSerie(serie);
            _conventionalWedgeBuilder.Value.Serie.Value = serie;
        }

        protected override void SetUserDefinedIdentifier(string userDefinedIdentifier)
        {
            base.SetUserDefinedIdentifier(userDefinedIdentifier);
            _conventionalWedgeBuilder.Value.UserDefinedIdentifier.Value = userDefinedIdentifier;
        }

        private SingleElementWedge InitializeWedge()
        {
            var singleElementWedge = new SingleElementWedge(_conventionalWedgeBuilder.Value, IsReadOnly);
            // Forwards wedge edits to the adapter's Changed through OnWedgeChanged.
            singleElementWedge.Changed += OnWedgeChanged;
            return singleElementWedge;
        }

        private IConventionalWedgeBuilder InitializeBuilder(Func<ConventionalWedge> wedgeGetter)
        {
            // Only the WedgeBuilder of the new dual probe builder is kept.
            IConventionalWedgeBuilder conventionalWedgeBuilder = _conventionalEquipmentBuilderFactory.CreateDualProbeBuilder().WedgeBuilder;
            if (wedgeGetter == null)
                return conventionalWedgeBuilder;

            ConventionalWedge wedge = wedgeGetter.Invoke();
            conventionalWedgeBuilder.Initialize(wedge);
            return conventionalWedgeBuilder;
        }

        public override bool Equals(object obj)
        {
            // The cast is reached only if base.Equals succeeded. Both sides then build a probe,
            // and those probes are compared.
            if (!base.Equals(obj)) return false;

            SingleElementWedgeAdapter other = (SingleElementWedgeAdapter)obj;

            return Equals(BuildConventionalProbe(), other.BuildConventionalProbe());
        }

        public override int GetHashCode()
        {
            // The hash comes from base state only, so it stays consistent with Equals. The factor
            // 1543 distinguishes this adapter type from the contact and water ones.
            const int position = 1543;
            return base.GetHashCode() * position;
        }

        private void OnWedgeChanged()
        {
            // RaiseChanged is the base class hook for the adapter's change notification.
            RaiseChanged();
        }
    }
}
