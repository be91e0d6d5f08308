// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore
{
    /// <summary>
    /// The wave type of a beam in the specimen.
    /// </summary>
    public enum WaveType
    {
        /// <summary>Longitudinal wave.</summary>
        Longitudinal,

        /// <summary>Shear (transverse) wave.</summary>
        Shear,

        /// <summary>The same as <see cref="Shear"/>.</summary>
        Transverse = Shear
    }
}
