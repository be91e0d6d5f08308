/*
 * Prepares TOFD settings for a UT group from its specimen. Configure sets the target entry-point
 * distance to zero and the backwall distance to the specimen thickness, but only when the material
 * has a shear velocity above 0.5 m/s in magnitude. ConfigureCursors places cursor A's reference at
 * the lateral-wave arrival time and its measure at the backwall echo time. Both times are computed
 * from probe separation, thickness and longitudinal velocity. Distances are worked in meters and
 * times in seconds, then converted to each property's unit.
 */
using System;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Data;
using Minoza.Model.Specimen;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Tool
{
    /// <summary>
    /// Configure cursors A and B to calculate TOFD
    /// </summary>
    public class TofdGroupConfiguration
    {
        private readonly IGroup _utGroup;
        private readonly ISpecimen _specimen;
        /// <summary>
        /// The probe separation is read once in the constructor, so later changes to the probe
        /// assembly are not picked up.
        /// </summary>
        private readonly double _probeCenterSeparationInMeters;
        private readonly ICursorPositions _cursorPositions;

        public TofdGroupConfiguration(IGroup group, ISpecimen specimen, ICursorPositions cursorPositions)
        {
            _utGroup = group;
            _specimen = specimen;
            _probeCenterSeparationInMeters = UnitUtils.Convert(
                 _utGroup.SourceProbeAssembly.Value.ProbeSeparation.Value,
                  _utGroup.SourceProbeAssembly.Value.ProbeSeparation.Unit,
                  UnitType.Meter);
            _cursorPositions = cursorPositions;
        }

        public void Configure()
        {
            if (!IsShearWaveVelocityValid())
            {
                return;
            }
            ConfigureTofdRTofdM();
        }

        private bool IsShearWaveVelocityValid()
        {
            if (!_specimen.CurrentMaterial.HasShearVelocity.Value)
            {
                return false;
            }

            // Configure does nothing when the material has no shear velocity or when its magnitude
            // is 0.5 m/s or below.
            return Math.Abs(ConvertVelocityInMetersPerSecond(_specimen.CurrentMaterial.ShearWaveVelocity)) > 0.5;
        }

        public void ConfigureCursors()
        {
            // The accessor pair is disposed at the end of the block, after both values are
            // written.
            using (var cursorA = _cursorPositions.CreateAccessorPair(AxisType.Tofd, _utGroup.ID))
            {
                double valueInSecondsLateral = GetPositionLateralWaveInSeconds(_specimen, _probeCenterSeparationInMeters);
                cursorA.Reference.Value = ConvertSecondsInNumericPropertyUnit(valueInSecondsLateral, cursorA.Reference.Unit);

                double valueInSecondsBackwall = GetPositionBackwallLongiInSeconds(_specimen, _probeCenterSeparationInMeters);
                cursorA.Measure.Value = ConvertSecondsInNumericPropertyUnit(valueInSecondsBackwall, cursorA.Measure.Unit);
            }
        }


        private void ConfigureTofdRTofdM()
        {
            _utGroup.FormationSettings.Conventional.Value.TofdTargetEntryPointDistance.Value = 0.0;
            // The thickness is converted from meters into whatever unit the backwall distance
            // property uses.
            _utGroup.FormationSettings.Conventional.Value.TofdTargetBackwallDistance.Value = UnitUtils.Convert(
                GetThicknessInMeters(_specimen),
                UnitType.Meter,
                _utGroup.FormationSettings.Conventional.Value.TofdTargetBackwallDistance.Unit);
        }

        private static double GetPositionLateralWaveInSeconds(ISpecimen specimen, double probeCenterSeparationInMeters)
        {
            // This is the straight path between the probes: 0.1 m at 5900 m/s gives about 16.9
            // microseconds.
            return probeCenterSeparationInMeters
                       / ConvertVelocityInMetersPerSecond(specimen.CurrentMaterial.LongitudinalWaveVelocity);

        }

        private static double ConvertVelocityInMetersPerSecond(INumericProperty<double> velocity)
        {
            return UnitUtils.Convert(velocity.Value, velocity.Unit, UnitType.MeterPerSecond);
        }

        private static double GetPositionBackwallLongiInSeconds(ISpecimen specimen, double probeCenterSeparationInMeters)
        {
            // This is the V-path down to the backwall and back, sqrt(s² + (2t)²) / v. With s = 0.1
            // m, t = 0.025 m and v = 5900 m/s, sqrt(0.0125) ≈ 0.1118 m, which gives about 18.9
            // microseconds.
            return Math.Sqrt(probeCenterSeparationInMeters * probeCenterSeparationInMeters + 4 * GetThicknessInMeters(specimen) * GetThicknessInMeters(specimen))
                       / ConvertVelocityInMetersPerSecond(specimen.CurrentMaterial.LongitudinalWaveVelocity);
        }

        private static double GetThicknessInMeters(ISpecimen specimen)
        {
            INumericProperty<double> thickness;
            // A bar uses its radius as the thickness, and any part type not listed falls back to
            // the plate thickness.
            switch (specimen.PartType.Value)
            {

                case PartType.plate:
                    thickness = specimen.Plate.Thickness;
                    break;

                case PartType.bar:
                    thickness = specimen.Bar.Radius;
                    break;

                case PartType.pipe:
                    thickness = specimen.Pipe.Thickness;
                    break;
                default:
                    thickness = specimen.Plate.Thickness;
                    break;
            }

            return UnitUtils.Convert(thickness.Value, thickness.Unit, UnitType.Meter);
        }

        private static double ConvertSecondsInNumericPropertyUnit(double valueInSeconds, UnitType unit)
        {
            return UnitUtils.Convert(valueInSeconds, UnitType.Second, unit);
        }
    }
}
