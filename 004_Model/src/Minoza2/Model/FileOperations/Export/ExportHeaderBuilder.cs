/*
 * Base class for header builders. Initialize stores the group and settings and creates number
 * formatters. The getters then turn scan axis, index axis and amplitude axis values into "label
 * (unit) = value" lines. All formatting uses invariant symbols, with "." decimals and no group
 * separators. Inch lengths get three decimals, and other lengths and angles get two.
 */
using System;
using System.Globalization;
using BaseUtil.Net.Unit;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.File.Export
{
    /// <summary>
    /// Class that concentrates the base behavior of the Export header builder as scan/index axis units, formatting, amplitude axis settings and A-scan time resolution settings
    /// </summary>
    internal abstract class ExportHeaderBuilder<TSettings> : IExportHeaderBuilder
        where TSettings : ExportDataSettings
    {
        protected IGroup Group { get; private set; }
        protected TSettings ExportSettings { get; private set; }
        /// <summary>
        /// Set to "in" for inch scan axes and "mm" for any other unit.
        /// </summary>
        protected string Unit { get; private set; }
        private string _indexUnit;
        /// <summary>
        /// Fixed two-decimal formatter. It is used for the index axis when the axis is in degrees.
        /// </summary>
        private System.Func<double, string> Format;
        private System.Func<double, string> IFormat;
        protected System.Func<double, string> SFormat { get; private set; }
        /// <summary>
        /// Picks enough decimals for small values to show a significant digit. Used for
        /// resolutions.
        /// </summary>
        protected System.Func<double, string> AutoFormat { get; private set; }
        protected AxisSettings AmplitudeAxis { get; set; }

        protected abstract uint GetAmplitudeDataSize();

        protected void Initialize(IGroup group, TSettings exportSettings)
        {
            Group = group;
            ExportSettings = exportSettings;
            InitializeFormatting();
        }

        private void InitializeFormatting()
        {
            //Scan axis
            NumberFormatInfo numFormat = CreateNumberFormat(2);
            Format = (value => { return value.ToString("N", numFormat); });

            AxisSettings scanSettings = ExportSettings.ScanAxis;
            Unit = scanSettings.Unit == UnitType.LENGTH_in ? "in" : "mm";

            //Length = (in) -> 3 digits
            NumberFormatInfo scanNumFormat = scanSettings.Unit == UnitType.LENGTH_in ? CreateNumberFormat(3) : numFormat;
            SFormat = (value => { return value.ToString("N", scanNumFormat); });


            //Index axis
            AxisSettings indexSettings = ExportSettings.IndexAxis;
            // An index axis in degrees is labelled "Deg". Any other index axis reuses the scan
            // length unit.
            _indexUnit = indexSettings.Unit == UnitType.ANGLE_deg ? "Deg" : Unit;

            IFormat = indexSettings.Unit == UnitType.ANGLE_deg ? Format : SFormat;

            AutoFormat = (value => { return value.ToString("N", CreateNumberFormat(AdjustNumberOfDigits(value))); });
        }

        /// <summary>
        /// Adds decimals until value × 10^digits reaches 1. For example, 0.0015 needs 3 digits,
        /// since 0.15 &lt; 1 and 1.5 ≥ 1. Expects a positive value.
        /// </summary>
        protected int AdjustNumberOfDigits(double value, int numberOfDigits = 2)
        {
            while (value * Math.Pow(10, numberOfDigits) < 1)
            {
                ++numberOfDigits;
            }
            return numberOfDigits;
        }

        protected void SetAmplitudeAxis()
        {
            double start = 0.0;
            // The amplitude range scales with the multiplier. Multiplier 2 gives an end of 200 %.
            double end = ExportSettings.AmplitudeMultipier * 100;
            if (Group.RectificationType.Value == RectificationType.WITH_RF)
            {
                // RF (signed) data makes the range symmetric around zero.
                start = -end;
            }
            // The range is split into 2^bits − 1 steps. With RF, multiplier 1 and 16 bits, 200 /
            // 65535 ≈ 0.00305 %.
            double resolution = (end - start) / (Math.Pow(2, GetAmplitudeDataSize()) - 1);
            AmplitudeAxis = new AxisSettings(UnitType.AMPLITUDE_PERCENT, start, end, resolution, 0);
        }

        //Common Header
        public string GetDataFileName()
        {
            return $"Data File = {ExportSettings.DataFileName}";
        }

        public string GetDataFileDate()
        {
            return $"Inspection Date = {ExportSettings.DataFileDate.ToString("yyyy-MM-dd")}";
        }

        public string GetGroupName()
        {
            return $"Group = {Group.UserName.Value}";
        }

        public string GetFocalLaw()
        {
            return $"Focal Law = {Group.FormationSettings.Type.Value}";
        }

        public string GetScanStart()
        {
            return $"ScanStart ({Unit}) = {SFormat(ExportSettings.ScanAxis.Start)}";
        }

        public string GetScanQty()
        {
            AxisSettings settings = ExportSettings.ScanAxis;
            // Counts samples including both ends. Start 0, end 100 and resolution 0.5 give 201.
            // Rounding absorbs floating-point error in the division.
            int qty = (int) Math.Round((settings.End - settings.Start) / settings.Resolution) + 1;
            return $"Scan Qty.(sample) = {qty}";
        }

        public string GetScanResolution()
        {
            return $"Scan Resol. ({Unit}) = {SFormat(ExportSettings.ScanAxis.Resolution)}";
        }

        public string GetIndexStart()
        {
            return $"IndexStart ({_indexUnit}) = {IFormat(ExportSettings.IndexAxis.Start)}";
        }

        public string GetIndexQty()
        {
            AxisSettings settings = ExportSettings.IndexAxis;
            // Same inclusive sample count as the scan axis, applied to the index axis.
            int qty = (int) Math.Round((settings.End - settings.Start) / settings.Resolution) + 1;
            return $"Index Qty. (sample) = {qty}";
        }

        public string GetIndexResolution()
        {
            return $"Index Resol. ({_indexUnit}) = {IFormat(ExportSettings.IndexAxis.Resolution)}";
        }

        public string GetAmplitudeStart()
        {
            return $"Ampl. Start (%) = {AmplitudeAxis.Start}";
        }

        public string GetAmplitudeEnd()
        {
            return $"Ampl. End (%) = {AmplitudeAxis.End}";
        }

        public string GetAmplitudeResolution()
        {
            return $"Ampl. Resol (%) = {AutoFormat(AmplitudeAxis.Resolution)}";
        }

        private NumberFormatInfo CreateNumberFormat(int numberOfDigits)
        {
            // Works on a clone of the invariant format so that setting the properties below does
            // not touch the shared InvariantCulture object.
            NumberFormatInfo format = CultureInfo.InvariantCulture.NumberFormat.Clone() as NumberFormatInfo;
            format.NumberDecimalSeparator = ".";
            format.NumberDecimalDigits = numberOfDigits;
            // With an empty group separator, 1234.5 prints as "1234.50" instead of "1,234.50".
            format.NumberGroupSeparator = string.Empty;
            return format;
        }

        protected double GetAscanTimeResolution()
        {
            double ascanTimeResolution = Group.FormationSettings.UltrasoundFormation.Value.AScanWindow.AscanTimeResolution;
            // With interpolation on, samples are closer together. A factor of 2 turns 1e-8 into
            // 5e-9.
            if (Group.InterpolationEnabled)
            {
                ascanTimeResolution /= Group.InterpolationFactor;
            }
            return ascanTimeResolution;
        }

    }
}
