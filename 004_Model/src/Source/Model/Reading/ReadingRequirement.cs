/*
 * Decides whether a reading can be offered for a given group and specimen by checking a fixed set
 * of conditions captured at construction. The conditions are an optional specific gate that must
 * exist and be enabled, an optional need for any enabled gate in the group's current gate
 * selector, an allowed list of group technologies, allowed inspection techniques for conventional
 * groups, and an optional thickness need that rules out deep parts. IsReadingAvailable combines
 * all of them with the feature flag.
 */
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Extensions;
using Minoza.Model.Playback;
using Minoza.Model.Specimen;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Gate;
using Minoza.Model.UltrasoundTechnology.SingleElement;

namespace Minoza.Model.Reading
{
    public class ReadingRequirement
    {
        private GateID? GateId { get; }
        private IReadOnlyList<Technology> GroupTechnologies { get; }
        public bool NeedAtLeastOneGateAvailable { get; }
        private bool NeedThickness { get; }
        public bool FeatureEnabled { get; }
        public PlaybackType PlaybackType { get; }
        private IReadOnlyList<InspectionTechnique> SupportedInspectionTechniques { get; }

        public ReadingRequirement(GateID? gateId,
            IReadOnlyList<Technology> groupTechnologies,
            IReadOnlyList<InspectionTechnique> supportedInspectionTechniques,
            bool needAtLeastOneGateAvailable,
            bool needThickness,
            PlaybackType playbackType = PlaybackType.OFF,
            bool featureEnabled = true)
        {
            groupTechnologies.ThrowIfNull(nameof(groupTechnologies));

            PlaybackType = playbackType;
            GateId = gateId;
            GroupTechnologies = groupTechnologies;
            NeedAtLeastOneGateAvailable = needAtLeastOneGateAvailable;
            NeedThickness = needThickness;
            SupportedInspectionTechniques = supportedInspectionTechniques;
            FeatureEnabled = featureEnabled;
        }

        public bool IsReadingAvailable(IGroup group, ISpecimen specimen)
        {
           // The checks are combined with short-circuit AND, so later checks are skipped once one
           // fails; FeatureEnabled is tested last.
           return IsGateRequirementMet(group) &&
                  IsGroupTechnologyRequirementMet(group) &&
                  IsNeedAtLeastOneGateAvailableRequirementMet(group) &&
                  IsThicknessRequirementMet(specimen) &&
                  FeatureEnabled;
        }

        private bool IsGateRequirementMet(IGroup group)
        {
            // A null gate ID means the reading is not tied to a gate, so this condition passes.
            if (!GateId.HasValue)
            {
                return true;
            }

            var gate = GateHelper.GetGate(group, GateId.Value);
            // A configured gate that the group does not have fails the requirement rather than
            // being ignored.
            if (gate == null)
            {
                return false;
            }
            return gate.IsEnabled.Value;
        }

        public bool IsNeedAtLeastOneGateAvailableRequirementMet(IGroup group)
        {
            if (!NeedAtLeastOneGateAvailable)
            {
                return true;
            }

            // Stays false when the group has no current gate selector, so a missing selector fails
            // this requirement when it is requested.
            var atLeastOneGateEnabled = false;
            var currentGateSelector = GateHelper.GetCurrentGateSelector(group);
            if (currentGateSelector != null)
            {
                foreach (var gate in currentGateSelector.AvailableValues)
                {
                    if (gate.IsEnabled.Value)
                    {
                        atLeastOneGateEnabled = true;
                        break;
                    }
                }
            }

            return atLeastOneGateEnabled;
        }

        private bool IsGroupTechnologyRequirementMet(IGroup group)
        {
            // A non-null conventional formation setting adds a second condition: its inspection
            // technique must also be supported. Without it only the group technology is checked.
            if (group.FormationSettings.Conventional.Value != null)
            {
                var inspectionTechnique = group.FormationSettings.Conventional.Value.InspectionTechnique.Value;
                return IsGroupTechnologyRequirementMet(group.GroupTechnology.Value) && IsInspectionTechniqueRequirementMet(inspectionTechnique);
            }
            return IsGroupTechnologyRequirementMet(group.GroupTechnology.Value);
        }

        public bool IsGroupTechnologyRequirementMet(Technology groupTechnology)
        {
            // Membership uses the list's Contains, so an empty technology list rejects every
            // group.
            return GroupTechnologies.Contains(groupTechnology);
        }

        private bool IsThicknessRequirementMet(ISpecimen specimen)
        {
            if (NeedThickness)
            {
                // A missing specimen is treated as meeting the thickness need, so the reading
                // stays available when no specimen is known.
                if (specimen == null)
                {
                    return true;
                }

                // Only deep parts fail; every other part type allows a thickness-based reading.
                return specimen.PartType.Value != PartType.DEEP;
            }

            return true;
        }

        public bool IsInspectionTechniqueRequirementMet(InspectionTechnique inspectionTechnique)
        {
            return SupportedInspectionTechniques.Contains(inspectionTechnique);
        }
    }
}
