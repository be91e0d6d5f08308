/*
 * Creates and copies probe and wedge data objects. Every copy operation requires the source to be
 * a ProbeAdapter and throws ArgumentException otherwise. Editable copies get a key validator that
 * checks new keys against the shared probe collection, while immutable copies get none. Contact
 * and unknown placeholders are built read-only from a fixed key, and their configuration type
 * selects either a multi-element adapter on the phased-array builder factory or a single-element
 * adapter on the UT-UT factory.
 */
namespace Minoza.Model.Probe
{
    using System;

    using Minoza.BusinessCore.Conventional;
    using Minoza.BusinessCore.PhasedArray;
    using Minoza.Model.Probe.Conventional;
    using Minoza.Model.Probe.Conventional.Wedge;
    using Minoza.Model.Probe.PhasedArray;
    using Minoza.Model.Probe.PhasedArray.Wedge;

    /// <summary>
    /// Holds two conventional builder factories, so editable conventional copies can be rebuilt on
    /// either one depending on the isUtUt flag.
    /// </summary>
    internal class ProbeFactory : IProbeFactory
    {
        private readonly IConventionalEquipmentBuilderFactory _ututEquipmentBuilderFactory;
        private readonly IConventionalEquipmentBuilderFactory _utpaEquipmentBuilderFactory;
        private readonly IPhasedArrayEquipmentBuilderFactory _phasedArrayEquipmentBuilderFactory;
        /// <summary>
        /// Used only to reject new keys that already exist. It is never modified here.
        /// </summary>
        private readonly IProbeCollection _allProbes;

        public ProbeFactory(
            IConventionalEquipmentBuilderFactory ututEquipmentBuilderFactory,
            IConventionalEquipmentBuilderFactory utpaEquipmentBuilderFactory,
            IPhasedArrayEquipmentBuilderFactory phasedArrayEquipmentBuilderFactory,
            IProbeCollection allProbes)
        {
            _ututEquipmentBuilderFactory = ututEquipmentBuilderFactory;
            _utpaEquipmentBuilderFactory = utpaEquipmentBuilderFactory;
            _phasedArrayEquipmentBuilderFactory = phasedArrayEquipmentBuilderFactory;
            _allProbes = allProbes;
        }

        /// <summary>
        /// Unlike the one-argument overload, this rebinds the copy to the UT-UT or UT-PA
        /// conventional builder factory, and it returns the concrete adapter.
        /// </summary>
        public ProbeAdapter CreateEditable(IProbeData other, bool isUtUt)
        {
            return InternalCreateEditable(other, isUtUt);
        }

        public IProbeData CreateEditable(IProbeData other)
        {
            return InternalCreateEditable(other);
        }

        /// <summary>
        /// Gives a read-only clone with no key validator, so key changes cannot be checked on it.
        /// </summary>
        public IProbeData CreateImmutable(IProbeData other)
        {
            var castedOther = other as ProbeAdapter;
            if (castedOther == null)
            {
                throw new ArgumentException("Invalid IProbeData");
            }

            return castedOther.Clone(null, true);
        }

        private ProbeAdapter InternalCreateEditable(IProbeData other)
        {
            var castedOther = other as ProbeAdapter;
            if (castedOther == null)
            {
                throw new ArgumentException("Invalid IProbeData");
            }

            // The validator captures the source's key, so an editable copy can keep its own key
            // even though that key is already in the collection.
            return castedOther.Clone(newProbeKey => this.ValidateProbeKey(other.ProbeKey, newProbeKey), false);
        }

        private ProbeAdapter InternalCreateEditable(IProbeData other, bool isUtUT)
        {
            var castedOther = other as ProbeAdapter;
            if (castedOther == null)
            {
                throw new ArgumentException("Invalid IProbeData");
            }

            // The isUtUT flag picks the builder factory. Everything else matches the overload
            // above.
            return castedOther.Clone(newProbeKey => this.ValidateProbeKey(other.ProbeKey, newProbeKey), isUtUT ? _ututEquipmentBuilderFactory : _utpaEquipmentBuilderFactory, false);
        }
        
