using System;
using static BaseUtil.Net.Extensions.Extensions;
using Minoza.Model.Inspection;

namespace Minoza.Model.Layout.Scans
{
    /// <summary>
    ///     An <see cref="IScanConfigurationFactory" /> that creates <see cref="UltrasoundControllerBoundScanConfiguration" />/> instances.
    /// </summary>
    internal sealed class UltrasoundControllerBoundScanConfigurationFactory : IScanConfigurationFactory
    {
        /// <summary>
        ///     The <see cref="IInternalUltrasoundController" /> that will be applied to the created configurations.
        /// </summary>
        private readonly IInternalUltrasoundController _ultrasoundController;

        /// <summary>
        ///     The <see cref="IPatchAxisContainer" /> used to retrieve axis references to be assigned to the created configurations.
        /// </summary>
        private readonly IPatchAxisContainer _patchAxisContainer;

        /// <summary>
        ///     Creates a new instance of this <see cref="UltrasoundControllerBoundScanConfigurationFactory" />.
        /// </summary>
        /// <param name="ultrasoundController">
        ///     The <see cref="IInternalUltrasoundController" /> that will be applied to the created configurations.
        /// </param>
        /// <param name="patchAxisContainer">
        ///     The <see cref="IPatchAxisContainer" /> used to retrieve axis references to be assigned to the created configurations.
        /// </param>
        public UltrasoundControllerBoundScanConfigurationFactory(IInternalUltrasoundController ultrasoundController, IPatchAxisContainer patchAxisContainer)
        {
            // Both dependencies are passed unchanged into every configuration this factory
            // creates, so null is rejected here rather than later when a configuration is used.
            ultrasoundController.ThrowIfNull(nameof(ultrasoundController));
            patchAxisContainer.ThrowIfNull(nameof(patchAxisContainer));

            _ultrasoundController = ultrasoundController;
            _patchAxisContainer = patchAxisContainer;
        }

        #region Implementation of IScanConfigurationFactory

        /// <inheritdoc />
        public T CreateNoGroup<T>() where T : IScanConfiguration
        {
            // Always throws, because every configuration built here is bound to a group, either a
            // given ID or the current one.
            throw new InvalidOperationException("This factory can only create configurations that target specific group or the current group.");
        }

        /// <inheritdoc />
        public T Create<T>(uint groupId) where T : IScanConfiguration
        {
            ValidateRequestedScanConfigurationType(typeof(T));
            // A class instance cannot be cast straight to a type parameter, so the cast goes
            // through the interface. The check above guarantees it succeeds.
            return (T)(IScanConfiguration)CreateConfiguration(groupId);
        }

        /// <inheritdoc />
        public T CreateForCurrentGroup<T>(out uint currentGroupId) where T : IScanConfiguration
        {
            ValidateRequestedScanConfigurationType(typeof(T));
            // A null group ID makes the configuration target the current group.
            var configuration = CreateConfiguration(null);
            // The ID is read right after construction, so the caller gets the group that was
            // current when the configuration was created.
            currentGroupId = configuration.CurrentGroup.Value.ID;
            return (T)(IScanConfiguration)configuration;
        }

        /// <summary>
        ///     Creates a new <see cref="UltrasoundControllerBoundScanConfiguration" />.
        /// </summary>
        /// <param name="groupId">
        ///     The Id of the group to be associated with the <see cref="UltrasoundControllerBoundScanConfiguration" />, or <see langword="null" /> to
        ///     target the current group when first bound.
        /// </param>
        private UltrasoundControllerBoundScanConfiguration CreateConfiguration(uint? groupId)
        {
            return new UltrasoundControllerBoundScanConfiguration(_ultrasoundController, _patchAxisContainer, groupId);
        }

        /// <summary>
        ///     Validates that the requested type <paramref name="configurationType" /> is assignable from
        ///     <see cref="UltrasoundControllerBoundScanConfiguration" />.
        /// </summary>
        /// <param name="configurationType"></param>
        private static void ValidateRequestedScanConfigurationType(Type configurationType)
        {
            // T may be the concrete configuration type or any base type or interface it
            // implements. A more derived or unrelated T fails here instead of at the cast.
            if (!configurationType.IsAssignableFrom(typeof(UltrasoundControllerBoundScanConfiguration)))
                throw new InvalidOperationException($"This factory cannot create configurations of type {configurationType}");
        }

        #endregion
    }
}
