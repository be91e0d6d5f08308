// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Value;
using FoundationCLI.Geometry3D;

namespace Minoza.BusinessCore.Specimen
{
    /// <summary>
    /// A part of a specimen: its material, its length and its shape.
    /// </summary>
    public interface IPart
    {
        /// <summary>
        /// The material of the part.
        /// </summary>
        IMaterialClass MaterialClass { get; }

        /// <summary>
        /// The length along the part axis, in millimetres.
        /// </summary>
        IBoundedValue<double> Length { get; }

        /// <summary>
        /// The solid of the part, in millimetres, recomputed when a dimension changes.
        /// </summary>
        IObservableValue<ISolid> Shape { get; }
    }
}
