/*
 * Creates one shared Diagnostic instance on first use of the class and exposes it read-only
 * through Instance.
 */
using Minoza.DiagnosticFoundation;

namespace Minoza.DataAbstraction.RAWCycleDataFile
{
    internal static class DiagnosticSingleton
    {
        public static DiagnosticFoundation.Diagnostic Instance { get; }

        static DiagnosticSingleton()
        {
            Instance = new DiagnosticFoundation.Diagnostic();
        }
    }
}
