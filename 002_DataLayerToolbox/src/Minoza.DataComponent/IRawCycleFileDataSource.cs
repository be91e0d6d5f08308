using System;
using System.Collections.Generic;

namespace Minoza.DataComponent
{
    /// <summary>
    /// A RAW file as a source of cycles: a player into a callback, and the position sets to play over.
    /// </summary>
    public interface IRawCycleFileDataSource : IDisposable
    {
        /// <summary>The file played.</summary>
        IRawCycleFile RawCycleFile { get; }

        /// <summary>The player, once started.</summary>
        IFilePlayerAsync FilePlayer { get; }

        /// <summary>Describes the source.</summary>
        ISerializableDescription GetDescription();

        /// <summary>Sets (or, with null, removes) the callback the cycles are played into.</summary>
        void SetCallBack(IRawCycleDataSourceCallBack destination);

        /// <summary>Makes the player available.</summary>
        void Start();

        /// <summary>Withdraws the player.</summary>
        void Stop();

        /// <summary>True while started or playing.</summary>
        bool IsRunning();

        /// <summary>A set of the given positions.</summary>
        IPositionCollection CreatePositionCollection(IReadOnlyList<Position> positions);

        /// <summary>The positions of the file inside the box from <paramref name="fromPosition"/> to <paramref name="toPosition"/>.</summary>
        IPositionCollection CreateBoxPositionCollection(Position fromPosition, Position toPosition);
    }
}
