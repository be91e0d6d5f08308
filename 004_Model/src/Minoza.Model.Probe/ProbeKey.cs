using System;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Probe
{
    /// <summary>
    /// Identifies a probe or a wedge of the probe databases: two keys are equal when all their parts are.
    /// </summary>
    public struct ProbeKey : IEquatable<ProbeKey>
    {
        /// <summary>
        /// The serie of the default (special) probes and wedges.
        /// </summary>
        internal const string DefaultSerie = "Default";

        /// <summary>
        /// The model of the unknown probes and wedges.
        /// </summary>
        internal const string UnknownModel = "Unknown";

        /// <summary>
        /// Initializes a new instance of the <see cref="ProbeKey"/> struct.
        /// </summary>
        /// <param name="probeKeyType">What the key designates.</param>
        /// <param name="serie">The serie.</param>
        /// <param name="model">The model.</param>
        /// <param name="userDefinedIdentifier">The user defined identifier (a serial number or a name).</param>
        /// <param name="integratedWedgeSerie">The serie of the integrated wedge, empty when there is none.</param>
        /// <param name="integratedWedgeModel">The model of the integrated wedge, empty when there is none.</param>
        /// <param name="probeConfigurationType">The probe configuration.</param>
        public ProbeKey(ProbeKeyType probeKeyType, string serie, string model, string userDefinedIdentifier, string integratedWedgeSerie, string integratedWedgeModel, ProbeConfigurationType probeConfigurationType)
        {
            ProbeKeyType = probeKeyType;
            Serie = serie ?? string.Empty;
            Model = model ?? string.Empty;
            UserDefinedIdentifier = userDefinedIdentifier ?? string.Empty;
            IntegratedWedgeSerie = integratedWedgeSerie ?? string.Empty;
            IntegratedWedgeModel = integratedWedgeModel ?? string.Empty;
            ProbeConfigurationType = probeConfigurationType;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProbeKey"/> struct for a new probe or wedge, whose names are still empty.
        /// </summary>
        /// <param name="probeKeyType">What the key designates.</param>
        /// <param name="probeConfigurationType">The probe configuration.</param>
        public ProbeKey(ProbeKeyType probeKeyType, ProbeConfigurationType probeConfigurationType)
            : this(probeKeyType, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, probeConfigurationType)
        {
        }

        /// <summary>
        /// Gets what the key designates.
        /// </summary>
        public ProbeKeyType ProbeKeyType { get; }

        /// <summary>
        /// Gets the serie.
        /// </summary>
        public string Serie { get; }

        /// <summary>
        /// Gets the model.
        /// </summary>
        public string Model { get; }

        /// <summary>
        /// Gets the user defined identifier (a serial number or a name).
        /// </summary>
        public string UserDefinedIdentifier { get; }

        /// <summary>
        /// Gets the serie of the integrated wedge, empty when there is none.
        /// </summary>
        public string IntegratedWedgeSerie { get; }

        /// <summary>
        /// Gets the model of the integrated wedge, empty when there is none.
        /// </summary>
        public string IntegratedWedgeModel { get; }

        /// <summary>
        /// Gets the probe configuration.
        /// </summary>
        public ProbeConfigurationType ProbeConfigurationType { get; }

        /// <summary>
        /// Creates the key of the unknown probe or wedge of a configuration.
        /// </summary>
        /// <param name="probeKeyType">What the key designates.</param>
        /// <param name="probeConfigurationType">The probe configuration.</param>
        /// <returns>The key.</returns>
        public static ProbeKey CreateUnknown(ProbeKeyType probeKeyType, ProbeConfigurationType probeConfigurationType)
        {
            return new ProbeKey(probeKeyType, DefaultSerie, UnknownModel, string.Empty, string.Empty, string.Empty, probeConfigurationType);
        }

        /// <summary>
        /// Creates the key of the editable unknown probe or wedge of a connector.
        /// </summary>
        /// <param name="connectorIdentifier">The connector.</param>
        /// <param name="probeKeyType">What the key designates.</param>
        /// <param name="probeConfigurationType">The probe configuration.</param>
        /// <returns>The key.</returns>
        public static ProbeKey CreateUnknownEditable(ConnectorIdentifier connectorIdentifier, ProbeKeyType probeKeyType, ProbeConfigurationType probeConfigurationType)
        {
            return new ProbeKey(probeKeyType, DefaultSerie, UnknownModel, connectorIdentifier.Identifier.ToString(), string.Empty, string.Empty, probeConfigurationType);
        }

        /// <summary>
        /// Gets whether the probe transmits and receives with separate elements.
        /// </summary>
        /// <returns>True for a dual probe or wedge.</returns>
        public bool IsDual()
        {
            return ProbeConfigurationType.IsDual();
        }

        /// <summary>
        /// Gets whether the key designates an unknown probe or wedge.
        /// </summary>
        /// <returns>True for an unknown probe or wedge.</returns>
        public bool IsUnknown()
        {
            return IsDefaultSerie() && IsDefaultModel();
        }

        /// <summary>
        /// Gets whether the key designates an unknown conventional probe or wedge.
        /// </summary>
        /// <returns>True for an unknown conventional probe or wedge.</returns>
        public bool IsConventionalUnknown()
        {
            return IsUnknown() && ProbeConfigurationType.IsConventional();
        }

        /// <summary>
        /// Gets whether the serie is the one of the default probes.
        /// </summary>
        /// <returns>True for the default serie.</returns>
        public bool IsDefaultSerie()
        {
            return Serie == DefaultSerie;
        }

        /// <summary>
        /// Gets whether the model is the one of the unknown probes.
        /// </summary>
        /// <returns>True for the default model.</returns>
        public bool IsDefaultModel()
        {
            return Model == UnknownModel;
        }

        /// <summary>
        /// Gets whether the user defined identifier is the default (empty) one.
        /// </summary>
        /// <returns>True for the default identifier.</returns>
        public bool IsDefaultUserDefinedIdentifier()
        {
            return string.IsNullOrEmpty(UserDefinedIdentifier);
        }

        /// <summary>
        /// Gets whether two keys are equal.
        /// </summary>
        /// <param name="left">The first key.</param>
        /// <param name="right">The second key.</param>
        /// <returns>True when they are equal.</returns>
        public static bool operator ==(ProbeKey left, ProbeKey right)
        {
            return left.Equals(right);
        }

        /// <summary>
        /// Gets whether two keys differ.
        /// </summary>
        /// <param name="left">The first key.</param>
        /// <param name="right">The second key.</param>
        /// <returns>True when they differ.</returns>
        public static bool operator !=(ProbeKey left, ProbeKey right)
        {
            return !left.Equals(right);
        }

        /// <inheritdoc />
        public bool Equals(ProbeKey other)
        {
            return ProbeKeyType == other.ProbeKeyType
                && ProbeConfigurationType == other.ProbeConfigurationType
                && string.Equals(Serie, other.Serie)
                && string.Equals(Model, other.Model)
                && string.Equals(UserDefinedIdentifier, other.UserDefinedIdentifier)
                && string.Equals(IntegratedWedgeSerie, other.IntegratedWedgeSerie)
                && string.Equals(IntegratedWedgeModel, other.IntegratedWedgeModel);
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return obj is ProbeKey other && Equals(other);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            unchecked
            {
                int hash = (int)ProbeKeyType;
                hash = (hash * 397) ^ (int)ProbeConfigurationType;
                hash = (hash * 397) ^ (Serie?.GetHashCode() ?? 0);
                hash = (hash * 397) ^ (Model?.GetHashCode() ?? 0);
                hash = (hash * 397) ^ (UserDefinedIdentifier?.GetHashCode() ?? 0);
                hash = (hash * 397) ^ (IntegratedWedgeSerie?.GetHashCode() ?? 0);
                return (hash * 397) ^ (IntegratedWedgeModel?.GetHashCode() ?? 0);
            }
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return $"{ProbeKeyType};{Serie};{Model};{UserDefinedIdentifier};{IntegratedWedgeSerie};{IntegratedWedgeModel};{ProbeConfigurationType}";
        }
    }
}
