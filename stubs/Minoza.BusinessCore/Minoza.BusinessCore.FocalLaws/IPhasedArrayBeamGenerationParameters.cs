// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.FocalLaws
{
    /// <summary>
    /// The beam generation parameters of a phased array formation: its aperture and focusing (distances in metres).
    /// </summary>
    public interface IPhasedArrayBeamGenerationParameters : ICommonBeamGenerationParameters, IDisposable
    {
        /// <summary>
        /// Raised when a parameter changes.
        /// </summary>
        event Action OnBeamGenerationParametersChanged;

        /// <summary>
        /// How the focus depth is measured.
        /// </summary>
        IChoiceValue<FocusingDepthType> FocusingDepthType { get; }

        /// <summary>
        /// Focus depth.
        /// </summary>
        IBoundedValue<double> FocusDepth { get; }

        /// <summary>
        /// First element (from 1) of the first beam.
        /// </summary>
        IBoundedValue<int> FirstElement { get; }

        /// <summary>
        /// Number of elements of a beam.
        /// </summary>
        IBoundedValue<int> ElementAperture { get; }
    }
}
