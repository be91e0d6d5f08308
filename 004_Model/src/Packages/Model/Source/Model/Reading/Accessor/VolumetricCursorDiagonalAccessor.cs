using System;
using FoundationCLI.Geometry3D;
using Minoza.Model.Position;
using Minoza.Model.Specimen;

namespace Minoza.Model.Reading.Accessor
{
    /// <summary>
    /// Volumetricly-aware variation of <see cref="CursorDiagonalAccessor"/>.
    /// </summary>
    internal class VolumetricCursorDiagonalAccessor : CursorDiagonalAccessor
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="VolumetricCursorDiagonalAccessor"/> class.
        /// </summary>
        /// <param name="x0">The x0.</param>
        /// <param name="x1">The x1.</param>
        /// <param name="y0">The y0.</param>
        /// <param name="y1">The y1.</param>
        /// <param name="specimen">The specimen.</param>
        public VolumetricCursorDiagonalAccessor(IPositionAccessor x0, IPositionAccessor x1, IPositionAccessor y0, IPositionAccessor y1, IInternalSpecimen specimen) : base(x0, x1, y0, y1)
        {
            _specimen = specimen;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the diagonal.
        /// </summary>
        protected override double GetDiagonal()
        {
            // Both cursor points are mapped with a first coordinate of 0. X supplies the second
            // coordinate and Y the third.
            var positionOnPipe0 = _specimen.ConvertToVolumetricPoint(new Point(0, X0.Position.Value, Y0.Position.Value));
            var positionOnPipe1 = _specimen.ConvertToVolumetricPoint(new Point(0, X1.Position.Value, Y1.Position.Value));

            // Only the Y and Z of the mapped points enter the distance. Mapped points (0,0) and
            // (3,4) give a diagonal of 5.
            double deltay = (positionOnPipe0.Y - positionOnPipe1.Y) * (positionOnPipe0.Y - positionOnPipe1.Y);
            double deltaz = (positionOnPipe0.Z - positionOnPipe1.Z) * (positionOnPipe0.Z - positionOnPipe1.Z);
            double diagonal = Math.Sqrt(deltay + deltaz);
            return diagonal;
        }

        #endregion

        #region Fields

        /// <summary>
        /// The specimen
        /// </summary>
        private readonly IInternalSpecimen _specimen;

        #endregion
    }
}
