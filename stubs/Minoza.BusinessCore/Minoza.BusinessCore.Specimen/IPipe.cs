// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.Specimen
{
    /// <summary>
    /// A pipe, with or without a weld.
    /// </summary>
    public interface IPipe : IPart
    {
        /// <summary>
        /// The outer radius, in millimetres.
        /// </summary>
        IBoundedValue<double> OuterRadius { get; }

        /// <summary>
        /// The inner radius, in millimetres.
        /// </summary>
        IBoundedValue<double> InnerRadius { get; }

        /// <summary>
        /// The wall thickness, in millimetres.
        /// </summary>
        IBoundedValue<double> Thickness { get; }

        /// <summary>
        /// The angle of the pipe section modelled, in degrees.
        /// </summary>
        IBoundedValue<double> AngularOpening { get; }

        /// <summary>
        /// The direction the probe scans the pipe.
        /// </summary>
        IChoiceValue<ScanOrientation> ScanOrientation { get; }

        /// <summary>
        /// Whether the pipe has a weld.
        /// </summary>
        IObservableValue<bool> HasWeld { get; }

        /// <summary>
        /// The weld, or null when the pipe has none.
        /// </summary>
        IWeld Weld { get; }

        /// <summary>
        /// The pipe wall unrolled into a plate of the same thickness.
        /// </summary>
        IPlate Plate { get; }
    }
}
