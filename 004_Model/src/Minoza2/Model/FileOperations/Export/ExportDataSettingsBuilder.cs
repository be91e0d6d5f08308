/*
 * Base for the export settings builders. It captures the selected group at construction, then
 * fills the scan axis, the index axis, and the first and last data-layer context IDs into a
 * settings object. The context IDs are worked out by an adapter loaded with the group count and
 * each group's context count. The current group is located by its position in IGroups.
 */
using System;
using Minoza.BusinessCore.Utils;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Gate;
using Minoza.Model.Tool;
using Minoza.Model.Inspection;

namespace Minoza.Model.File.Export
{
    /// <summary>
    /// Base class to create the export data settings with all common information included.
    /// </summary>
    /// <typeparam name="TSettings">The type of the data settings to be created.</typeparam>
    abstract class ExportDataSettingsBuilder<TSettings>
        where TSettings: ExportDataSettings
    {
        private readonly IGroups _groups;
        private readonly IIndexAxisBuilderFactory _indexAxisBuilderFactory;

        /// <summary>
        /// Fixed at construction. A later change of selection does not affect an existing builder.
        /// </summary>
        protected IGroup CurrentGroup { get; }

        protected ExportDataSettingsBuilder(IGroups groups, IIndexAxisBuilderFactory indexAxisBuilderFactory)
        {
            _groups = groups;
            CurrentGroup = _groups.CurrentSelection.Value;
            _indexAxisBuilderFactory = indexAxisBuilderFactory;
        }

        public abstract TSettings CreateSettings(string exportLocation, string dataFileName, DateTime dataFileDate, int amplitudeMultipier);

        public void InitializeScanAxis(TSettings settings)
        {
            IPatch patch = CurrentGroup.Patch;
            // Start, end and resolution come from the group's patch, and the unit is taken from
            // ScanStart.
            settings.ScanAxis = new AxisSettings(patch.ScanStart.Unit, patch.ScanStart.Value, patch.ScanEnd.Value, patch.ScanResolution.Value, patch.ScanCellQuantity);
        }

        public void InitializeIndexAxis(TSettings settings)
        {
            // The index axis is built differently per formation type, through a builder chosen by
            // that type.
            IIndexAxisBuilder indexAxisBuilder = _indexAxisBuilderFactory.CreateBuilder(CurrentGroup.FormationSettings.Type.Value);

            settings.IndexAxis = indexAxisBuilder.BuildIndexAxis(CurrentGroup);
        }

        public void InitializeDataLayerContextIdPair(TSettings exportSettings)
        {
            uint firstContextId, lastContextId;
            GetFirstAndLastDataLayerContextId(out firstContextId, out lastContextId);
            exportSettings.InitializeDataLayerContextIdPair(firstContextId, lastContextId);
        }

        private void GetFirstAndLastDataLayerContextId(out uint firstContextId, out uint lastContextId)
        {
            BusinessGroupToDataLayerContextAdapter adapter = InitializeBusinessGroupToDataLayerContextAdapterFromCurrentInfo();
            // The adapter takes a group position, not a group ID, hence the conversion.
            adapter.BusinessGroupToDataLayerContextFirstAndLast(ToGroupIndex(CurrentGroup.ID), out firstContextId, out lastContextId);
        }

        /// <summary>
        /// A linear search for the position of the group with this ID. It throws if no group
        /// matches.
        /// </summary>
        private int ToGroupIndex(uint groupID)
        {
            for (int i = 0; i < _groups.Count; i++)
            {
                if (_groups[i].ID == groupID)
                {
                    return i;
                }
            }
            throw new Exception(string.Format("Group ID {0} not found", groupID));
        }

        private BusinessGroupToDataLayerContextAdapter InitializeBusinessGroupToDataLayerContextAdapterFromCurrentInfo()
        {
            // Every group and its context count are loaded, so the current group's context range
            // can be placed among all groups.
            var adapter = new BusinessGroupToDataLayerContextAdapter(1, 1);
            adapter.SetGroupQuantity((uint) _groups.Count, 1);
            for (int i = 0; i < _groups.Count; i++)
            {
                IGroup group = _groups[i];
                adapter.SetContextQuantity(i, (uint) group.FormationSettings.Contexts.Value.Count);
            }
            return adapter;
        }

    }
}
