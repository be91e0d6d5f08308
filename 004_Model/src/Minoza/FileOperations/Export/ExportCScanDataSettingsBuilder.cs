/*
 * Fills in the C-scan-specific parts of the export settings for the group that was selected when
 * the builder was constructed. It sets the output path with a ".txt" extension. It picks the gates
 * and data types to export from the C-scan data source. It also builds a time-to-distance
 * converter from the A-scan window's depth converter, the wedge delay and the per-context beam
 * delays. ExportDataController calls InitializeDataLayerContextIdPair before
 * InitializePositionConverter, and the converter step reads exportSettings.FirstContextId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Minoza.BusinessCore.Utils;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Gate;
using Minoza.Model.Tool;
using Minoza.Model.Data;
using UltrasoundFoundation.Unit;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.File.Export
{
    internal class ExportCScanDataSettingsBuilder : ExportDataSettingsBuilder<ExportCScanDataSettings>, IExportCScanDataSettingsBuilder
    {
        public ExportCScanDataSettingsBuilder(IGroups groups, IIndexAxisBuilderFactory indexAxisBuilderFactory) : base (groups, indexAxisBuilderFactory) { }

        /// <summary>
        /// The output path combines the export folder with the data file name, a timestamp and
        /// ".txt" (see ExportDataHelper.GetFilePath).
        /// </summary>
        public override ExportCScanDataSettings CreateSettings(string exportLocation, string dataFileName, DateTime dataFileDate, int amplitudeMultipier)
        {
            return new ExportCScanDataSettings(ExportDataHelper.GetFilePath(exportLocation, dataFileName, ".txt"), dataFileName, dataFileDate, amplitudeMultipier);
        }

        public void InitializeGatesInfo(ExportCScanDataSettings settings, CScanDataSource cscanDataSource)
        {
            // A thickness source yields one or two Position gates, taken from the thickness
            // measures rather than from the source's own gate.
            if (cscanDataSource.IsThickness)
            {
                IThicknessMeasure measure1 = CurrentGroup.ThicknessSource.Value.Measure1;
                settings.FirstGate = new GateSettings(measure1.Gate, measure1.Event, DataType.Position);
                if (CurrentGroup.ThicknessSource.Value.Measure2 != null)
                {
                    IThicknessMeasure measure2 = CurrentGroup.ThicknessSource.Value.Measure2;
                    // The gates are ordered so that FirstGate always holds the lower gate ID. For
                    // example, if measure 1 uses a gate that compares higher than measure 2's
                    // gate, the two are swapped.
                    if (measure2.Gate < settings.FirstGate.GateId)
                    {
                        settings.SecondGate = settings.FirstGate;
                        settings.FirstGate = new GateSettings(measure2.Gate, measure2.Event, DataType.Position);
                    }
                    else
                    {
                        settings.SecondGate = new GateSettings(measure2.Gate, measure2.Event, DataType.Position);
                    }
                }
            }
            else
            {
                // Any non-thickness source that is not amplitude is exported as Position data.
                DataType dataType = cscanDataSource.IsAmplitude ? DataType.Amplitude : DataType.Position;
                GateID cscanGateID = cscanDataSource.Gate.Value;
                // The gate's event type comes from the formation's C-scan gate accessor, indexed
                // by the source's gate ID. This requires the source's Gate value to be set.
                IGate gate = CurrentGroup.FormationSettings.UltrasoundFormation.Value.CScanGateAccessor.ByGroupGates[cscanGateID];
                settings.FirstGate = new GateSettings(cscanGateID, gate.EventType.Value, dataType);
            }
        }

        public void InitializePositionConverter(ExportCScanDataSettings exportSettings)
        {
            IInternalAScanWindow aScanWindow = (IInternalAScanWindow) CurrentGroup.FormationSettings.UltrasoundFormation.Value.AScanWindow;
            IInternalUltrasoundUnitTypeSettings depthSettings = aScanWindow.UltrasoundUnitTypeSettings;

            // The code works on the result of Clone rather than on the window's
            // DepthCursorUnitConverter before the Angle below is set.
            var depthConverter = (UltrasoundUnitConverter<double>)depthSettings.DepthCursorUnitConverter.Clone();
            // The refracted angle of the context is applied to every formation type except
            // TX_RX_HALF_V, V_PATH and HALF_SKIP. Those three keep the angle already held by the
            // cloned converter.
            if (CurrentGroup.FormationSettings.Type.Value != FormationType.TX_RX_HALF_V &&
                CurrentGroup.FormationSettings.Type.Value != FormationType.V_PATH && 
                CurrentGroup.FormationSettings.Type.Value != FormationType.HALF_SKIP)
            {
                depthConverter.Angle = depthSettings.ContextRefractedAngle;
            }
            // The A-scan window delay, in µs, is passed to the converter as the wedge delay.
            double wedgeDelay = GetWedgeDelay(aScanWindow.Delay);
            Dictionary<int, double> contextBeamDelays = GetContextBeamDelays(exportSettings.FirstContextId);

            exportSettings.PositionConverter = new SecondToDistanceConverter(depthConverter, wedgeDelay, contextBeamDelays);
        }

        /// <summary>
        /// Converts the property's value from whatever unit it carries into DELAY_TIME_uS.
        /// </summary>
        private double GetWedgeDelay(INumericProperty<double> valueProperty)
        {
            return UnitUtils.Convert(valueProperty.Value, valueProperty.Unit, UnitType.DELAY_TIME_uS);
        }

        /// <summary>
        /// Maps each context to its beam delay in µs, keyed by context ID plus firstContextId. For
        /// example, with firstContextId 4 and contexts 0 and 1, the keys are 4 and 5. Duplicate
        /// context IDs would make ToDictionary throw.
        /// </summary>
        private Dictionary<int, double> GetContextBeamDelays(int firstContextId)
        {
            return CurrentGroup.FormationSettings.Contexts.Value
                .ToDictionary
                (
                    k => ((int)k.ID) + firstContextId,
                    v => UnitUtils.Convert(v.BeamDelay.Value, v.BeamDelay.Unit, UnitType.DELAY_TIME_uS)
                );
        }

    }
}
