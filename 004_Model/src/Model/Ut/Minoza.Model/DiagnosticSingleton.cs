namespace Minoza.Model.Diagnostic
{
    using Minoza.DiagnosticFoundation;

    /// <summary>
    /// A singleton to have 1 instance of the diagnostic used for Model.
    /// </summary>
    internal static class DiagnosticSingleton
    {
        internal static Diagnostic Instance
        {
            get;
        }

        /// <summary>
        /// Runs once, before the first access to Instance, so every caller in Model shares the same
        /// Diagnostic.
        /// </summary>
        static DiagnosticSingleton()
        {
            Instance = new Diagnostic();
        }

        public static void HandlePropertyLogging(string message)
        {
            Instance.Logger.LogInformation(message, "HandlePropertyLogging");
        }
    }
}
