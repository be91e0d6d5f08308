/*
 * Identifies a probe by pairing a transducer part with a wedge part and a user-defined string, and
 * also carries a configuration type and a debug label. Equality, hashing and ToString use only the
 * two parts and the user-defined string. Two identifiers that differ only in configuration type or
 * debug label are therefore equal and hash alike.
 */
using System;
using System.Runtime.CompilerServices;

namespace Minoza.Model.Probe
{
    public struct ProbeIdentifier
    {
        public string DebugName { get; }
        public ProbePartIdentifier TransducerIdentifier { get; }
        public ProbePartIdentifier WedgeIdentifier { get; }
        public string UserDefinedIdentifier { get; }
        public ProbeConfigurationType ProbeConfigurationType { get; }

        /// <summary>
        /// The compiler fills the caller attributes at each call site. A call that omits debugName,
        /// or passes only whitespace, gets a label such as "GetIdentifier (path:line)".
        /// </summary>
        public ProbeIdentifier(ProbePartIdentifier transducerIdentifier, ProbePartIdentifier wedgeIdentifier, ProbeConfigurationType probeConfigurationType, string userDefinedIdentifier, string debugName = "", [CallerMemberName] string callerMemberName = "", [CallerFilePath] string callerFilePath = "", [CallerLineNumber] int callerLineNumber = 0)
        {
            if (userDefinedIdentifier == null)
            {
                throw new ArgumentNullException(nameof(userDefinedIdentifier));
            }

            TransducerIdentifier = transducerIdentifier;
            WedgeIdentifier = wedgeIdentifier;
            UserDefinedIdentifier = userDefinedIdentifier;
            ProbeConfigurationType = probeConfigurationType;
            DebugName = !string.IsNullOrWhiteSpace(debugName) ? debugName : $"{callerMemberName} ({callerFilePath}:{callerLineNumber})";
        }

        /// <summary>
        /// Each part prints as Serie;Model, so transducer A/B with an empty wedge and user X gives
        /// "A;B;;;X".
        /// </summary>
        public override string ToString()
        {
            return $"{TransducerIdentifier};{WedgeIdentifier};{UserDefinedIdentifier}";
        }

        public static bool operator ==(ProbeIdentifier c1, ProbeIdentifier c2)
        {
            return c1.Equals(c2);
        }

        public static bool operator !=(ProbeIdentifier c1, ProbeIdentifier c2)
        {
            return !c1.Equals(c2);
        }

        public bool Equals(ProbeIdentifier other)
        {
            return TransducerIdentifier == other.TransducerIdentifier && WedgeIdentifier == other.WedgeIdentifier && UserDefinedIdentifier == other.UserDefinedIdentifier;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            return obj is ProbeIdentifier && Equals((ProbeIdentifier)obj);
        }

        // ReSharper disable NonReadonlyMemberInGetHashCode
        public override int GetHashCode()
        {
            // Multiplying by 397 before each XOR makes field order matter. The null check covers
            // default(ProbeIdentifier), which skips the constructor and leaves the string null.
            return ((TransducerIdentifier.GetHashCode() * 397) ^ WedgeIdentifier.GetHashCode()) * 397 ^ (UserDefinedIdentifier != null ? UserDefinedIdentifier.GetHashCode() : 0);
        }
        // ReSharper restore NonReadonlyMemberInGetHashCode
    }
}
