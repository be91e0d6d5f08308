/*
 * Builds IProbeData adapters for database-type probes and wedges. Each public method first derives
 * a ProbeKey through ProbeKeyExtractor, from the probe itself or from its wedge or dual wedge. It
 * then hands that key and a getter lambda to the matching adapter. Conventional probes go to
 * single-element adapters built with the conventional factory. Phased-array probes go to
 * multi-element adapters built with the phased-array factory. The getters are closures over the
 * passed probe, so an adapter reads the probe's state when it calls the getter, not when it is
 * created.
 */
using System;
using Minoza.BusinessCore.Conventional;
using Minoza.BusinessCore.PhasedArray;
using Minoza.Model.Probe.Conventional;
using Minoza.Model.Probe.Conventional.Wedge;
using Minoza.Model.Probe.PhasedArray;
using Minoza.Model.Probe.PhasedArray.Wedge;
using ConventionalWedge = Minoza.BusinessCore.Conventional.ConventionalWedge;

namespace Minoza.Model.Probe
{
    public class ProbeConverter
    {
        private readonly IConventionalEquipmentBuilderFactory _conventionalEquipmentBuilderFactory;
        private readonly IPhasedArrayEquipmentBuilderFactory _phasedArrayEquipmentBuilderFactory;
        /// <summary>
        /// Both factories are required. A null argument throws ArgumentNullException before
        /// anything is stored.
        /// </summary>
        public ProbeConverter(IConventionalEquipmentBuilderFactory conventionalEquipmentBuilderFactory, IPhasedArrayEquipmentBuilderFactory phasedArrayEquipmentBuilderFactory)
        {
            if (conventionalEquipmentBuilderFactory == null)
                throw new ArgumentNullException("conventionalEquipmentBuilderFactory");
            
            if (phasedArrayEquipmentBuilderFactory == null)
                throw new ArgumentNullException("phasedArrayEquipmentBuilderFactory");

            _conventionalEquipmentBuilderFactory = conventionalEquipmentBuilderFactory;
            _phasedArrayEquipmentBuilderFactory = phasedArrayEquipmentBuilderFactory;
        }

        public IProbeData GetProbeDataFromBusinessWedge(PhasedArrayProbe businessProbe)
        {
            IProbeData probeData;
            ProbeKey key;
            // A dual wedge takes precedence. The Wedge property is used for the key and the
            // adapter only when DualWedge is null.
            if (businessProbe.DualWedge != null)
            {
                key = ProbeKeyExtractor.CreateProbeKey(businessProbe.DualWedge);
                probeData = PhasedArrayDualWedgeToProbeData(key, () => businessProbe);
            }
            else
            {
                key = ProbeKeyExtractor.CreateProbeKey(businessProbe.Wedge);
                probeData = PhasedArrayWedgeToProbeData(key, () => businessProbe);
            }

            return probeData;
        }

        /// <summary>
        /// The key comes from the conventional wedge, not from the probe.
        /// </summary>
        public IProbeData GetProbeDataFromBusinessWedge(ConventionalProbe businessProbe)
        {
            ProbeKey key = ProbeKeyExtractor.CreateProbeKey(businessProbe.Wedge);
            return ConventionalWedgeToProbeData(key, () => businessProbe);
        }

        public IProbeData GetProbeDataFromBusinessProbe(PhasedArrayProbe businessProbe)
        {
            ProbeKey key = ProbeKeyExtractor.CreateProbeKey(businessProbe);
            return PhasedArrayProbeToProbeData(key, () => businessProbe);
        }

        public IProbeData GetProbeDataFromBusinessProbe(ConventionalProbe businessProbe)
        {
            ProbeKey key = ProbeKeyExtractor.CreateProbeKey(businessProbe);
            return ConventionalProbeToProbeData(key, () => businessProbe);
        }

        private IProbeData ConventionalProbeToProbeData(ProbeKey probeKey, Func<ConventionalProbe> probeGetter)
        {
            return new SingleElementProbeAdapter(_conventionalEquipmentBuilderFactory, probeGetter, probeKey, true, null);
        }

        /// <summary>
        /// The inner getter calls probeGetter on each use, so the wedge is read from the probe at
        /// that time.
        /// </summary>
        private IProbeData ConventionalWedgeToProbeData(ProbeKey probeKey, Func<ConventionalProbe> probeGetter)
        {
            Func<ConventionalWedge> innerProbeGetter = () => probeGetter().Wedge;
            return new SingleElementWedgeAdapter(_conventionalEquipmentBuilderFactory, innerProbeGetter, probeKey, true, null);
        }
        
        private IProbeData PhasedArrayProbeToProbeData(ProbeKey probeKey, Func<PhasedArrayProbe> probeGetter)
        {
            return new MultiElementProbeAdapter(_phasedArrayEquipmentBuilderFactory, probeGetter, probeKey, true, null);
        }

        private IProbeData PhasedArrayWedgeToProbeData(ProbeKey probeKey, Func<PhasedArrayProbe> probeGetter)
        {
            return new MultiElementWedgeAdapter(_phasedArrayEquipmentBuilderFactory, probeGetter, probeKey, true, null);
        }

        private IProbeData PhasedArrayDualWedgeToProbeData(ProbeKey probeKey, Func<PhasedArrayProbe> probeGetter)
        {
            return new MultiElementDualWedgeAdapter(_phasedArrayEquipmentBuilderFactory, probeGetter, probeKey, true, null);
        }
    }
}
