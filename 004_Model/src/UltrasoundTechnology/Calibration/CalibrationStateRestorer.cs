/*
 * Snapshots the calibration-related state of the currently selected group so that it can be
 * restored later. Backup returns null when no group is selected. Otherwise it builds a composite
 * restorer that restores the current selection. It adds restorers for the A-scan ultrasound
 * correction type and for the groups when the formation is neither a phased-array beam nor
 * conventional TOFD. It adds a gate restorer when the selected group has a context selector.
 */
namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    internal class CalibrationStateBackupAndRestore : Tool.IStateBackuper
    {
        private readonly Model.UltrasoundTechnology.IGroups _groups;

        private Model.UltrasoundTechnology.IContextSelector ContextSelector
        {
            // Null when there is no selected group or when its contexts value is null.
            get { return _groups.CurrentSelection.Value?.FormationSettings.Contexts.Value?.ContextSelector; }
        }

        public CalibrationStateBackupAndRestore(Model.UltrasoundTechnology.IGroups groups)
        {
            _groups = groups;
        }

        /// <inheritdoc />
        public Tool.IStateRestorer Backup()
        {
            var currentGroupProperty = _groups.CurrentSelection;
            if (currentGroupProperty.Value == null)
            {
                return null;
            }

            bool isPhasedArrayBeam = currentGroupProperty.Value.FormationSettings.Type.Value == FormationType.PhasedArrayBeam;
            // isDualElement is true exactly for a conventional formation whose inspection
            // technique is time-of-flight diffraction.
            bool isDualElement =
                currentGroupProperty.Value.FormationSettings.Type.Value == FormationType.Conventional &&
                    currentGroupProperty.Value.FormationSettings.Conventional.Value.InspectionTechnique.Value ==
                    Model.UltrasoundTechnology.SingleElement.InspectionTechnique.TimeOfFlightDiffraction;

            var restorer = new Tool.StateRestorerComposite()
            {
                new StateRestorer.CurrentSelectionRestorer(currentGroupProperty)
            };
            if (isPhasedArrayBeam == false && isDualElement == false)
            {
                var ultrasoundCorrectionTypeRestorer =
                    new StateRestorer.UltrasoundCorrectionTypePropertyRestorer(
                        currentGroupProperty.Value.FormationSettings.UltrasoundFormation.Value.AScanWindow
                            .UltrasoundCorrectionType);
                restorer.Add(ultrasoundCorrectionTypeRestorer);
                restorer.Add(new Tool.GroupsRestorer(_groups));
            }

            // ContextSelector is read again through the current selection each time it is
            // accessed, here and on the next line.
            if (ContextSelector != null)
            {
                var gateRestorer = new StateRestorer.GatePropertyRestorer(ContextSelector);
                restorer.Add(gateRestorer);
            }

            return restorer;
        }
    }
}
