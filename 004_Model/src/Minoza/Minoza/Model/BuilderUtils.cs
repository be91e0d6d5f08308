using System;
using BaseUtil.Net;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using BaseUtil.Net.Value.Builder;
using Minoza.Model.Diagnostic;

namespace Minoza.Model.Tool
{
    /// <summary>
    /// Helper Class to help builder with notification
    /// </summary>
    public static class BuilderUtils
    {
        /// <summary>
        /// Create a value property builder instance with a specific notification lock
        /// The previous notification lock is returned at the disposal of the scope wrapper or when the method is call again
        /// </summary>
        /// <param name="builder">The ValuePropertyBuilder</param>
        /// <param name="notificationLock"> The INotificationLock</param>
        /// <returns>A scoped wrapper</returns>
        public static ScopeWrapper CreateValuePropertyBuilder<T>(out ValuePropertyBuilder<T> builder, INotificationLock notificationLock)
        {
            // The instance comes from a shared pool, so use it only inside the returned scope. The
            // second action puts back the lock read below, leaving the pooled builder as it was
            // found for its next user.
            builder = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<T>(DiagnosticSingleton.HandlePropertyLogging);
            // A lambda cannot capture an out parameter, so the builder is copied to a local that
            // the wrapper's actions can close over.
            ValuePropertyBuilder<T> scopedBuilder = builder;
            // This must be read before the wrapper applies the requested lock. Otherwise disposal
            // would restore the new lock instead of the earlier one.
            INotificationLock previousLock = builder.NotificationLock;
            // The first action installs the requested lock and the second restores the earlier
            // one.
            return new ScopeWrapper(() => scopedBuilder.NotificationLock = notificationLock, () => scopedBuilder.NotificationLock = previousLock);
        }

        /// <summary>
        /// Create a numeric property builder instance with a specific notification lock
        /// The previous notification lock is returned at the disposal of the scope wrapper or when the method is call again
        /// </summary>
        /// <param name="builder">The NumericPropertyBuilder</param>
        /// <param name="notificationLock"> The INotificationLock</param>
        /// <returns>A scoped wrapper</returns>
        public static ScopeWrapper CreateNumericPropertyBuilder<T>(out NumericPropertyBuilder<T> builder, INotificationLock notificationLock) where T : IComparable
        {
            // Same pattern as CreateValuePropertyBuilder. The local copy is needed because the
            // lambdas cannot use the out parameter.
            builder = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<T>(DiagnosticSingleton.HandlePropertyLogging);
            NumericPropertyBuilder<T> scopedBuilder = builder;
            INotificationLock previousLock = builder.NotificationLock;
            return new ScopeWrapper(() => scopedBuilder.NotificationLock = notificationLock, () => scopedBuilder.NotificationLock = previousLock);
        }

        /// <summary>
        /// Create a choice value builder instance with a specific notification lock
        /// The previous notification lock is returned at the disposal of the scope wrapper or when the method is call again
        /// </summary>
        /// <param name="builder">The ChoiceValueBuilder</param>
        /// <param name="notificationLock"> The INotificationLock</param>
        /// <returns>A scoped wrapper</returns>
        public static ScopeWrapper CreateChoiceValueBuilder<T>(out ChoiceValueBuilder<T> builder, INotificationLock notificationLock)
        {
            // Same pattern, but the instance comes from the value builder pool rather than the
            // property builder pool.
            builder = ValueBuilderPool.Instance.GetChoiceValueBuilderInstance<T>(DiagnosticSingleton.HandlePropertyLogging);
            ChoiceValueBuilder<T> scopedBuilder = builder;
            INotificationLock previousLock = builder.NotificationLock;
            return new ScopeWrapper(() => scopedBuilder.NotificationLock = notificationLock, () => scopedBuilder.NotificationLock = previousLock);
        }

        /// <summary>
        /// Create a choice property builder instance with a specific notification lock
        /// The previous notification lock is returned at the disposal of the scope wrapper or when the method is call again
        /// </summary>
        /// <param name="builder">The ChoicePropertyBuilder</param>
        /// <param name="notificationLock"> The INotificationLock</param>
        /// <returns>A scoped wrapper</returns>
        public static ScopeWrapper CreateChoicePropertyBuilder<T>(out ChoicePropertyBuilder<T> builder, INotificationLock notificationLock)
        {
            // Same pattern as CreateValuePropertyBuilder. The earlier lock is captured before the
            // wrapper swaps it.
            builder = PropertyBuilderPool.Instance.GetChoicePropertyBuilderInstance<T>(DiagnosticSingleton.HandlePropertyLogging);
            ChoicePropertyBuilder<T> scopedBuilder = builder;
            INotificationLock previousLock = builder.NotificationLock;
            return new ScopeWrapper(() => scopedBuilder.NotificationLock = notificationLock, () => scopedBuilder.NotificationLock = previousLock);
        }

