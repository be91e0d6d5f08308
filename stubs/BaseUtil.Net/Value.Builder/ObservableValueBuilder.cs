// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;

namespace BaseUtil.Net.Value.Builder
{
    /// <summary>
    /// Builds observable values.
    /// </summary>
    public class ObservableValueBuilder<T> : ValueBuilderBase<T, ObservableValueBuilder<T>>
    {
        /// <summary>
        /// Creates the builder; <paramref name="callerName"/> tells where the values are made.
        /// </summary>
        public ObservableValueBuilder(string callerName = null)
            : base(null, callerName)
        {
        }

        /// <summary>
        /// Creates the builder; <paramref name="logger"/> gets the sets done through the values built.
        /// </summary>
        internal ObservableValueBuilder(Action<string> logger, string callerName)
            : base(logger, callerName)
        {
        }

        /// <summary>
        /// Builds the value.
        /// </summary>
        public ObservableValue<T> BuildResult(string debugName = null)
        {
            return Finish(new ObservableValue<T>(CreateValueAccessor(), CreateReadOnlyAccessor(), Unit, CreateDebugInformation(debugName),
                NotificationLock, ForceNotifyChanges));
        }
    }
}
