/*
 * Holds three validation switches for raw cycle data and stores them as XML in a file next to the
 * running assembly. DeveloperSettingsFile fills the shared Current instance from that file when
 * the class is first used, and again on each LoadCurrent call. A missing or unparsable file gives
 * all-false defaults. Callers change Current and call SaveCurrent to write it back to the same
 * path.
 */
using Minoza.Foundation;
using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace Minoza.DataAbstraction.RAWCycleDataFile
{
    [XmlRoot]
    public class DeveloperSettings
    {
        public bool ValidateRawCycleDataOnRead { get; set; }
        public bool ValidateRawCycleDataOnWrite { get; set; }
        public bool EnableFullRuntimeCheck { get; set; }

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor. It starts every switch at
        /// false, so any element missing from the XML stays false after deserialization.
        /// </summary>
        public DeveloperSettings()
        {
            DeactivateAllValidations();
        }

        public void ActivateAllValidations()
        {
            DiagnosticSingleton.Instance.Logger.LogWarning("Minoza.DataAbstraction.RAWCycleDataFile.DeveloperSettings.DeveloperSettings.ActivateAllValidations(), performances will be slower!", nameof(ActivateAllValidations));
            ValidateRawCycleDataOnRead = true;
            ValidateRawCycleDataOnWrite = true;
            EnableFullRuntimeCheck = true;
        }

        public void DeactivateAllValidations()
        {
            ValidateRawCycleDataOnRead = false;
            ValidateRawCycleDataOnWrite = false;
            EnableFullRuntimeCheck = false;
        }
    }

    internal static class DeveloperSettingsFile
    {
        public static DeveloperSettings Current;

        private const string Extension = ".developpersettings";

        static DeveloperSettingsFile()
        {
            LoadCurrent();
        }

        /// <summary>
        /// Returns true only when the file existed and deserialized. Otherwise Current is replaced
        /// with defaults and false is returned, so Current is not left null.
        /// </summary>
        public static bool LoadCurrent()
        {
            Current = TryRead(GetFilePath());

            if (Current == null)
            {
                Current = CreateDefault();
                return false;
            }

            return true;
        }

        public static void SaveCurrent()
        {
            Write(GetFilePath(), Current);
        }
        
        private static string GetFilePath()
        {
            // The file name is the assembly name plus the extension; an assembly named Foo gives
            // Foo.developpersettings in the running directory.
            var assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
            return Path.Combine(DirectoryHelper.GetRunningDirectory(), $"{assemblyName}{Extension}");
        }

        private static DeveloperSettings CreateDefault()
        {
            return new DeveloperSettings();
        }
        
        private static DeveloperSettings TryRead(string path)
        {
            if (File.Exists(path) == false)
            {
                return null;
            }

            // XmlSerializer reports malformed XML as InvalidOperationException, which falls back
            // to defaults. Other errors, such as I/O failures, are not caught here.
            try
            {
                return Read(path);
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }
        
        private static DeveloperSettings Read(string path)
        {
            using (var reader = new StreamReader(path))
            {
                var serializer = new XmlSerializer(typeof(DeveloperSettings));
                return (DeveloperSettings)serializer.Deserialize(reader);
            }
        }
        
        /// <summary>
        /// StreamWriter truncates an existing file, so the previous settings are fully replaced.
        /// </summary>
        private static void Write(string path, DeveloperSettings settings)
        {
            using (var writer = new StreamWriter(path))
            {
                var serializer = new XmlSerializer(typeof(DeveloperSettings));
                serializer.Serialize(writer, settings);
            }
        }
    }
}