        /// <summary>
        /// Create a value builder instance with a specific notification lock
        /// The previous notification lock is returned at the disposal of the scope wrapper or when the method is call again
        /// </summary>
        /// <param name="builder">The ObservableValueBuilder</param>
        /// <param name="notificationLock"> The INotificationLock</param>
        /// <returns>A scoped wrapper</returns>
        public static ScopeWrapper CreateObservableValueBuilder<T>(out ObservableValueBuilder<T> builder, INotificationLock notificationLock)
        {
            // Same pattern, from the value builder pool. TransformableSolid.DummyIfNull uses this
            // pool directly, without a scope.
            builder = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<T>(DiagnosticSingleton.HandlePropertyLogging);
            ObservableValueBuilder<T> scopedBuilder = builder;
            INotificationLock previousLock = builder.NotificationLock;
            return new ScopeWrapper(() => scopedBuilder.NotificationLock = notificationLock, () => scopedBuilder.NotificationLock = previousLock);
        }

        /// <summary>
        /// Create a value property builder instance with a specific notification lock
        /// The previous notification lock is returned at the disposal of the scope wrapper or when the method is call again
        /// </summary>
        /// <param name="builder">The LocalValuePropertyBuilder</param>
        /// <param name="notificationLock"> The INotificationLock</param>
        /// <returns>A scoped wrapper</returns>
        public static ScopeWrapper CreateLocalValuePropertyBuilder<T>(out LocalValuePropertyBuilder<T> builder, INotificationLock notificationLock)
        {
            // Same pattern as CreateValuePropertyBuilder, for the local variant of the property
            // builder.
            builder = PropertyBuilderPool.Instance.GetLocalValuePropertyBuilderInstance<T>(DiagnosticSingleton.HandlePropertyLogging);
            LocalValuePropertyBuilder<T> scopedBuilder = builder;
            INotificationLock previousLock = builder.NotificationLock;
            return new ScopeWrapper(() => scopedBuilder.NotificationLock = notificationLock, () => scopedBuilder.NotificationLock = previousLock);
        }

        /// <summary>
        /// Create a value property builder instance with a specific notification lock
        /// The previous notification lock is returned at the disposal of the scope wrapper or when the method is call again
        /// </summary>
        /// <param name="builder">The LocalNumericPropertyBuilder</param>
        /// <param name="notificationLock"> The INotificationLock</param>
        /// <returns>A scoped wrapper</returns>
        public static ScopeWrapper CreateLocalNumericPropertyBuilder<T>(out LocalNumericPropertyBuilder<T> builder, INotificationLock notificationLock) where T : IComparable
        {
            // Same pattern. T must be IComparable, as the pooled numeric builder requires.
            builder = PropertyBuilderPool.Instance.GetLocalNumericPropertyBuilderInstance<T>(DiagnosticSingleton.HandlePropertyLogging);
            LocalNumericPropertyBuilder<T> scopedBuilder = builder;
            INotificationLock previousLock = builder.NotificationLock;
            return new ScopeWrapper(() => scopedBuilder.NotificationLock = notificationLock, () => scopedBuilder.NotificationLock = previousLock);
        }

        /// <summary>
        /// Create a value property builder instance with a specific notification lock
        /// The previous notification lock is returned at the disposal of the scope wrapper or when the method is call again
        /// </summary>
        /// <param name="builder">The LocalChoicePropertyBuilder</param>
        /// <param name="notificationLock"> The INotificationLock</param>
        /// <returns>A scoped wrapper</returns>
        internal static ScopeWrapper CreateLocalChoicePropertyBuilder<T>(out LocalChoicePropertyBuilder<T> builder, INotificationLock notificationLock)
        {
            // Same pattern, but internal, so it is usable only within this assembly.
            builder = PropertyBuilderPool.Instance.GetLocalChoicePropertyBuilderInstance<T>(DiagnosticSingleton.HandlePropertyLogging);
            LocalChoicePropertyBuilder<T> scopedBuilder = builder;
            INotificationLock previousLock = builder.NotificationLock;
            return new ScopeWrapper(() => scopedBuilder.NotificationLock = notificationLock, () => scopedBuilder.NotificationLock = previousLock);
        }

        /// <summary>
        /// Create a bounded value property builder instance with a specific notification lock
        /// The previous notification lock is returned at the disposal of the scope wrapper or when the method is call again
        /// </summary>
        /// <param name="builder">The BoundedValueBuilder</param>
        /// <param name="notificationLock">The INotificationLock</param>
        /// <returns>A scoped wrapper</returns>
        public static ScopeWrapper CreateBoundedValueBuilder<T>(out BoundedValueBuilder<T> builder, INotificationLock notificationLock) where T : IComparable
        {
            // Same pattern, from the value builder pool. T must be IComparable so that bounds can
            // be compared.
            builder = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<T>(DiagnosticSingleton.HandlePropertyLogging);
            BoundedValueBuilder<T> scopedBuilder = builder;
            INotificationLock previousLock = builder.NotificationLock;
            return new ScopeWrapper(() => scopedBuilder.NotificationLock = notificationLock, () => scopedBuilder.NotificationLock = previousLock);
        }

    }
}
