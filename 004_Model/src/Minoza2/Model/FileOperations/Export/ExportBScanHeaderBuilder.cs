/*
 * Supplies the B-scan-only header lines on top of the common lines from ExportHeaderBuilder.
 * Initialize must be called before any getter, because the formatters, Unit and AmplitudeAxis are
 * all set there.
 */
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.File.Export
{
    /// <summary>
    /// Builds all information related to the B-Scan header specialization of the export header process
    /// </summary>
    internal class ExportBScanHeaderBuilder : ExportHeaderBuilder<ExportBScanDataSettings>, IExportBScanHeaderBuilder
    {
        /// <summary>
        /// This hides the base Initialize. It calls the base first because SetAmplitudeAxis reads
        /// Group and ExportSettings.
        /// </summary>
        public void Initialize(IGroup group, ExportBScanDataSettings exportSettings)
        {
            base.Initialize(group, exportSettings);
            SetAmplitudeAxis();
        }

        /// <summary>
        /// 16-bit amplitude samples give 65535 steps. With multiplier 1 and no RF, the resolution
        /// is 100 / 65535 ≈ 0.0015 %.
        /// </summary>
        protected override uint GetAmplitudeDataSize()
        {
            return 16;
        }

        public string GetBScanType()
        {
            return "Type = A-scan";
        }

        public string GetUSoundStart()
        {
            return $"USound Start ({Unit}) = {SFormat(GetAScanWindowStartValue())}";
        }

        public string GetUSoundQty()
        {
            return $"USound Qty. (sample) = {GetAScanWindowPointQuantityValue()}";
        }

        public string GetUSoundResolution()
        {
            return $"USound Resol. (µs) = {AutoFormat(CalculateUSoundResolution())}";
        }

        private double GetAScanWindowStartValue()
        {
            return Group.FormationSettings.UltrasoundFormation.Value.AScanWindow.Start.Value;
        }

        private double GetAScanWindowPointQuantityValue()
        {
            return Group.FormationSettings.UltrasoundFormation.Value.AScanWindow.PointQuantity.Value;
        }

        /// <summary>
        /// Scales the A-scan time resolution by 10^6 to match the µs label. For example, 1e-8
        /// becomes 0.01.
        /// </summary>
        private double CalculateUSoundResolution()
        {
            return GetAscanTimeResolution() * System.Math.Pow(10, 6);
        }

        public string GetAmplitudeMinimum()
        {
            // With RF rectification, the minimum is the negated maximum, for example -100 with
            // multiplier 1.
            return $"Ampl. Min. (%) = {AmplitudeAxis.Start}";
        }

        public string GetAmplitudeMaximum()
        {
            return $"Ampl. Max. (%) = {AmplitudeAxis.End}";
        }

        public string GetAmplitudeScale()
        {
            return "Amplitude Scale = Linear";
        }

        public string GetAmplitudeUnit()
        {
            return "Amplitude Unit = Percentage";
        }
    }
}
