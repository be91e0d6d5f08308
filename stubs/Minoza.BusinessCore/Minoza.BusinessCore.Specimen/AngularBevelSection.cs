// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.Specimen
{
    /// <summary>
    /// Keeps the height and side angle of a sloped section of a weld bevel.
    /// </summary>
    public sealed class AngularBevelSection : BevelSection, IAngularWeldSection
    {
        private readonly BoundedValue<double> _angle;

        /// <summary>
        /// Creates a section <paramref name="height"/> millimetres high with sides <paramref name="angle"/> degrees from the vertical.
        /// </summary>
        public AngularBevelSection(double height, double angle)
            : base(height)
        {
            _angle = SpecimenValues.Create(angle, 0.0, 89.0, 0.1, UnitType.Degree, nameof(Angle));
        }

        /// <inheritdoc/>
        public IBoundedValue<double> Angle => _angle;

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _angle.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
