using Minoza.DiagnosticFoundation;

namespace Minoza.DataAbstraction.RAWCycleDataFile
{
    internal static class DiagnosticSingleton
    {
        public static Diagnostic Instance { get; }

        static DiagnosticSingleton()
        {
            Instance = new Diagnostic();
        }
    }
}
