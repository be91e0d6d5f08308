// Stand-in for FoundationCLI.Geometry3D, the maker's 3D geometry library, which can't be had: a small working replacement.
using System;
using System.Collections.Generic;
using System.Linq;

namespace FoundationCLI.Geometry3D
{
    /// <summary>
    /// A solid body given by the outlines of its faces. Immutable.
    /// </summary>
    public class Solid : ISolid
    {
        /// <summary>Creates the solid whose faces have the outlines <paramref name="faces"/>.</summary>
        public Solid(IEnumerable<IContour> faces)
        {
            Faces = (faces ?? throw new ArgumentNullException(nameof(faces))).ToList();
        }

        /// <summary>The outlines of the faces.</summary>
        public IReadOnlyList<IContour> Faces { get; }

        /// <inheritdoc/>
        public ISolid Transform(TransformationMatrix matrix)
        {
            return new Solid(Faces.Select(face => face.Transform(matrix)));
        }
    }
}
