using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Minoza.BusinessCore.Mechanical;
using Minoza.BusinessCore.Setup;
using Minoza.BusinessCore.Setup.DataArea;
using Minoza.DataAbstraction.RAWCycleDataFile;
using Minoza.DataAbstraction.RawCycleFile;
using Minoza.DataComponent;
using Minoza.FileAccess.LegacyFile;
using Minoza.Model.File;
using Minoza.Model.Setup;
using Minoza.Model.Setup.Enums;
using Minoza.Model.Setup.Layout.Scan.Descriptors;
using Minoza.Model.Validation;
using Rdtiff;
using BusinessHistory = BusinessSetupHistory.V1_0R37.Setup;
using ModelHistory = ModelSetupHistory.V1_0R24.Setup;

namespace LegacyFileAdapter
{
    /// <summary>
    /// The conversion part of <see cref="LegacyFile"/>: the setup header of a legacy file (read by the legacy file
    /// library) into the setups of the fixed versions 1.0R37 and 1.0R24, these into the current setups, and the
    /// cycles of a legacy data file into an X3 RAW file.
    /// </summary>
    public static partial class LegacyFile
    {
        private const double MetresPerMillimetre = 1e-3;

        /// <summary>
        /// Gives the preview image of a legacy setup or data file, or why it has none.
        /// </summary>
        /// <param name="fileName">The legacy file.</param>
        public static FilePreviewInfo GetPreviewInfo(string fileName)
        {
            try
            {
                byte[] preview = LegacyFileReader.ReadSetup(ConversionTools.ToWString(fileName)).Preview;
                return preview.Length == 0
                    ? new FilePreviewInfo(preview, $"The file {Path.GetFileName(fileName)} holds no preview.")
                    : new FilePreviewInfo(preview);
            }
            catch (Exception exception)
            {
                return new FilePreviewInfo(new byte[0], exception.Message);
            }
        }

        /// <summary>
        /// Converts a legacy data file: its setup into the current setup, its cycles and preview into the X3 RAW file
        /// <paramref name="temporaryFileName"/>, written with the setup. Nothing is written when the setup cannot be
        /// converted.
        /// </summary>
        /// <param name="sourceFileName">The legacy data file.</param>
        /// <param name="temporaryFileName">The X3 RAW file to write.</param>
        public static LegacyFileOpenResult ConvertDataFile(string sourceFileName, string temporaryFileName)
        {
            LegacyFileOpenResult result = InternalOpenSetup(sourceFileName, false);
            if (result.ErrorCode != null)
            {
                return result;
            }

            using (var file = new OdatFile())
            {
                bool isPositioned = X3FileWriter.Technology2CycleCount(result.Setup.Business) != 0;
                file.Create(temporaryFileName, FileMode.Create,
                            isPositioned ? RawCycleDataPlacementType.Encoder : RawCycleDataPlacementType.Historical);
                X3FileWriter.WriteData(sourceFileName, file, result.Setup);
                file.WriteModelSetup(ToXml(result.Setup.Model), Minoza.Model.File.FileAccess.SetupSectionVersion);
                file.WriteBusinessSetup(ToXml(result.Setup.Business), Minoza.Model.File.FileAccess.SetupSectionVersion);
                byte[] preview = GetPreviewInfo(sourceFileName).Preview;
                if (preview.Length > 0)
                {
                    file.WritePreview(preview, DataFileDefinition.PreviewSection.Version);
                }

                file.SaveAndClose();
            }

            return result;
        }

        /// <summary>
        /// Reads the setup header of a legacy file and converts it into the setups of versions 1.0R37 and 1.0R24,
        /// noting what was adjusted; when a value has no counterpart, gives no setups and why.
        /// </summary>
        /// <param name="fileName">The legacy setup or data file.</param>
        /// <param name="isCalibrationNeeded">Whether the setup is opened to be calibrated again; the legacy files carry
        /// no calibration state to convert, so the setups are the same either way.</param>
        internal static InternalFileOpenResult OpenSetupFixedVersion(string fileName, bool isCalibrationNeeded)
        {
            var result = new InternalFileOpenResult();
            tagSetup legacy = LegacyFileReader.ReadSetup(ConversionTools.ToWString(fileName));
            try
            {
                result.BusinessSetup = CreateBusinessSetup(legacy, result.Adjustments);
                result.ModelSetup = CreateModelSetup(legacy, result.Adjustments);
            }
            catch (ConversionException exception)
            {
                result.BusinessSetup = null;
                result.ModelSetup = null;
                result.ErrorCode = exception.GetErrorCode();
                result.ErrorMessage = exception.Message;
            }

            return result;
        }

        /// <summary>
        /// Converts a business setup of version 1.0R37 into the current business setup; null stays null.
        /// </summary>
        internal static Minoza.BusinessCore.Setup.BusinessSetup ConvertToModel(this BusinessHistory.BusinessSetup setup)
        {
            return LegacyConversionHelpers.ConvertToCurrentBusinessSetup(setup);
        }

        /// <summary>
        /// Converts a model setup of version 1.0R24 into the current model setup; null stays null.
        /// </summary>
        internal static Minoza.Model.Setup.ModelSetup ConvertToModel(this ModelHistory.ModelSetup setup)
        {
            return LegacyConversionHelpers.ConvertToCurrentModelSetup(setup);
        }

