/*
 * Checks a loaded ModelSetup and returns the set of problems found; an empty set means no check
 * failed. A first pass rejects any setup missing a required section with IncoherentArguments
 * alone, since every later check dereferences those sections. Each remaining check can add a
 * ValidationType: per-group options, one palette per palette category, platform and module
 * support, minimum application version, and exactly three alarms. Because the result is a HashSet,
 * a problem found in several groups is reported once.
 */
namespace Minoza.Model.Validation
{
    using System.Collections.Generic;
    using System.Linq;
    using Minoza.Model.File;
    using Minoza.Model.Setup;
    using Minoza.Model.Setup.Enums;

    internal static class Validation
    {
        internal static HashSet<ValidationType> ValidateSetup(ModelSetup setup, ValidationInformation validationInformation)
        {
            HashSet<ValidationType> result = new HashSet<ValidationType>();

            // Alarm and specimen sub-fields are checked inside this condition by the helper
            // methods, and evaluation stops at the first failing test, so the helpers only receive
            // non-null arguments.
            if (setup == null || setup.Ascan == null || setup.Cursors == null || setup.GeneralDisplay == null || setup.HardwareInformation == null ||
                setup.SoftwareInformation == null || setup.SoftwareInformation.ApplicationName == null || setup.GroupSetups == null ||
                setup.Alarms == null || HaveAlarmsInvalidArguments(setup.Alarms) || setup.Specimen == null || HasSpecimenInvalidArguments(setup.Specimen) ||
                setup.PhasedArrayTechnologySetup?.SingleElementConnectorSetup?.ProbeAssembliesSetup == null ||
                setup.PhasedArrayTechnologySetup?.MultiElementConnectorSetup?.ProbeAssembliesSetup == null ||
                setup.ConventionalTechnologySetup?.SingleElementConnectorSetup?.ProbeAssembliesSetup == null ||
                setup.GeneralDisplay.PalettesSetup?.AmplitudePalettes == null || setup.GeneralDisplay.PalettesSetup?.PositionPalettes == null ||
                setup.GeneralDisplay.PalettesSetup?.TofdPalettes == null || setup.EncoderPresetSetup == null ||
                setup.DigitalInputs == null)
            {
                result.Add(ValidationType.IncoherentArguments);
                return result;
            }

            // Group checks do not stop early; every group is inspected, and each may add several
            // results.
            foreach (var groupSetup in setup.GroupSetups.GroupSetupList)
            {
                if (groupSetup.GatesByContext)
                {
                    result.Add(ValidationType.GroupGatesByContextNotSupported);
                }

                if (groupSetup.ReadingSetup.Readings == null || groupSetup.CScanSources == null)
                {
                    result.Add(ValidationType.IncoherentArguments);
                }

                if (groupSetup.PaletteZoomSetups == null)
                {
                    result.Add(ValidationType.IncoherentArguments);
                }

                if (groupSetup.DataSource == DataSourceType.CScan)
                {
                    result.Add(ValidationType.GroupCScanDataSourceNotSupported);
                }
            }

            ValidatePalettes(setup.GeneralDisplay.PalettesSetup.AmplitudePalettes, result);
            ValidatePalettes(setup.GeneralDisplay.PalettesSetup.PositionPalettes, result);
            ValidatePalettes(setup.GeneralDisplay.PalettesSetup.TofdPalettes, result);

            // The setup's platform and module IDs are converted to model enums before the lookup
            // in the supported lists.
            if (!validationInformation.SupportedPlatforms.Contains(SetupEnumsConverter.Convert(setup.HardwareInformation.PlatformId)))
            {
                result.Add(ValidationType.SetupPlatformNotCompatible);
            }

            if (!validationInformation.SupportedModules.Contains(SetupEnumsConverter.Convert(setup.HardwareInformation.ModuleId)))
            {
                result.Add(ValidationType.SetupModuleNotCompatible);
            }

            if (!VersionIsSupported(setup.SoftwareInformation, validationInformation.SupportedApplications))
            {
                result.Add(ValidationType.SetupVersionNotLatest);
            }

            if (setup.GroupSetups.GroupSetupList.Count == 0)
            {
                result.Add(ValidationType.NoGroupConfiguration);
            }

            // The count must be exactly 3; two or four alarms both add NoAlarmConfiguration.
            if (setup.Alarms.Count != 3)
            {
                result.Add(ValidationType.NoAlarmConfiguration);
            }

            return result;
        }

        /// <summary>
        /// Accepts a version when some supported application of the same type has a minimum it
        /// meets. With a minimum of 2.3, versions 2.3, 2.9 and 3.0 pass, while 2.2 and 1.9 fail. An
        /// application ID with no matching entry, or an empty list, returns false.
        /// </summary>
        internal static bool VersionIsSupported(SoftwareInformationSetup softwareInformationSetup, List<ApplicationInformation> supportedApplications)
        {
            bool isVersionAccepted = false;

            foreach (ApplicationInformation application in supportedApplications)
            {
                if (softwareInformationSetup.ApplicationId == SetupEnumsConverter.Convert(application.ApplicationType))
                {
                    if (softwareInformationSetup.MajorVersion > application.MinimumMajorVersion ||
                        (softwareInformationSetup.MajorVersion == application.MinimumMajorVersion && softwareInformationSetup.MinorVersion >= application.MinimumMinorVersion))
                    {
                        isVersionAccepted = true;
                        break;
                    }
                }
            }

            return isVersionAccepted;
        }

        private static bool HaveAlarmsInvalidArguments(IEnumerable<AlarmSetup> alarms)
        {
            return alarms.Any(alarm => alarm.SelectedGroupIDs == null || alarm.AlarmConditions == null);
        }

        private static bool HasSpecimenInvalidArguments(SpecimenSetup specimen)
        {
            return specimen.Plate == null || specimen.Plate.Weld == null || specimen.Pipe == null || specimen.Pipe.Weld == null;
        }

        private static void ValidatePalettes(List<PaletteSetup> palettes, HashSet<ValidationType> result)
        {
            // Exactly one palette is required per category: zero or two palettes add
            // MalformedPalette, and every palette present is still checked for colors.
            if (palettes.Count == 0 || palettes.Count > 1)
            {
                result.Add(ValidationType.MalformedPalette);
            }

            foreach (PaletteSetup palette in palettes)
            {
                if (palette.MainColors.Count == 0)
                {
                    result.Add(ValidationType.NoPaletteColors);
                }
            }
        }
    }
}
