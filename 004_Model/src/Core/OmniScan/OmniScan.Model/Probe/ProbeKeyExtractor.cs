/*
 * Builds ProbeKey values that identify a probe or a wedge, either from live conventional or
 * phased-array business objects or from a stored ProbeIdentifier. A probe key carries the pulser's
 * serie, model and user identifier, plus the wedge serie and model only when the wedge is
 * integrated. A wedge key carries the wedge's own serie, model and user identifier, with empty
 * wedge slots and a configuration type fixed by the wedge kind. The identifier-based methods
 * choose between the two shapes by whether a transducer model is present.
 */
using Minoza.BusinessCore.Conventional;
using Minoza.BusinessCore.PhasedArray;

namespace Minoza.Model.Probe
{
    public static class ProbeKeyExtractor
    {
        internal static ProbeKey CreateProbeKey(IConventionalProbe probe)
        {
            // Wedge fields are filled only for an integrated wedge; a probe used with a separate
            // wedge gets empty wedge slots, so its key does not depend on which wedge is mounted.
            var wedgeSerieKey = probe.IsIntegratedWedge ? probe.Wedge.Serie : string.Empty;
            var wedgeModelKey = probe.IsIntegratedWedge ? probe.Wedge.Model : string.Empty;

            return new ProbeKey(
                ProbeKeyType.Probe,
                probe.Pulser.Serie,
                probe.Pulser.Model,
                probe.Pulser.UserDefinedIdentifier,
                wedgeSerieKey,
                wedgeModelKey,
                probe.ProbeConfigurationType);
        }

        /// <summary>
        /// Wedge keys move the wedge's serie and model into the primary slots and leave the second
        /// pair empty.
        /// </summary>
        internal static ProbeKey CreateProbeKey(IConventionalWedge wedge)
        {
            return new ProbeKey(
                ProbeKeyType.Wedge,
                wedge.Serie,
                wedge.Model,
                wedge.UserDefinedIdentifier,
                "",
                "",
                ProbeConfigurationType.Conventional);
        }

        internal static ProbeKey CreateProbeKey(IPhasedArrayProbe probe)
        {
            var wedgeSerieKey = string.Empty;
            var wedgeModelKey = string.Empty;
            // A phased-array probe's integrated wedge may be a single wedge or a dual wedge; when
            // Wedge is null the dual wedge supplies the serie and model.
            if (probe.IsIntegratedWedge)
            {
                wedgeSerieKey = probe.Wedge != null ? probe.Wedge.Serie : probe.DualWedge.Serie;
                wedgeModelKey = probe.Wedge != null ? probe.Wedge.Model : probe.DualWedge.Model;
            }
            return new ProbeKey(ProbeKeyType.Probe,
                                probe.Pulser.Serie,
                                probe.Pulser.Model,
                                probe.Pulser.UserDefinedIdentifier,
                                wedgeSerieKey,
                                wedgeModelKey,
                                probe.ProbeConfigurationType);
        }

        internal static ProbeKey CreateProbeKey(IPhasedArrayWedge wedge)
        {
            return new ProbeKey(ProbeKeyType.Wedge, wedge.Serie, wedge.Model, wedge.UserDefinedIdentifier, "", "", ProbeConfigurationType.PhasedArray);
        }

        internal static ProbeKey CreateProbeKey(IPhasedArrayDualWedge dualWedge)
        {
            // Every configuration type other than MatrixL maps to MatrixA in the key.
            var isL = dualWedge.ConfigurationType == ProbeConfigurationType.MatrixL;
            return new ProbeKey(ProbeKeyType.Wedge, dualWedge.Serie, dualWedge.Model, dualWedge.UserDefinedIdentifier, "", "",
                                     isL ? ProbeConfigurationType.MatrixL : ProbeConfigurationType.MatrixA);
        }

        /// <summary>
        /// When the identifier has a transducer model, a probe key is built from the transducer and
        /// wedge identifiers; otherwise a wedge key is built from the wedge identifier alone,
        /// keeping the identifier's own configuration type.
        /// </summary>
        public static ProbeKey ConventionalProbeIdentifierToProbeKey(ProbeIdentifier identifier)
        {
            if (IsProbe(identifier))
            {
                return new ProbeKey(ProbeKeyType.Probe, identifier.TransducerIdentifier.Serie, identifier.TransducerIdentifier.Model,
                                    identifier.UserDefinedIdentifier,
                                    identifier.WedgeIdentifier.Serie, identifier.WedgeIdentifier.Model, identifier.ProbeConfigurationType);
            }

            return new ProbeKey(ProbeKeyType.Wedge, identifier.WedgeIdentifier.Serie, identifier.WedgeIdentifier.Model, identifier.UserDefinedIdentifier, "", "", identifier.ProbeConfigurationType);
        }

        /// <summary>
        /// Same probe-or-wedge choice as the conventional variant: a non-empty transducer model
        /// gives a probe key, otherwise a wedge key with empty second slots.
        /// </summary>
        public static ProbeKey PhasedArrayProbeIdentifierToProbeKey(ProbeIdentifier identifier)
        {
            if (IsProbe(identifier))
            {
                return new ProbeKey(ProbeKeyType.Probe, identifier.TransducerIdentifier.Serie, identifier.TransducerIdentifier.Model,
                                    identifier.UserDefinedIdentifier, identifier.WedgeIdentifier.Serie, identifier.WedgeIdentifier.Model, identifier.ProbeConfigurationType);
            }

            return new ProbeKey(ProbeKeyType.Wedge, identifier.WedgeIdentifier.Serie, identifier.WedgeIdentifier.Model, identifier.UserDefinedIdentifier, "", "", identifier.ProbeConfigurationType);
        }

        /// <summary>
        /// Only the transducer model is tested: an identifier with model "" but a non-empty
        /// transducer serie is still treated as a wedge.
        /// </summary>
        private static bool IsProbe(ProbeIdentifier identifier)
        {
            return identifier.TransducerIdentifier.Model != string.Empty;
        }
    }
}
