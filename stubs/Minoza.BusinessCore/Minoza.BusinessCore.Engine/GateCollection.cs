// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using BaseUtil.Net.Collections;

namespace Minoza.BusinessCore.Engine
{
    /// <summary>
    /// The gates of a group by identifier.
    /// </summary>
    internal sealed class GateCollection : ObservableDictionary<uint, IGate>, IGateCollection
    {
        /// <summary>
        /// Creates the gates I, A and B of a group (0, 1 and 2; gate A enabled), placed in an A-scan window of <paramref name="range"/> metres;
        /// <paramref name="depthPerMicrosecond"/> gives the true depth of a microsecond of full path.
        /// </summary>
        internal GateCollection(double range, Func<double> depthPerMicrosecond)
        {
            for (uint id = 0; id < 3; id++)
            {
                Add(id, new Gate(id, range * (0.2 + 0.25 * id), range * 0.2, 20.0, depthPerMicrosecond));
            }

            CollectionChanged += (sender, e) => GatesChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <inheritdoc />
        public event EventHandler GatesChanged;
    }
}
