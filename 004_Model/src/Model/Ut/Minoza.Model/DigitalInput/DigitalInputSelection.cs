/*
 * Builds one DigitalInput per setup entry and wires each to its matching business input config and
 * to a single command pool shared by all of them. The inputs are exposed as a choice property
 * whose initial selection is the first input. A fixed table keyed by input ID gives the commands
 * each input may offer. Setup application and extraction are delegated to each input by ID.
 * UpdateDigitalInputActions swaps the pool's custom actions and then makes every input push its
 * command again.
 */
namespace Minoza.Model.DigitalInput
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using BaseUtil.Net.Collections;
    using BaseUtil.Net.Lock;
    using BaseUtil.Net.Unit;
    using BaseUtil.Net.Utilities;
    using BaseUtil.Net.Value;
    using BaseUtil.Net.Value.Presentation;
    using Minoza.BusinessCore.DigitalInput;
    using Minoza.BusinessCore.Mechanical;
    using Minoza.Model.Setup;

    internal sealed class DigitalInputSelection : IDigitalInputSelection
    {
        /// <summary>
        /// Commands offered per input ID. Only ID 3 adds SynchroBeamform, and because it comes
        /// first in that list it is input 3's fallback command when its setup names an unsupported
        /// command.
        /// </summary>
        private static readonly IDictionary<int, List<DigitalInputCommand>> DigitalInputCommandLists = new Dictionary<int, List<DigitalInputCommand>>
        {
            { 1, new List<DigitalInputCommand> { DigitalInputCommand.TriggerFreeze, DigitalInputCommand.FreezeGateValues, DigitalInputCommand.UnfreezeGateValues } },
            { 2, new List<DigitalInputCommand> { DigitalInputCommand.TriggerFreeze, DigitalInputCommand.FreezeGateValues, DigitalInputCommand.UnfreezeGateValues } },
            { 3, new List<DigitalInputCommand> { DigitalInputCommand.SynchroBeamform, DigitalInputCommand.TriggerFreeze, DigitalInputCommand.FreezeGateValues, DigitalInputCommand.UnfreezeGateValues } },
            { 4, new List<DigitalInputCommand> { DigitalInputCommand.TriggerFreeze, DigitalInputCommand.FreezeGateValues, DigitalInputCommand.UnfreezeGateValues } }
        };

        private readonly LocalObservableList<DigitalInput> _digitalInputs;
        private readonly ChoiceProperty<IDigitalInput> _digitalInputSelectionProperty;
        private readonly BusinessDigitalInputCommandPool _businessDigitalInputCommandPool;

        public IChoiceProperty<IDigitalInput> DigitalInputs => _digitalInputSelectionProperty;

        public DigitalInputSelection(IMechanical mechanical, IList<DigitalInputSetup> digitalInputSetups, IDictionary<DigitalInputCommand, Action> actionsList = null)
        {
            _digitalInputs = new LocalObservableList<DigitalInput>();
            _businessDigitalInputCommandPool = new BusinessDigitalInputCommandPool(mechanical.DigitalInputFactory, actionsList);

            foreach (var digitalInputSetup in digitalInputSetups)
            {
                // When no business input matches, the result is null, and that DigitalInput then
                // skips all business config updates.
                IDigitalInputConfig businessDigitalInputConfig = mechanical.DigitalInputs.FirstOrDefault(businessDigitalInput => businessDigitalInput.ID == digitalInputSetup.ID);

                // The ID indexes the table directly, so an ID outside 1 to 4 throws
                // KeyNotFoundException.
                _digitalInputs.Add(new DigitalInput(digitalInputSetup, DigitalInputCommandLists[(int)digitalInputSetup.ID], businessDigitalInputConfig, _businessDigitalInputCommandPool));
            }

            InitializeDigitalInputSelectionProperty(out _digitalInputSelectionProperty);
        }

        public void Dispose()
        {
            foreach (var digitalInput in _digitalInputs)
            {
                digitalInput?.Dispose();
            }

            _digitalInputs?.Dispose();
            _digitalInputSelectionProperty?.Dispose();
        }

        private void InitializeDigitalInputSelectionProperty(out ChoiceProperty<IDigitalInput> digitalInputSelectionProperty)
        {
            // Selection starts on the first input, or on null when there were no setups.
            var source =
                ValueBuilderPool.Instance.GetChoiceValueBuilderInstance<IDigitalInput>(
                                           messageHandler: null)
                                           .Reset()
                                           .SetAvailableItemsExternalReadOnly(_digitalInputs)
                                           .SetValue(_digitalInputs.FirstOrDefault())
                                           .SetUnitType(UnitType.No_unit)
                                           .SetReadOnly(false)
                                           .BuildResult();

            digitalInputSelectionProperty =
                PropertyBuilderPool.Instance.GetChoicePropertyBuilderInstance<IDigitalInput>(
                                         messageHandler: null)
                                         .Reset()
                                         .SetSourceValue(source)
                                         .SetReadOnly(false)
                                         .BuildResult();
        }

        public void ApplySetup(IList<DigitalInputSetup> digitalInputSetups)
        {
            foreach (var digitalInput in _digitalInputs)
            {
                // First throws InvalidOperationException when no setup has this input's ID; setups
                // whose ID matches no input are ignored.
                digitalInput.ApplySetup(digitalInputSetups.First(digitalInputSetup => digitalInputSetup.ID == digitalInput.ID.ToUint()));
            }
        }

        public List<DigitalInputSetup> ExtractSetup()
        {
            return _digitalInputs.Select(digitalInput => digitalInput.ExtractSetup()).ToList();
        }

        public void UpdateDigitalInputActions(IDictionary<DigitalInputCommand, Action> actions)
        {
            // The pool's cache is emptied first, so each input's update below builds a fresh
            // command from the new actions instead of reusing an old one.
            _businessDigitalInputCommandPool.UpdateDigitalInputCommand(actions);

            foreach (var digitalInput in _digitalInputs)
            {
                digitalInput.UpdateBusinessDigitalInputConfig();
            }
        }
    }
}
