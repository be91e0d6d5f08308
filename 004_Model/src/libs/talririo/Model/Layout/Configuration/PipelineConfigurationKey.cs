using System;

namespace Minoza.Model.Layout.Configuration
{
    /// <summary>
    /// Identifies one pipeline configuration by frequency, group and index. Equality and hashing
    /// cover all three fields.
    /// </summary>
    internal struct PipelineConfigurationKey
    {
        private const uint DefaultIndex = 0u;

        public uint PipelineFrequency { get; }

        public uint GroupId { get; }

        public uint Index { get; }

        private readonly int _hashCode;

        public static PipelineConfigurationKey Create(uint pipelineFrequency, uint groupId)
        {
            // Create(f, g) equals Create(f, g, 0).
            return Create(pipelineFrequency, groupId, DefaultIndex);
        }

        public static PipelineConfigurationKey Create(uint pipelineFrequency, uint groupId, uint index)
        {
            return new PipelineConfigurationKey(pipelineFrequency, groupId, index);
        }

        private PipelineConfigurationKey(uint pipelineFrequency, uint groupId, uint index)
        {
            PipelineFrequency = pipelineFrequency;
            GroupId = groupId;
            Index = index;

            // The hash is computed once. This is valid because every field is get-only and set
            // only here.
            _hashCode = Tuple.Create(pipelineFrequency, groupId, index).GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (!(obj is PipelineConfigurationKey))
            {
                return false;
            }

            var key = (PipelineConfigurationKey)obj;

            // Equal keys have equal fields, so they also share the cached tuple hash.
            return key.PipelineFrequency == PipelineFrequency &&
                   key.GroupId == GroupId &&
                   key.Index == Index;
        }

        public override int GetHashCode()
        {
            return _hashCode;
        }

        public override string ToString()
        {
            return $"[Frequency={PipelineFrequency}, Group={GroupId}, Index={Index}]";
        }
    }
}
