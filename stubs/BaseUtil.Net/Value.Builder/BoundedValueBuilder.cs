// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;

namespace BaseUtil.Net.Value.Builder
{
    /// <summary>
    /// Builds bounded values: unlimited boundary and resolution unless set.
    /// </summary>
    public class BoundedValueBuilder<T> : ValueBuilderBase<T, BoundedValueBuilder<T>>
    {
        private Boundary<T> _boundary;
        private Resolution<T> _resolution;

        /// <summary>
        /// Creates the builder; <paramref name="callerName"/> tells where the values are made.
        /// </summary>
        public BoundedValueBuilder(string callerName = null)
            : base(null, callerName)
        {
        }

        /// <summary>
        /// Creates the builder; <paramref name="logger"/> gets the sets done through the values built.
        /// </summary>
        internal BoundedValueBuilder(Action<string> logger, string callerName)
            : base(logger, callerName)
        {
        }

        /// <summary>
        /// Keeps the value within fixed limits.
        /// </summary>
        public BoundedValueBuilder<T> SetFullBoundary(T minimum, T maximum)
        {
            _boundary = new FullBoundary<T>(minimum, maximum);
            return this;
        }

        /// <summary>
        /// Keeps the value within limits read from delegates.
        /// </summary>
        public BoundedValueBuilder<T> SetDelegatedBoundary(Func<T> minimumGetter, Func<T> maximumGetter)
        {
            _boundary = new FullBoundaryDelegated<T>(minimumGetter, maximumGetter);
            return this;
        }

        /// <summary>
        /// Keeps the value at or above <paramref name="minimum"/> (the maximum set before, if any, stays).
        /// </summary>
        public BoundedValueBuilder<T> SetMinimumBoundary(T minimum)
        {
            _boundary = new FullBoundary<T>(minimum, _boundary == null ? NumericOperations<T>.MaxValue : _boundary.Maximum);
            return this;
        }

        /// <summary>
        /// Keeps the value at or below <paramref name="maximum"/> (the minimum set before, if any, stays).
        /// </summary>
        public BoundedValueBuilder<T> SetMaximumBoundary(T maximum)
        {
            _boundary = new FullBoundary<T>(_boundary == null ? NumericOperations<T>.MinValue : _boundary.Minimum, maximum);
            return this;
        }

        /// <summary>
        /// Puts no limit on the value.
        /// </summary>
        public BoundedValueBuilder<T> SetUnlimitedBoundary()
        {
            _boundary = new UnlimitedBoundary<T>();
            return this;
        }

        /// <summary>
        /// Keeps the value within <paramref name="boundary"/>.
        /// </summary>
        public BoundedValueBuilder<T> SetBoundaryStrategy(Boundary<T> boundary)
        {
            _boundary = boundary;
            return this;
        }

        /// <summary>
        /// Keeps the value on multiples of <paramref name="resolution"/>.
        /// </summary>
        public BoundedValueBuilder<T> SetFixedResolution(T resolution)
        {
            _resolution = new FixedResolution<T>(resolution);
            return this;
        }

        /// <summary>
        /// Allows any value between the limits.
        /// </summary>
        public BoundedValueBuilder<T> SetUnlimitedResolution()
        {
            _resolution = new UnlimitedResolution<T>();
            return this;
        }

        /// <summary>
        /// Keeps the value on multiples of a step read from <paramref name="getter"/> (and written through
        /// <paramref name="setter"/>).
        /// </summary>
        public BoundedValueBuilder<T> SetDelegatedResolution(Func<T> getter, Action<T> setter)
        {
            _resolution = new FixedResolutionDelegated<T>(getter, setter);
            return this;
        }

        /// <summary>
        /// Keeps the value on <paramref name="resolution"/>.
        /// </summary>
        public BoundedValueBuilder<T> SetResolutionStrategy(Resolution<T> resolution)
        {
            _resolution = resolution;
            return this;
        }

        /// <summary>
        /// Builds the value.
        /// </summary>
        public BoundedValue<T> BuildResult(string debugName = null)
        {
            return Finish(new BoundedValue<T>(_boundary ?? new UnlimitedBoundary<T>(), _resolution ?? new UnlimitedResolution<T>(),
                CreateValueAccessor(), CreateReadOnlyAccessor(), Unit, CreateDebugInformation(debugName), NotificationLock, ForceNotifyChanges));
        }

        /// <inheritdoc />
        protected override void ResetSettings()
        {
            _boundary = null;
            _resolution = null;
        }
    }
}
