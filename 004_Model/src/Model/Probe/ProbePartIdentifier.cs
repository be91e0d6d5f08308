/*
 * Names one part of a probe, a transducer or a wedge, by serie and model, and also carries a dual
 * flag and a debug label. Identity is serie plus model only, so IsDual and DebugName take no part
 * in equality or hashing.
 */
using System;
using System.Runtime.CompilerServices;

namespace Minoza.Model.Probe
{
    public struct ProbePartIdentifier
    {
        public string DebugName { get; }
        public string Serie { get; }
        public string Model { get; }
        public bool IsDual { get; }

        /// <summary>
        /// Both strings must be non-null, though empty strings are accepted and mark an absent
        /// part. debugName falls back to the caller's member, file and line.
        /// </summary>
        public ProbePartIdentifier(string serie, string model, bool isDual, string debugName = "", [CallerMemberName] string callerMemberName = "", [CallerFilePath] string callerFilePath = "", [CallerLineNumber] int callerLineNumber = 0)
        {
            if (serie == null)
            {
                throw new ArgumentNullException(nameof(serie));
            }

            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            Serie = serie;
            Model = model;
            IsDual = isDual;
            DebugName = !string.IsNullOrWhiteSpace(debugName) ? debugName : $"{callerMemberName} ({callerFilePath}:{callerLineNumber})";
        }

        public override string ToString()
        {
            return Serie + ";" + Model;
        }

        public static bool operator ==(ProbePartIdentifier c1, ProbePartIdentifier c2)
        {
            return c1.Equals(c2);
        }

        public static bool operator !=(ProbePartIdentifier c1, ProbePartIdentifier c2)
        {
            return !c1.Equals(c2);
        }

        public bool Equals(ProbePartIdentifier other)
        {
            return Serie == other.Serie && Model == other.Model;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            return obj is ProbePartIdentifier && Equals((ProbePartIdentifier)obj);
        }

        // ReSharper disable once NonReadonlyMemberInGetHashCode
        public override int GetHashCode()
        {
            // The null checks cover default(ProbePartIdentifier), whose strings are null because
            // no constructor ran.
            return ((Serie?.GetHashCode() ?? 0) * 397) ^ (Model?.GetHashCode() ?? 0);
        }
    }
}
