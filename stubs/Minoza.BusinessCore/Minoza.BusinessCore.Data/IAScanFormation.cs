// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using BaseUtil.Net.Data;

namespace Minoza.BusinessCore.Data
{
    /// <summary>
    /// The A-scans of all the contexts of a formation (as drawn in an S-scan), by context.
    /// </summary>
    public interface IAScanFormation
    {
        /// <summary>Gets the identifier that tags the data (the group data identifier of the configuration).</summary>
        int GroupDataID { get; }

        /// <summary>Gets the number of A-scans.</summary>
        int Count { get; }

        /// <summary>Gets the contexts.</summary>
        IEnumerable<uint> Keys { get; }

        /// <summary>Gets the A-scans.</summary>
        IEnumerable<IAScan> Values { get; }

        /// <summary>Gets the amplitude axis.</summary>
        IReadOnlyAxis AmplitudeAxis { get; }

        /// <summary>Gets the angle corrected surface axis of the formation.</summary>
        IReadOnlyAxis AngleCorrectedSurfaceAxis { get; }

        /// <summary>Gets the half path distance axis of the formation.</summary>
        IReadOnlyAxis HalfPathDistanceAxis { get; }

        /// <summary>Gets the angle corrected depth axis of the formation.</summary>
        IReadOnlyAxis AngleCorrectedDepthAxis { get; }

        /// <summary>Gets the volume depth axis of the formation.</summary>
        IReadOnlyAxis VolumeDepthAxis { get; }

        /// <summary>
        /// Gets the A-scan of a context.
        /// </summary>
        /// <param name="contextId">The context.</param>
        IAScan this[uint contextId] { get; }

        /// <summary>
        /// Gets an A-scan by its position in the formation.
        /// </summary>
        /// <param name="index">The position.</param>
        /// <returns>The A-scan.</returns>
        IAScan ElementAt(int index);
    }
}
