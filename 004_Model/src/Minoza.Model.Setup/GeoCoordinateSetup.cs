namespace Minoza.Model.Setup
{
    /// <summary>
    /// The place a setup was made at.
    /// </summary>
    public class GeoCoordinateSetup
    {
        /// <summary>
        /// Gets or sets the latitude, in degrees.
        /// </summary>
        public double Latitude { get; set; }

        /// <summary>
        /// Gets or sets the longitude, in degrees.
        /// </summary>
        public double Longitude { get; set; }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return SetupEquality.AreEqual(this, obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return SetupEquality.GetHashCode(this);
        }
    }
}
