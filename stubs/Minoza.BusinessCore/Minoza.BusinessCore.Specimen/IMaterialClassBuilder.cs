// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Specimen
{
    /// <summary>
    /// Builds the material of a part from a database material.
    /// </summary>
    public interface IMaterialClassBuilder
    {
        /// <summary>
        /// Starts a material from the properties of <paramref name="material"/>.
        /// </summary>
        void Initialize(Material material);

        /// <summary>
        /// Builds the material started by <see cref="Initialize"/>.
        /// </summary>
        IMaterialClass BuildResult();
    }
}
