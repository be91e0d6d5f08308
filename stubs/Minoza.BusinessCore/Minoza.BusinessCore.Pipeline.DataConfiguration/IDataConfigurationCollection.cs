// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;

namespace Minoza.BusinessCore.Pipeline.DataConfiguration
{
    /// <summary>
    /// The data configurations of the pipeline, one per cycle frequency.
    /// </summary>
    public interface IDataConfigurationCollection : IReadOnlyCollection<DataConfiguration>
    {
        /// <summary>
        /// Adds a data configuration.
        /// </summary>
        /// <param name="configuration">The configuration; its frequency is not in the collection yet.</param>
        void Add(DataConfiguration configuration);

        /// <summary>
        /// Gets the data configuration of a cycle frequency.
        /// </summary>
        /// <param name="cycleFrequencyInHertz">The frequency.</param>
        /// <param name="configuration">The configuration, when found.</param>
        /// <returns>True when the collection holds a configuration of the frequency.</returns>
        bool TryGet(uint cycleFrequencyInHertz, out DataConfiguration configuration);
    }
}