        /// <summary>
        /// SingleElement maps to SingleElementStraightBeamWedge, which gives a single-element
        /// contact wedge. Any other element type maps to MultiElementStraightBeamOrAngleBeamWedge,
        /// which gives a multi-element one.
        /// </summary>
        public IProbeData CreateContactWedge(ProbeElementType type)
        {
            var probeKey = type == ProbeElementType.SingleElement
                               ? new ProbeKey(ProbeKeyType.Wedge, "Default", "Contact", string.Empty, string.Empty, string.Empty, ProbeConfigurationType.SingleElementStraightBeamWedge)
                               : new ProbeKey(ProbeKeyType.Wedge, "Default", "Contact", string.Empty, string.Empty, string.Empty, ProbeConfigurationType.MultiElementStraightBeamOrAngleBeamWedge);
            return this.CreateContactWedge(probeKey);
        }

        /// <summary>
        /// Uses a fixed key with "Default" and "Unknown" plus three empty strings. The
        /// configuration type alone picks the adapter class.
        /// </summary>
        public IProbeData CreateUnknownWedge(ProbeConfigurationType probeConfigurationType)
        {
            var probeKey = new ProbeKey(ProbeKeyType.Wedge, "Default", "Unknown", string.Empty, string.Empty, string.Empty, probeConfigurationType);
            return this.CreateUnknownWedge(probeKey);
        }

        public IProbeData CreateUnknownProbe(ProbeConfigurationType probeConfigurationType)
        {
            var probeKey = new ProbeKey(ProbeKeyType.Probe, "Default", "Unknown", string.Empty, string.Empty, string.Empty, probeConfigurationType);
            return this.CreateUnknownProbe(probeKey);
        }

        /// <summary>
        /// Builds an empty editable probe, meaning no probe getter and a default key. It is checked
        /// as a brand-new probe, so its key is compared against the collection with no previous
        /// key.
        /// </summary>
        private IProbeData CreateEditableConventionalProbe(bool isUtUt)
        {
            return new SingleElementProbeAdapter(isUtUt ? _ututEquipmentBuilderFactory : _utpaEquipmentBuilderFactory, null, new ProbeKey(ProbeKeyType.Probe, ProbeConfigurationType.SingleElementStraightBeamWedge), false, this.ValidateProbeKeyForNewProbe);
        }

        private IProbeData CreateEditableConventionalWedge()
        {
            // A conventional wedge always uses the UT-UT factory, with no choice of UT-PA.
            return new SingleElementWedgeAdapter(_ututEquipmentBuilderFactory, null, new ProbeKey(ProbeKeyType.Wedge, ProbeConfigurationType.SingleElementStraightBeamWedge), false, this.ValidateProbeKeyForNewProbe);
        }

        private IProbeData CreateEditablePhasedArrayProbe()
        {
            return new MultiElementProbeAdapter(_phasedArrayEquipmentBuilderFactory, null, new ProbeKey(ProbeKeyType.Probe, ProbeConfigurationType.MultiElementStraightBeamOrAngleBeamWedge), false, this.ValidateProbeKeyForNewProbe);
        }

        private IProbeData CreateEditablePhasedArrayWedge()
        {
            return new MultiElementWedgeAdapter(_phasedArrayEquipmentBuilderFactory, null, new ProbeKey(ProbeKeyType.Wedge, ProbeConfigurationType.MultiElementStraightBeamOrAngleBeamWedge), false, this.ValidateProbeKeyForNewProbe);
        }
        
        private bool ValidateProbeKeyForNewProbe(ProbeKey newProbeKey)
        {
            return this.ValidateProbeKey(null, newProbeKey);
        }

        /// <summary>
        /// The order matters: a malformed key fails first, then an unchanged key passes, then any
        /// other key must be absent from the collection. Example: editing a probe with key K, which
        /// is in the collection. Keeping K passes. Changing to L passes if L is not in the
        /// collection and fails if it is.
        /// </summary>
        private bool ValidateProbeKey(ProbeKey? previousProbeKey, ProbeKey newProbeKey)
        {
            if (IsProbeKeyValid(newProbeKey) == false)
            {
                return false;
            }

            // When previousProbeKey is null, this shortcut is skipped, so a new probe can never
            // reuse an existing key.
            if (previousProbeKey.HasValue && previousProbeKey == newProbeKey)
            {
                return true;
            }
            
            return _allProbes.ContainsKey(newProbeKey) == false;
        }

