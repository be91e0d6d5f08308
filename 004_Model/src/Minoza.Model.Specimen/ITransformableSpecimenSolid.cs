using Minoza.Model.Layout;
using Minoza.Model.Tool;

namespace Minoza.Model.Specimen
{
    /// <summary>
    /// The solid of the part, placed for the views.
    /// </summary>
    public interface ITransformableSpecimenSolid : ITransformableSolid
    {
        /// <summary>
        /// Updates the solid for the perspective of a view.
        /// </summary>
        /// <param name="perspective">The perspective.</param>
        void UpdateSolid(Perspective perspective);
    }
}
