namespace BusinessSetupHistory.V1_0R37.Setup.Conventional
{
    /// <summary>
    /// The dimensions of a conventional wedge, in the business setup of version 1.0R37.
    /// </summary>
    public class ConventionalWedgeSetup
    {
        /// <summary>
        /// Gets or sets the inset.
        /// </summary>
        public double Inset { get; set; }

        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        public double Height { get; set; }

        /// <summary>
        /// Gets or sets the length.
        /// </summary>
        public double Length { get; set; }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        public double Width { get; set; }
    }
}