        // The encoders (the time, or the scan encoder and the index encoder of a raster), the data area, and the group
        // with its sizing and gates.
        private static BusinessHistory.BusinessSetup CreateBusinessSetup(tagSetup legacy, ISet<AdjustmentType> adjustments)
        {
            LegacyConversionHelpers.ValidateSizingType(legacy.SizingType);
            var setup = new BusinessHistory.BusinessSetup();

            BusinessSetupHistory.V1_0R37.Setup.Enums.EncoderType encoderType = LegacyConversionHelpers.ConvertEncoderType(legacy.EncoderType, adjustments);
            bool isTimeBased = encoderType == BusinessSetupHistory.V1_0R37.Setup.Enums.EncoderType.Time;
            List<InspectionEncoderSetup> axes = setup.EncodingSetup.InspectionEncoderSetups;
            axes.Add(new InspectionEncoderSetup { EncoderIdentifier = isTimeBased ? EncoderIdentifier.TimeEncoderIdentifier : EncoderIdentifier.Create(0) });
            if (!isTimeBased && legacy.IndexEnd > legacy.IndexStart)
            {
                axes.Add(new InspectionEncoderSetup { EncoderIdentifier = EncoderIdentifier.Create(1) });
            }

            setup.DataAreaSetup = new DataAreaSetup
            {
                ScanStart = legacy.ScanStart * MetresPerMillimetre,
                ScanEnd = legacy.ScanEnd * MetresPerMillimetre,
                ScanResolution = legacy.ScanResolution * MetresPerMillimetre,
                IndexStart = legacy.IndexStart * MetresPerMillimetre,
                IndexEnd = legacy.IndexEnd * MetresPerMillimetre,
                IndexResolution = legacy.IndexResolution * MetresPerMillimetre
            };

            var group = new BusinessHistory.GroupSetup
            {
                Technology = EnumsConverter.ConvertGroupTechnology(legacy.Technology),
                InspectionTechnique = EnumsConverter.ConvertInspectionTechnique(legacy.InspectionTechnic, adjustments),
                SizingType = EnumsConverter.ConvertSizingType(legacy.SizingType, adjustments),
                CurveType = LegacyConversionHelpers.ConvertCurveType(legacy.DacCurveType, adjustments),
                CurveFamilyType = LegacyConversionHelpers.ConvertCurveFamilyType(legacy.DacCompliance, adjustments)
            };
            foreach (tagGate gate in legacy.Gates)
            {
                uint? identifier = LegacyConversionHelpers.ConvertGateIdentifier(gate.Gate);
                if (identifier == null)
                {
                    continue;
                }

                group.Gates.Add(new BusinessHistory.GateSetup
                {
                    Identifier = identifier.Value,
                    EventType = LegacyConversionHelpers.ConvertGateEventType(gate.MeasurementMode),
                    PeakType = LegacyConversionHelpers.ConvertGatePeakType(gate.PeakMode),
                    SignalPolarity = LegacyConversionHelpers.ConvertGateSignalPolarity(gate.ThresholdType),
                    ConfigurationType = LegacyConversionHelpers.ConvertGateConfigurationType(gate.Geometry)
                });
            }

            setup.GroupSetups.Add(group);
            return setup;
        }

        // The A-scan grid, the amplitude range, the layout, the group with a C-scan source per gate and the thickness,
        // and the probe assembly on the first connector (with a receiver for transmit-receive).
        private static ModelHistory.ModelSetup CreateModelSetup(tagSetup legacy, ISet<AdjustmentType> adjustments)
        {
            var setup = new ModelHistory.ModelSetup();
            setup.Ascan.GridColor = EnumsConverter.ConvertGridColor(legacy.GridColor, adjustments);
            setup.GeneralDisplay.PercentageMode = LegacyConversionHelpers.GetAmplitudeRange(legacy.AmplitudeMode);
            setup.GeneralDisplay.CurrentLayout = LegacyConversionHelpers.ConvertLayoutType(legacy.Layout, adjustments);

            var group = new GroupSetup();
            group.PaletteZoomSetups.Add(LegacyConversionHelpers.CreateDefaultPaletteZoom(PaletteType.Amplitude));
            foreach (tagGate gate in legacy.Gates)
            {
                GateID? gateId = LegacyConversionHelpers.ConvertModelGateId(gate.Gate);
                if (gateId != null)
                {
                    group.CScanSources.Add(LegacyConversionHelpers.CreateAmplitudeCScanSource(gateId.Value));
                }
            }

            group.CScanSources.Add(LegacyConversionHelpers.CreateThicknessCScanSource());
            setup.GroupSetups.GroupSetupList.Add(group);

            bool hasReceiver = legacy.InspectionTechnic == tagEInspectionTechnic.E_TRANSMIT_RECEIVE;
            setup.ConventionalTechnologySetup.SingleElementConnectorSetup.ProbeAssembliesSetup.Add(
                LegacyConversionHelpers.CreateProbeAssemblySetup(0, hasReceiver, true));
            return setup;
        }

        private static byte[] ToXml<T>(T setup)
        {
            var stream = new MemoryStream();
            new XmlSerializer(typeof(T)).Serialize(stream, setup);
            return stream.ToArray();
        }
    }
}
