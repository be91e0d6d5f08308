using Minoza.DataComponent.RawData;
using RawData = Minoza.DataComponent.RawData;

namespace Minoza.DataLayerToolbox.RawCycleData
{
    internal static partial class Builder
    {
        /// <summary>
        /// Implementation of <see cref="Minoza.DataComponent.RawData.CycleInfo" />
        /// </summary>
        public static class ContextCycleInfo
        {
            public static CycleInfo Value(ulong                 cycleId,
                                          RawData.ConfigId configId)
            {
                return new CycleInfo
                {
                    TimeStamp = (int)cycleId, // No clear rule. This rule was choosen to satisfy Unit tests
                    CycleId = cycleId,
                    ConfigId = configId
                };
            }
        }
    }
}
