using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Extensions;
using Minoza.Model.Data;
using Minoza.Model.Display;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.Setup;

namespace Minoza.Model
{
    /// <summary>
    /// Defines a layout.
    /// </summary>
    public class LayoutDefinition
    {
        /// <summary>
        /// Gets the layout type of this layout.
        /// </summary>
        public LayoutType LayoutType { get; }

        /// <summary>
        /// Gets the fallback layout which is a simpler layout type to fallback to.
        /// </summary>
        public LayoutType FallbackLayout { get; }

        /// <summary>
        /// Gets the array of technologies supported by this layout.
        /// </summary>
        public IReadOnlyList<Technology> SupportedTechnologies { get; }

        /// <summary>
        /// Gets a mode that defines how groups supported by this layout are validated.
        /// </summary>
        public LayoutGroupMode LayoutGroupMode { get; }

        /// <summary>
        /// Gets a value indicating whether this layout type requires at least one gate on current group.
        /// </summary>
        public bool RequireOneGateOnCurrentGroup { get; }

        /// <summary>
        /// Gets a value indicating whether the probe needs to be aligned with the index axis.
        /// </summary>
        public bool RequireProbeAlignedWithIndexAxis { get; }

        /// <summary>
        /// Gets a value indicating whether at least on gate on one phased array group is required
        /// </summary>
        public bool RequireOneGateOnAnyPaGroup { get; }

        /// <summary>
        /// Gets a value indicating whether at least one active PA group and one UT group are required
        /// </summary>
        public bool RequireAtLeastOnePaAndOneUtGroup { get; }

        /// <summary>
        /// Gets a value indicating whether active data source needs to be normal
        /// </summary>
        public bool RequireDataSourceNormal { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="LayoutDefinition"/> class.
        /// </summary>
        public LayoutDefinition(LayoutType layoutType, LayoutType fallbackLayout, IReadOnlyList<Technology> supportedTechnologies, LayoutGroupMode layoutGroupMode, bool requireOneGateOnCurrentGroup, bool requireProbeAlignedWithIndexAxis, bool requireOneGateOnAnyPaGroup, bool requireAtLeastOnePaAndOneUtGroup, bool requireDataSourceNormal)
        {
            // Only the technology list can be null. The remaining arguments are enum and bool
            // values stored unchecked.
            supportedTechnologies.ThrowIfNull(nameof(supportedTechnologies));
            LayoutType = layoutType;
            FallbackLayout = fallbackLayout;
            SupportedTechnologies = supportedTechnologies;
            LayoutGroupMode = layoutGroupMode;
            RequireOneGateOnCurrentGroup = requireOneGateOnCurrentGroup;
            RequireProbeAlignedWithIndexAxis = requireProbeAlignedWithIndexAxis;
            RequireOneGateOnAnyPaGroup = requireOneGateOnAnyPaGroup;
            RequireAtLeastOnePaAndOneUtGroup = requireAtLeastOnePaAndOneUtGroup;
            RequireDataSourceNormal = requireDataSourceNormal;
        }

        /// <summary>
        /// Checks if this layout is available according to its configuration
        /// </summary>
        /// <param name="technology">The technology which to base the decision on.</param>
        /// <param name="layoutGroupMode">The type of how the layout validates groups.</param>
        /// <param name="hasAnyGateOnCurrentGroup">Indicator stating whether any of the ensembles in the current group has any gates.</param>
        /// <param name="probeIsAlignedWithIndexAxis">True if the probe is aligned with index axis otherwise false.</param>
        /// <param name="hasAnyGateOnAnyPhasedArrayGroup">Indicator stating whether any of the ensembles in any of the phased arrays group has any gates.</param>
        /// <param name="hasAtLeastOnePaAndOneUtGroup">Flag indicating if there is at least one PA group and at least one ut group.</param>
        /// <param name="dataSourceType">The active data source type (normal or playback).</param>
        /// <param name="state">The current program state.</param>
        /// <returns>True if the layout is available according to its configuration, otherwise false.</returns>
        public bool IsAvailable(Technology technology, LayoutGroupMode layoutGroupMode, bool hasAnyGateOnCurrentGroup, bool probeIsAlignedWithIndexAxis, bool hasAnyGateOnAnyPhasedArrayGroup, bool hasAtLeastOnePaAndOneUtGroup, DataSourceType dataSourceType, State state)
        {
            // All conditions must hold. The technology and exact group mode checks fail first. An
            // empty SupportedTechnologies makes the layout never available.
            return SupportedTechnologies.Contains(technology) && LayoutGroupMode == layoutGroupMode && HasGateOnCurrentGroupRequirement(hasAnyGateOnCurrentGroup) && HasProbeAlignedWithIndexAxisRequirement(probeIsAlignedWithIndexAxis) && HasGateOnAnyPhasedArrayGroupRequirement(hasAnyGateOnAnyPhasedArrayGroup) && HasAtLeastOnePaAndOneUtGroupRequirement(hasAtLeastOnePaAndOneUtGroup) && HasDataSourceTypeRequirement(dataSourceType, state);
        }

        /// <summary>
        /// Each requirement check passes automatically when its flag is off. When the flag is on,
        /// the supplied state decides.
        /// </summary>
        private bool HasAtLeastOnePaAndOneUtGroupRequirement(bool hasAtLeastOnePaAndOneUtGroup)
        {
            if (!RequireAtLeastOnePaAndOneUtGroup)
            {
                return true;
            }

            return hasAtLeastOnePaAndOneUtGroup;
        }

        private bool HasGateOnCurrentGroupRequirement(bool hasAnyGateOnCurrentGroup)
        {
            if (!RequireOneGateOnCurrentGroup)
            {
                return true;
            }

            return hasAnyGateOnCurrentGroup;
        }

        private bool HasProbeAlignedWithIndexAxisRequirement(bool probeIsAlignedWithIndexAxis)
        {
            if (!RequireProbeAlignedWithIndexAxis)
            {
                return true;
            }

            return probeIsAlignedWithIndexAxis;
        }

        private bool HasGateOnAnyPhasedArrayGroupRequirement(bool hasAnyGateOnAnyPhasedArrayGroup)
        {
            if (!RequireOneGateOnAnyPaGroup)
            {
                return true;
            }

            return hasAnyGateOnAnyPhasedArrayGroup;
        }

        private bool HasDataSourceTypeRequirement(DataSourceType dataSourceType, State state)
        {
            // Playback state always satisfies the data source rule, even when
            // RequireDataSourceNormal is set and the source is not Normal. This check must stay
            // before the normal-source check for that exemption to win.
            if (state == State.Playback)
            {
                return true;
            }

            // Outside playback, a layout requiring normal data is rejected for any other data
            // source type.
            if (RequireDataSourceNormal && dataSourceType != DataSourceType.Normal)
            {
                return false;
            }

            return true;
        }
    }
}
