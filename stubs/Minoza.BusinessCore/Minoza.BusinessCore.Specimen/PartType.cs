// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Specimen
{
    /// <summary>
    /// The shape of the inspected part.
    /// </summary>
    public enum PartType
    {
        /// <summary>
        /// A flat plate.
        /// </summary>
        Plate,

        /// <summary>
        /// A pipe.
        /// </summary>
        Pipe,

        /// <summary>
        /// A solid bar.
        /// </summary>
        Bar
    }
}