        /// <summary>
        /// A field equal to string.Empty fails, but a null field is not equal to string.Empty and
        /// passes these three checks.
        /// </summary>
        public static bool IsProbeKeyValid(ProbeKey probeKey)
        {
            if (probeKey.Serie == string.Empty)
            {
                return false;
            }

            if (probeKey.Model == string.Empty)
            {
                return false;
            }

            if (probeKey.UserDefinedIdentifier == string.Empty)
            {
                return false;
            }

            // Even a fully named key is rejected when the key reports itself as conventional
            // unknown.
            if (probeKey.IsConventionalUnknown())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Single-element angle-beam and dual configurations go to the multi-element adapter on the
        /// phased-array factory. Straight-beam and delay configurations go to the single-element
        /// adapter on the UT-UT factory. All placeholders are read-only with no validator.
        /// </summary>
        private IProbeData CreateContactWedge(ProbeKey probeKey)
        {
            switch (probeKey.ProbeConfigurationType)
            {
                case ProbeConfigurationType.MultiElementStraightBeamOrAngleBeamWedge:
                case ProbeConfigurationType.SingleElementAngleBeamWedge:
                case ProbeConfigurationType.SingleElementDualAngleBeamWedge:
                case ProbeConfigurationType.SingleElementDualStraightBeamWedge:
                    return new MultiElementContactWedgeAdapter(_phasedArrayEquipmentBuilderFactory, probeKey, true, null);

                case ProbeConfigurationType.SingleElementStraightBeamWedge:
                case ProbeConfigurationType.SingleElementDelay:
                    return new SingleElementContactWedgeAdapter(_ututEquipmentBuilderFactory, probeKey, true, null);
            }

            // Any configuration type not listed above, such as a value added to the enum later,
            // ends up here rather than getting a default adapter.
            throw new NotImplementedException("Invalid probe element type");
        }

        /// <summary>
        /// Same routing as contact wedges, but probe adapters are given no probe getter, so their
        /// builders start empty.
        /// </summary>
        private IProbeData CreateUnknownProbe(ProbeKey probeKey)
        {
            switch (probeKey.ProbeConfigurationType)
            {
                case ProbeConfigurationType.MultiElementStraightBeamOrAngleBeamWedge:
                case ProbeConfigurationType.SingleElementAngleBeamWedge:
                case ProbeConfigurationType.SingleElementDualAngleBeamWedge:
                case ProbeConfigurationType.SingleElementDualStraightBeamWedge:
                    return new MultiElementProbeAdapter(_phasedArrayEquipmentBuilderFactory, null, probeKey, true, null);

                case ProbeConfigurationType.SingleElementStraightBeamWedge:
                case ProbeConfigurationType.SingleElementDelay:
                    return new SingleElementProbeAdapter(_ututEquipmentBuilderFactory, null, probeKey, true, null);
            }

            throw new NotImplementedException("Invalid probe element type");
        }

        /// <summary>
        /// Same routing again, producing wedge adapters with empty builders.
        /// </summary>
        private IProbeData CreateUnknownWedge(ProbeKey probeKey)
        {
            switch (probeKey.ProbeConfigurationType)
            {
                case ProbeConfigurationType.MultiElementStraightBeamOrAngleBeamWedge:
                case ProbeConfigurationType.SingleElementAngleBeamWedge:
                case ProbeConfigurationType.SingleElementDualAngleBeamWedge:
                case ProbeConfigurationType.SingleElementDualStraightBeamWedge:
                    return new MultiElementWedgeAdapter(_phasedArrayEquipmentBuilderFactory, null, probeKey, true, null);

                case ProbeConfigurationType.SingleElementStraightBeamWedge:
                case ProbeConfigurationType.SingleElementDelay:
                    return new SingleElementWedgeAdapter(_ututEquipmentBuilderFactory, null, probeKey, true, null);
            }

            throw new NotImplementedException("Invalid probe element type");
        }
    }
}
