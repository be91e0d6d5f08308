// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore
{
    /// <summary>
    /// The unit of the ultrasound axis.
    /// </summary>
    public enum UltrasoundUnitType
    {
        /// <summary>The inspection unit (distance).</summary>
        Inspection,

        /// <summary>The ultrasound unit (time).</summary>
        Ultrasound
    }
}
