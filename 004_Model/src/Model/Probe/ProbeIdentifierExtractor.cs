/*
 * Builds ProbeIdentifier values from a probe key or from conventional or phased-array probe data,
 * and decides which part goes into the transducer slot and which into the wedge slot. An absent
 * part gets empty serie and model strings, because ProbePartIdentifier rejects null. Wedge-only
 * identifiers leave the transducer slot empty. A wedge and a transducer with the same serie and
 * model therefore still compare unequal.
 */
using Minoza.BusinessCore.Conventional;
using Minoza.BusinessCore.PhasedArray;

namespace Minoza.Model.Probe
{
    public static class ProbeIdentifierExtractor
    {
        public static ProbeIdentifier GetIdentifier(ProbeKey probeKey)
        {
            // A dual-element transducer is stored in the wedge slot with an empty transducer slot,
            // the same layout the wedge-only methods produce.
            if (probeKey.ProbeKeyType == ProbeKeyType.DualElementTransducer)
            {
                return new ProbeIdentifier(new ProbePartIdentifier(string.Empty, string.Empty, false), new ProbePartIdentifier(probeKey.Serie, probeKey.Model, probeKey.IsDual()), probeKey.ProbeConfigurationType, probeKey.UserDefinedIdentifier);
            }
            else if (probeKey.IntegratedWedgeSerie == string.Empty)
            {
                // Only the exact empty string selects this branch; any other IntegratedWedgeSerie
                // value, null included, reaches the last branch.
                return new ProbeIdentifier(new ProbePartIdentifier(probeKey.Serie, probeKey.Model, probeKey.IsDual()), new ProbePartIdentifier(string.Empty, string.Empty, false), probeKey.ProbeConfigurationType, probeKey.UserDefinedIdentifier);
            }
            else
            {
                // Both parts take their dual flag from the key, so an integrated wedge is marked
                // dual whenever the transducer is.
                return new ProbeIdentifier(new ProbePartIdentifier(probeKey.Serie, probeKey.Model, probeKey.IsDual()), new ProbePartIdentifier(probeKey.IntegratedWedgeSerie, probeKey.IntegratedWedgeModel, probeKey.IsDual()), probeKey.ProbeConfigurationType, probeKey.UserDefinedIdentifier);
            }
        }

        /// <summary>
        /// Conventional identifiers are always MonoCrystal and never dual. The pulser's
        /// user-defined identifier is passed as is, so a null one makes the ProbeIdentifier
        /// constructor throw.
        /// </summary>
        public static ProbeIdentifier GetTransducerIdentifier(IConventionalProbe probeData)
        {
            if (!probeData.IsIntegratedWedge)
            {
                return new ProbeIdentifier(new ProbePartIdentifier(probeData.Pulser.Serie, probeData.Pulser.Model, false), new ProbePartIdentifier(string.Empty, string.Empty, false), ProbeConfigurationType.MonoCrystal, probeData.Pulser.UserDefinedIdentifier);
            }

            return new ProbeIdentifier(new ProbePartIdentifier(probeData.Pulser.Serie, probeData.Pulser.Model, false), new ProbePartIdentifier(probeData.Wedge.Serie, probeData.Wedge.Model, false), ProbeConfigurationType.MonoCrystal, probeData.Pulser.UserDefinedIdentifier);
        }

        /// <summary>
        /// Takes the wedge's own user-defined identifier rather than the pulser's and leaves the
        /// transducer slot empty.
        /// </summary>
        public static ProbeIdentifier GetWedgeIdentifier(IConventionalProbe probeData)
        {
            return new ProbeIdentifier(new ProbePartIdentifier(string.Empty, string.Empty, false), new ProbePartIdentifier(probeData.Wedge.Serie, probeData.Wedge.Model, false), ProbeConfigurationType.MonoCrystal, probeData.Wedge.UserDefinedIdentifier);
        }

        public static ProbeIdentifier GetTransducerIdentifier(IPhasedArrayProbe probeData)
        {
            if (!probeData.IsIntegratedWedge)
            {
                // A null pulser identifier becomes an empty string here, unlike in the wedge
                // overloads. The transducer part is dual only for the LinearDual probe type.
                return new ProbeIdentifier(new ProbePartIdentifier(probeData.Pulser.Serie, probeData.Pulser.Model, probeData.ProbeType == BusinessCore.PhasedArray.ProbeType.LinearDual), new ProbePartIdentifier(string.Empty, string.Empty, false), probeData.ProbeConfigurationType, probeData.Pulser.UserDefinedIdentifier ?? "");
            }
            else
            {
                // Casting to object makes this a plain reference null test that no overloaded ==
                // on the wedge type can change. Without a single wedge, the dual wedge is used and
                // marked dual.
                ProbePartIdentifier wedgeIdentifier = (object)probeData.Wedge != null ? new ProbePartIdentifier(probeData.Wedge.Serie, probeData.Wedge.Model, false) : new ProbePartIdentifier(probeData.DualWedge.Serie, probeData.DualWedge.Model, true);
                return new ProbeIdentifier(new ProbePartIdentifier(probeData.Pulser.Serie, probeData.Pulser.Model, probeData.ProbeType == BusinessCore.PhasedArray.ProbeType.LinearDual), wedgeIdentifier, probeData.ProbeConfigurationType, probeData.Pulser.UserDefinedIdentifier ?? "");
            }
        }

        public static ProbeIdentifier GetWedgeIdentifier(IPhasedArrayProbe probeData)
        {
            string wedgeSerie, wedgeModel, wedgeUserDefinedIdentifier;
            bool isDualWedge;
            ProbeConfigurationType configurationType;
            // A single wedge is always labelled Compact, while a dual wedge keeps its own
            // configuration type. The returned type follows the wedge, not the probe.
            if ((object)probeData.Wedge != null)
            {
                wedgeSerie = probeData.Wedge.Serie;
                wedgeModel = probeData.Wedge.Model;
                wedgeUserDefinedIdentifier = probeData.Wedge.UserDefinedIdentifier;
                isDualWedge = false;
                configurationType = ProbeConfigurationType.Compact;
            }
            else
            {
                wedgeSerie = probeData.DualWedge.Serie;
                wedgeModel = probeData.DualWedge.Model;
                wedgeUserDefinedIdentifier = probeData.DualWedge.UserDefinedIdentifier;
                isDualWedge = true;
                configurationType = probeData.DualWedge.ConfigurationType;
            }

            return new ProbeIdentifier(new ProbePartIdentifier(string.Empty, string.Empty, false), new ProbePartIdentifier(wedgeSerie, wedgeModel, isDualWedge), configurationType, wedgeUserDefinedIdentifier);
        }
    }
}
