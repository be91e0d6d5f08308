/*
 * Looks up configurators by PipelineConfigurationKey, or by pipeline frequency and group id with
 * an optional index. The out modifier makes it covariant, so a selector of a derived configurator
 * type can stand in for a selector of its base type.
 */
using System.Collections.Generic;

namespace Minoza.Model.Layout.Configuration
{
    internal interface IConfiguratorSelector<out TConfigurator>
    {
        bool IsReadOnly { get; }
        IReadOnlyCollection<PipelineConfigurationKey> Keys { get; }

        TConfigurator this[PipelineConfigurationKey key] { get; }
        TConfigurator this[uint pipelineFrequency, uint groupId] { get; }
        TConfigurator this[uint pipelineFrequency, uint groupId, uint index] { get; }

        bool ContainsKey(PipelineConfigurationKey key);
        bool ContainsKey(uint pipelineFrequency, uint groupId);
        bool ContainsKey(uint pipelineFrequency, uint groupId, uint index);
        void Remove(PipelineConfigurationKey key);
    }
}
