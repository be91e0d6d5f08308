/*
 * Produces the header lines of a C-Scan export file, each formatted as "Label (unit) = value".
 * Initialize must run first: it stores the group and settings through the base class, then the
 * data source and the exported gate that most getters read. Resolution lines convert the group's
 * sound velocity into the scan axis unit and format the result with an invariant, ungrouped number
 * format.
 */
namespace Minoza.Model.File.Export
{
    using System;
    using System.Globalization;
    using System.Linq;
    using BaseUtil.Net.Unit;
    using Minoza.Model.UltrasoundTechnology;
    using Minoza.Model.UltrasoundTechnology.Gate;

    /// <summary>
    /// This class builds the header for a C-Scan export file
    /// </summary>
    internal class ExportCScanHeaderBuilder : ExportHeaderBuilder<ExportCScanDataSettings>, IExportCScanHeaderBuilder
    {
        /// <summary>
        /// Both fields are set only by Initialize; calling a getter before it throws on null.
        /// </summary>
        private CScanDataSource _cscanDataSource;
        private IGate _gate;

        /// <inheritdoc />
        public void Initialize(IGroup group, CScanDataSource cscanDataSource, ExportCScanDataSettings exportSettings)
        {
            // The base Initialize must come first, because GetGate reads Group and ExportSettings.
            Initialize(group, exportSettings);
            _cscanDataSource = cscanDataSource;
            // The gate is assigned before SetAmplitudeAxis, and the GetAmplitudeDataSize override
            // reads _gate.
            _gate = GetGate();
            this.SetAmplitudeAxis();
        }

        /// <inheritdoc />
        protected override uint GetAmplitudeDataSize()
        {
            return this._gate.AmplitudeDataSize;
        }

        /// <summary>
        /// Gets the gate according to the C-Scan settings
        /// </summary>
        /// <returns>Returns the gate to export</returns>
        private IGate GetGate()
        {
            // Looks up the group's C-Scan gate by the id of the first gate in the export settings;
            // the header describes only that gate.
            return Group.FormationSettings.UltrasoundFormation.Value.CScanGateAccessor.ByGroupGates[ExportSettings.FirstGate.GateId];
        }

        /// <inheritdoc />
        public string GetGateName()
        {
            // A thickness C-Scan names the group's thickness source instead of the data source's
            // gate.
            var gateName = _cscanDataSource.IsThickness ? Group.ThicknessSource.Value.ToString() : _cscanDataSource.Gate.ToString();
            return $"Gate = {gateName}";
        }

        /// <inheritdoc />
        public string GetCScanType()
        {
            return $"Type = C-Scan {this._cscanDataSource}";
        }

        /// <inheritdoc />
        public string GetGateStart()
        {
            return $"Gate Start ({this.Unit}) = {this.SFormat(this._gate.Start.Value)}";
        }

        /// <inheritdoc />
        public string GetGateLength()
        {
            return $"Gate Length ({this.Unit}) = {this.SFormat(this._gate.Width.Value)}";
        }

        /// <inheritdoc />
        public string GetGateLevel()
        {
            return $"Gate Level (%) = {this._gate.Threshold.Value}";
        }

        /// <inheritdoc />
        public string GetBitDepth()
        {
            return $"Bit Depth = {this._gate.AmplitudeDataSize}";
        }

        /// <inheritdoc />
        public string GetThicknessResolution()
        {
            // Thickness resolution uses the same computation as position resolution, so both lines
            // show the same value.
            return $"Thickness Resol. ({this.Unit}) = {CalculatePositionResolutionStr()}";
        }

        /// <inheritdoc />
        public string GetPositionResolution()
        {
            return $"Position Resol. ({this.Unit}) = {CalculatePositionResolutionStr()}";
        }

        /// <inheritdoc />
        public string GetMinThickness()
        {
            return $"Min Thickness ({this.Unit}) = {this.SFormat(this.Group.ThicknessSettings.ThicknessMinimum.Value)}";
        }

        /// <inheritdoc />
        public string GetMaxThickness()
        {
            return $"Max Thickness ({this.Unit}) = {this.SFormat(this.Group.ThicknessSettings.ThicknessMaximum.Value)}";
        }

        private NumberFormatInfo CreateNumberFormat(int numberOfDigits)
        {
            // The invariant culture's format is read-only, so it is cloned before its settings are
            // changed.
            var numberFormatInfo = CultureInfo.InvariantCulture.NumberFormat.Clone() as NumberFormatInfo;
            numberFormatInfo.NumberDecimalSeparator = ".";
            numberFormatInfo.NumberDecimalDigits = numberOfDigits;
            // With no group separator and "." as the decimal mark, 1234.5 formatted with "N" and 4
            // digits prints as "1234.5000".
            numberFormatInfo.NumberGroupSeparator = string.Empty;
            return numberFormatInfo;
        }

        private string CalculatePositionResolutionStr()
        {
            var scanAxisUnit = ExportSettings.ScanAxis.Unit;
            var resolution = CalculatePositionResolution(scanAxisUnit);
            // The digit count starts at 5 for small metric scan units and at 4 otherwise, and is
            // then adjusted by AdjustNumberOfDigits.
            int numberOfDigits = this.AdjustNumberOfDigits(resolution, scanAxisUnit == UnitType.MetricSmall ? 5 : 4);

            var numberFormatInfo = this.CreateNumberFormat(numberOfDigits);
            return resolution.ToString("N", numberFormatInfo);
        }

        private double CalculatePositionResolution(UnitType scanAxisUnit)
        {
            // Only the first wave type velocity is used, and the sequence must not be empty.
            var totalVelocity = this.Group.Velocity.WaveTypeVelocities.First().Value.TotalVelocity;
            // The velocity is converted to the speed unit that matches the scan axis, so the
            // product below comes out in that axis's length unit.
            double velocity = scanAxisUnit == UnitType.MetricSmall
                ? UnitUtils.Convert(totalVelocity.Value, totalVelocity.Unit, UnitType.MetricSmallSpeed)
                : UnitUtils.Convert(totalVelocity.Value, totalVelocity.Unit, UnitType.MetricSpeed);

            // The A-scan time step times velocity is halved because the sound travels to the
            // reflector and back; a step of 0.02 at a velocity of 5.9 gives 0.059.
            return (GetAscanTimeResolution() * velocity) / 2;
        }
    }
}
