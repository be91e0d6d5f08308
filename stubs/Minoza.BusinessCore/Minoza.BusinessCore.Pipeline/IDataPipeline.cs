// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;
using BaseUtil.Net;
using BaseUtil.Net.Value;
using Minoza.BusinessCore.Pipeline.DataConfiguration;
using Minoza.DataComponent;

namespace Minoza.BusinessCore.Pipeline
{
    /// <summary>
    /// The data pipeline: turns the acquired cycles into the data its configurations ask for and hands it to their handlers.
    /// </summary>
    public interface IDataPipeline
    {
        /// <summary>Occurs when the acquired data is cleared.</summary>
        event EventHandler DataCleared;

        /// <summary>Occurs when the context a tracking configuration follows changes.</summary>
        event TrackedContextEventHandler TrackedContextChanged;

        /// <summary>Occurs when <see cref="Status"/> changes.</summary>
        event Action<IDataPipeline> StatusChanged;

        /// <summary>Occurs when the data layer overflows or restarts.</summary>
        event DataOverflowEventHandler DataOverflowed;

        /// <summary>
        /// Gets or sets the data file the acquired cycles are recorded into, one after the other; null records nothing.
        /// </summary>
        IRawCycleFile RecordingFile { get; set; }

        /// <summary>
        /// Gets or sets the data file played back (a file loaded); null plays back the file recorded into.
        /// </summary>
        IRawCycleFile PlaybackFile { get; set; }

        /// <summary>Gets the state of the pipeline.</summary>
        PipelineStatus Status { get; }

        /// <summary>Gets what a restart does with the acquired data.</summary>
        IChoiceValue<RestartMode> RestartMode { get; }

        /// <summary>Gets whether the acquired data can be cleared.</summary>
        bool IsClearable { get; }

        /// <summary>
        /// Gets the layout of the cycles acquired now, in the order of the cycle: one group of 002's RAW cycle layout per context group.
        /// </summary>
        /// <returns>The groups.</returns>
        List<Group> GetCycleGroups();

        /// <summary>
        /// Creates an empty collection of data configurations.
        /// </summary>
        /// <returns>The collection.</returns>
        IDataConfigurationCollection CreateDataConfigurationCollection();

        /// <summary>
        /// Replaces the data configurations of the pipeline.
        /// </summary>
        /// <param name="configurationCollection">The configurations.</param>
        void SetConfigurationCollection(IDataConfigurationCollection configurationCollection);

        /// <summary>
        /// Makes the pipeline produce data.
        /// </summary>
        void Activate();

        /// <summary>
        /// Stops the production of data.
        /// </summary>
        void Deactivate();

        /// <summary>
        /// Restarts the acquisition, as <see cref="RestartMode"/> says.
        /// </summary>
        void Restart();

        /// <summary>
        /// Clears the acquired data.
        /// </summary>
        void ClearData();

        /// <summary>
        /// Gets whether the software processing configuration changed since the last call.
        /// </summary>
        /// <returns>True when it changed.</returns>
        bool GetSoftProcessConfigurationWasChanged();

        /// <summary>
        /// Pauses the production of data until the returned scope is disposed.
        /// </summary>
        /// <returns>The scope.</returns>
        ScopeWrapper GetScopePauseUnpause();

        /// <summary>
        /// Stops the production of data until the returned scope is disposed, then starts it again.
        /// </summary>
        /// <returns>The scope.</returns>
        ScopeWrapper GetScopeStopStarter();
    }
}
