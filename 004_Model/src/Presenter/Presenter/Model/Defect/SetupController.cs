/*
 * Moves a complete instrument setup between a ModelSetup object and the live state held by the
 * UltrasoundController's sub-controllers. ApplyPresenterSetup checks a setup against
 * FreedomValidationInformation, or against caller-supplied rules, and then pushes each section
 * into the sub-controller that owns it. ExtractPresenterSetup reads the same sections back into a
 * new ModelSetup. The two methods share _setupCreationVersion, so a setup extracted after an apply
 * keeps the applied setup's creation version. The constructor stores the state at construction as
 * the default setup and passes ExtractPresenterSetup to a SetupComparer, which the change-tracking
 * members delegate to.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Utilities;
using Minoza.BusinessCore.Setup;
using Minoza.Foundation.Storage;
using Minoza.Model.Setup;
using Minoza.Model.Setup.Synchronization;
using Minoza.Model.Validation;
using Minoza.Model.Version;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Diagnostic;
using Minoza.Model.Tool;

using Minoza.Model.UltrasoundTechnology;


namespace Minoza.Model.File
{
	public partial class SetupController : ISetupComparer
	{
		private readonly UltrasoundController _ultrasoundController;
		/// <summary>
		/// Rules built once in the constructor and used whenever a caller supplies no
		/// ValidationInformation of its own.
		/// </summary>
		private ValidationInformation FreedomValidationInformation { get; set; }
		private readonly ModelSetup _defaultSetup;
		private readonly ILocalSettings _localSettings;
		/// <summary>
		/// Creation version written into every extracted setup. ApplyPresenterSetup sets it. If
		/// nothing has been applied, the first extract sets it from the version of a fresh
		/// ModelSetup.
		/// </summary>
		private Setup.Version _setupCreationVersion;
        private readonly ISetupComparer _setupComparer;

		internal SetupController(UltrasoundController ultrasoundController, ILocalSettings localSettings, Func<Minoza.BusinessCore.Setup.BusinessSetup> getBusinessSetup)
		{
			_ultrasoundController = ultrasoundController;
			InitializeFreedomValidationInformation();
			_localSettings = localSettings;
			// The controllers' state at this moment becomes the default that
			// GetDefaultPresenterSetup hands out. This first extract also sets
			// _setupCreationVersion, because it is still null here.
			_defaultSetup = ExtractPresenterSetup();
            // The comparer receives the extract method itself rather than a snapshot, so each
            // comparison can read the current state.
            _setupComparer = new SetupComparer(ExtractPresenterSetup, getBusinessSetup);
        }

		/// <summary>
		/// Returns the validation types the setup fails, where an empty set means it passes the
		/// built-in rules. A null setup is rejected before validation runs.
		/// </summary>
		internal HashSet<ValidationType> ValidatePresenterSetup(ModelSetup setup)
		{
			setup.ThrowIfNull();
			return Model.Validation.Validation.ValidateSetup(setup, FreedomValidationInformation);
		}

		/// <summary>
		/// Validation runs before anything is applied, and any failure throws ArgumentException, so
		/// an invalid setup leaves every controller unchanged. The returned adjustment set is
		/// always empty.
		/// </summary>
		internal HashSet<AdjustmentType> ApplyPresenterSetup(ModelSetup setup, ValidationInformation validationInformation = null)
		{
            HashSet<ValidationType> result;

            if (validationInformation == null)
            {
                result = Model.Validation.Validation.ValidateSetup(setup, FreedomValidationInformation); ;
            }
            else
            {
                result = Model.Validation.Validation.ValidateSetup(setup, validationInformation);
            }

			if (result.Any())
			{
				throw new ArgumentException("Invalid setup.");
			}

			// Example: a setup with no CreationVersion and Version V makes every later extracted
			// setup report V as its creation version.
			_setupCreationVersion = setup.CreationVersion != null ? new Setup.Version(setup.CreationVersion) : new Setup.Version(setup.Version);
			_ultrasoundController.DisplaySettings.ApplyPercentageModeSetup(setup);
			_ultrasoundController.CursorPositions.ApplySetup(setup.Cursors);
			_ultrasoundController.InternalGroups.ApplySetup(setup.GroupSetups);
			_ultrasoundController.AlarmSelection.ApplySetup(setup.Alarms);
			_ultrasoundController.DigitalInputSelection.ApplySetup(setup.DigitalInputs);            
			_ultrasoundController.InternalSpecimen.ApplySetup(setup.Specimen);
            _ultrasoundController.EncoderPresets.ApplySetup(setup.EncoderPresetSetup);
            _ultrasoundController.InternalFileTraceability.ApplySetup(setup.FileTraceability);
            _ultrasoundController.InternalGeoLocation.ApplySetup(setup.GeoCoordinate);

			// The incoming setup's current group is selected after the group setups are applied
			// and before the phased-array and conventional technology setups are applied.
			uint groupId = setup.GroupSetups.CurrentGroupID;
			_ultrasoundController.AcquisitionController.ChangeGroupIndex(groupId);
            _ultrasoundController.InternalPhasedArrayTechnology.ApplySetup(setup.PhasedArrayTechnologySetup);
            _ultrasoundController.InternalConventionalTechnology.ApplySetup(setup.ConventionalTechnologySetup);
            _ultrasoundController.DisplaySettings.ApplySetup(setup);
			// Palette depends on display "skin". Display needs to be set first.
			_ultrasoundController.InternalPalettes.ApplySetup(setup.GeneralDisplay.PalettesSetup);
			_ultrasoundController.FileController.SaveNameGenerator.Prefix.Value = setup.SaveFileName;
            _ultrasoundController.InternalInspection.ApplySetup();
            _ultrasoundController.UpdateDataFileHardwareInformation(new HardwareInformationSettings(setup.HardwareInformation));
            _ultrasoundController.ScanModelAxis.Zoom.Reset();
            _ultrasoundController.SoftwareInformationSettings.ApplySetup(setup.SoftwareInformation);

            return new HashSet<AdjustmentType>();
		}

		internal ModelSetup GetDefaultPresenterSetup()
		{
			// Returns a clone rather than the stored default instance.
			return _defaultSetup.Clone();
		}

		internal ModelSetup ExtractPresenterSetup()
		{
			// Built fresh on each call. Each section is read from the current sub-controller
			// state, and the display and software-information sections are filled into the new
			// object in place.
			var extractedSetup = new ModelSetup();

			if (_setupCreationVersion == null)
			{
				_setupCreationVersion = new Setup.Version(extractedSetup.Version);
			}

			extractedSetup.CreationVersion = new Setup.Version(_setupCreationVersion);
			extractedSetup.Cursors = _ultrasoundController.CursorPositions.ExtractSetup();
			extractedSetup.GroupSetups = _ultrasoundController.InternalGroups.ExtractSetup();
			extractedSetup.Alarms = _ultrasoundController.AlarmSelection.ExtractSetup();            
			extractedSetup.Specimen = _ultrasoundController.InternalSpecimen.ExtractSetup();
			extractedSetup.DigitalInputs = _ultrasoundController.DigitalInputSelection.ExtractSetup();
			extractedSetup.ConventionalTechnologySetup = _ultrasoundController.InternalConventionalTechnology.ExtractSetup();
            extractedSetup.PhasedArrayTechnologySetup = _ultrasoundController.InternalPhasedArrayTechnology.ExtractSetup();
            extractedSetup.GeneralDisplay.PalettesSetup = _ultrasoundController.InternalPalettes.ExtractSetup();
			extractedSetup.SaveFileName = _ultrasoundController.FileController.SaveNameGenerator.Prefix.Value;
            extractedSetup.EncoderPresetSetup = _ultrasoundController.EncoderPresets.ExtractSetup();
            extractedSetup.FileTraceability = _ultrasoundController.InternalFileTraceability.ExtractSetup();
            extractedSetup.GeoCoordinate = _ultrasoundController.InternalGeoLocation.ExtractSetup();
            _ultrasoundController.DisplaySettings.ExtractSetup(extractedSetup);
            _ultrasoundController.SoftwareInformationSettings.ExtractSetup(extractedSetup.SoftwareInformation);
            extractedSetup.HardwareInformation = _ultrasoundController.ExtractHardwareInformationSetup();

			return extractedSetup;
		}

		private void InitializeFreedomValidationInformation()
		{
			var validationInformation = new ValidationInformation();
			validationInformation.SupportedPlatforms.Add(PlatformType.EPOCHVision);
			validationInformation.SupportedModules.Add(ModuleType.Edge);
			validationInformation.SupportedModules.Add(ModuleType.TopazLPA);
			validationInformation.SupportedModules.Add(ModuleType.FocusLT);
            validationInformation.SupportedModules.Add(ModuleType.Antaeus);
            validationInformation.SupportedApplications.Add(new ApplicationInformation(Version.ApplicationType.OmniScanMX, 1, 0));
			
			// Assigned before the legacy additions run. Those additions receive the same instance,
			// so anything they add becomes part of FreedomValidationInformation.
			FreedomValidationInformation = validationInformation;
			AddLegacyFreedomValidationInformation(validationInformation);
		}

        /// <summary>
        /// Change tracking is delegated to the SetupComparer built in the constructor.
        /// </summary>
        public bool HasSetupChange()
        {
            return _setupComparer.HasSetupChange();
        }

        public void SetLastLoadedSetup(ModelSetup modelSetup, Minoza.BusinessCore.Setup.BusinessSetup businessSetup)
        {
            _setupComparer.SetLastLoadedSetup(modelSetup, businessSetup);
        }
	}
}
