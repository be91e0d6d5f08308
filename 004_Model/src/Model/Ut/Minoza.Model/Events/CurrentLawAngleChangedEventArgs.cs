namespace Minoza.Model.Events
{
    using System;

    /// <summary>
    /// Contains information about a CurrentLawAngleChange event.
    /// </summary>
    internal class CurrentLawAngleChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the current group refracted angle.
        /// </summary>
        public double RefractedAngle;

        /// <summary>
        /// Initializes a new instance of the <see cref="CurrentLawAngleChangedEventArgs"/> class.
        /// </summary>
        /// <param name="refractedAngle">The refracted angle.</param>
        internal CurrentLawAngleChangedEventArgs(double refractedAngle)
        {
            // Stored as given; no unit or range is enforced here.
            RefractedAngle = refractedAngle;
        }
    }
}
