using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.UltrasoundTechnology.TotalFocusingMethod
{
    /// <summary>
    /// A total focusing method formation.
    /// </summary>
    public interface ITotalFocusingMethodFormation
    {
        /// <summary>
        /// Gets the computation zone.
        /// </summary>
        IComputationZone ComputationZone { get; }

        /// <summary>
        /// Gets the zone of influence.
        /// </summary>
        IZoneOfInfluence ZoneOfInfluence { get; }

        /// <summary>
        /// Gets the columns of the computation zone.
        /// </summary>
        IColumnCollection Columns { get; }

        /// <summary>
        /// Gets the amplitude fidelity.
        /// </summary>
        INumericProperty<double> AmplitudeFidelity { get; }

        /// <summary>
        /// Gets the number of points per longitudinal wavelength.
        /// </summary>
        INumericProperty<double> NumberOfPointsPerLongitudinalWavelength { get; }

        /// <summary>
        /// Gets the number of points per transverse wavelength.
        /// </summary>
        INumericProperty<double> NumberOfPointsPerTransverseWavelength { get; }
    }
}
