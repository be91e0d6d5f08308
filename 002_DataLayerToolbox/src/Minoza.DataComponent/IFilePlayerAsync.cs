using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Minoza.DataComponent
{
    /// <summary>
    /// Plays the cycles of a RAW file into a callback, on a thread of its own; each task returns the positions played.
    /// </summary>
    public interface IFilePlayerAsync
    {
        /// <summary>True while playing.</summary>
        bool Running { get; }

        /// <summary>Plays every position of the file.</summary>
        Task<long> PlayAllAsync(IProgress<float> progress, CancellationToken cancel);

        /// <summary>Plays one position.</summary>
        Task<long> PlayAtAsync(Position position, IProgress<float> progress, CancellationToken cancel);

        /// <summary>Plays the given positions, in their order.</summary>
        Task<long> PlayAsync(IReadOnlyCollection<Position> positions, IProgress<float> progress, CancellationToken cancel);
    }
}
