// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Minoza.BusinessCore.Pipeline.DataConfiguration
{
    /// <summary>
    /// The data configurations of the pipeline, one per cycle frequency.
    /// </summary>
    public class DataConfigurationCollection : IDataConfigurationCollection
    {
        private readonly List<DataConfiguration> _configurations = new List<DataConfiguration>();

        /// <inheritdoc />
        public int Count => _configurations.Count;

        /// <inheritdoc />
        public void Add(DataConfiguration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            if (TryGet(configuration.CycleFrequencyInHertz, out _))
            {
                throw new ArgumentException($"A data configuration of {configuration.CycleFrequencyInHertz} Hz is already in the collection.",
                    nameof(configuration));
            }

            _configurations.Add(configuration);
        }

        /// <inheritdoc />
        public bool TryGet(uint cycleFrequencyInHertz, out DataConfiguration configuration)
        {
            configuration = _configurations.Find(c => c.CycleFrequencyInHertz == cycleFrequencyInHertz);
            return configuration != null;
        }

        /// <inheritdoc />
        public IEnumerator<DataConfiguration> GetEnumerator()
        {
            return _configurations.GetEnumerator();
        }

        /// <inheritdoc />
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
