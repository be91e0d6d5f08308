/*
 * Presents one digital input as two bound properties, an enabled flag and a command choice, and
 * mirrors them into the business-layer input config. Both properties read and write the private
 * fields _isEnabled and _currentInputCommand through getter and setter delegates, and
 * StateMachineAccessor's NotInAcquisitionState makes both externally read-only. Changing the
 * enabled flag goes through SetIsEnabled, which pushes the pooled command (or null when disabled)
 * into the business config and locks the command choice while enabled. ApplySetup and ExtractSetup
 * move the same two values to and from a DigitalInputSetup.
 */
namespace Minoza.Model.DigitalInput
{
    using System;
    using System.Collections.Generic;
    using BaseUtil.Net;
    using BaseUtil.Net.Collections;
    using BaseUtil.Net.Lock;
    using BaseUtil.Net.Unit;
    using BaseUtil.Net.Utilities;
    using BaseUtil.Net.Value;
    using BaseUtil.Net.Value.Presentation;
    using Minoza.BusinessCore.DigitalInput;
    using Minoza.Model.File;
    using Minoza.Model.Setup;
    using Minoza.Model.Tool;

    internal sealed class DigitalInput : ISetupableDigitalInput
    {
        private readonly ObservableValue<bool> _isEnabledValue;
        private readonly ValueProperty<bool> _isEnabledProperty;
        private readonly LocalObservableList<DigitalInputCommand> _availableInputCommands;
        private readonly ChoiceProperty<DigitalInputCommand> _inputCommandProperty;
        private readonly ChoiceValue<DigitalInputCommand> _inputCommandValue;
        private readonly IDigitalInputConfig _businessDigitalInputConfig;
        private readonly BusinessDigitalInputCommandPool _businessDigitalInputCommandPool;
        private bool _isEnabled;
        /// <summary>
        /// Backing field for the command choice; this is the value UpdateBusinessDigitalInputConfig
        /// looks up in the pool.
        /// </summary>
        private DigitalInputCommand _currentInputCommand;

        public DigitalInputIdentifier ID { get; }

        public IChoiceProperty<DigitalInputCommand> InputCommand => _inputCommandProperty;

        public IValueProperty<bool> IsEnabled => _isEnabledProperty;

        public DigitalInput(
            DigitalInputSetup digitalInputSetup, IEnumerable<DigitalInputCommand> inputCommands, IDigitalInputConfig businessDigitalInputConfig, BusinessDigitalInputCommandPool businessDigitalInputCommandPool)
        {
            ID = new DigitalInputIdentifier(digitalInputSetup.ID);
            _businessDigitalInputConfig = businessDigitalInputConfig;
            _businessDigitalInputCommandPool = businessDigitalInputCommandPool;

            _availableInputCommands = new LocalObservableList<DigitalInputCommand>();
            foreach (var availableCommand in inputCommands)
            {
                _availableInputCommands.Add(availableCommand);
            }

            // InitializeIsEnable must run before InitializeInputCommandProperty, because the
            // latter may force _isEnabled to false when the setup's command is not offered by this
            // input.
            InitializeIsEnable(digitalInputSetup.IsEnabled, out _isEnabledProperty, out _isEnabledValue);
            InitializeInputCommandProperty(SetupEnumsConverter.Convert(digitalInputSetup.InputCommand), out _inputCommandProperty, out _inputCommandValue);

            // Pushes the initial state to the business config once both fields are settled.
            UpdateBusinessDigitalInputConfig();
        }

        public void Dispose()
        {
            _isEnabledValue.Dispose();
            _isEnabledProperty.Dispose();
            _availableInputCommands.Dispose();
            _inputCommandProperty.Dispose();
            _inputCommandValue.Dispose();
        }

        private void InitializeInputCommandProperty(DigitalInputCommand inputCommand, out ChoiceProperty<DigitalInputCommand> inputCommandProperty, out ChoiceValue<DigitalInputCommand> inputCommandValue)
        {
            // The fallback takes the first available command and clears _isEnabled, so a setup
            // naming a command this input does not offer loads as disabled; indexing [0] needs the
            // list to be non-empty.
            if (_availableInputCommands.Contains(inputCommand))
            {
                _currentInputCommand = inputCommand;
            }
            else
            {
                _currentInputCommand = _availableInputCommands[0];
                _isEnabled = false;
            }

            inputCommandValue = ValueBuilderPool.Instance.GetChoiceValueBuilderInstance<DigitalInputCommand>(
                                                      messageHandler: null)
                                                      .SetAvailableItemsExternalReadOnly(_availableInputCommands)
                                                      .SetValue(() => _currentInputCommand, value => _currentInputCommand = value)
                                                      .SetUnitType(UnitType.No_unit)
                                                      .SetReadOnly(false)
                                                      .BuildResult();

            inputCommandValue.DebugInformation = new DebugInformation();
            // The choice starts read-only when the input is enabled, the same rule SetIsEnabled
            // keeps in step later.
            inputCommandProperty = PropertyBuilderPool.Instance.GetChoicePropertyBuilderInstance<DigitalInputCommand>(
                                                       messageHandler: null)
                                                       .SetSourceValue(inputCommandValue)
                                                       .SetReadOnly(_isEnabled)
                                                       .SetExternalReadOnly(StateMachineAccessor.Instance.NotInAcquisitionState)
                                                       .BuildResult();
        }

        private void InitializeIsEnable(bool isEnabled, out ValueProperty<bool> isEnabledProperty, out ObservableValue<bool> isEnabledValue)
        {
            _isEnabled = isEnabled;

            isEnabledValue = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>(
                                               messageHandler: null)
                                               .SetValue(() => _isEnabled, SetIsEnabled)
                                               .BuildResult();

            isEnabledProperty = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>(
                                                   messageHandler: null)
                                                   .SetSourceValue(_isEnabledValue)
                                                   .SetExternalReadOnly(StateMachineAccessor.Instance.NotInAcquisitionState)
                                                   .BuildResult();
        }

        /// <summary>
        /// Setter for the enabled value: stores the flag, updates the business config, then locks
        /// the command choice while enabled and unlocks it while disabled.
        /// </summary>
        private void SetIsEnabled(bool value)
        {
            _isEnabled = value;

            UpdateBusinessDigitalInputConfig();

            _inputCommandProperty.IsReadOnly = value;
        }

        public void UpdateBusinessDigitalInputConfig()
        {
            // Skipped when no business config matched this input's ID or its Command is read-only.
            // Otherwise an enabled input writes the pooled command for _currentInputCommand and a
            // disabled one writes null.
            if (_businessDigitalInputConfig != null && !_businessDigitalInputConfig.Command.IsReadOnly)
            {
                _businessDigitalInputConfig.Command.Value = _isEnabled ? _businessDigitalInputCommandPool.GetCommand(_currentInputCommand) : null;
            }
        }

        public void ApplySetup(DigitalInputSetup digitalInputSetup)
        {
            var convertedDigitalInputCommand = SetupEnumsConverter.Convert(digitalInputSetup.InputCommand);
            // Same fallback as construction: an unsupported command loads the first available one
            // and disables the input.
            if (_availableInputCommands.Contains(convertedDigitalInputCommand))
            {
                // The command is set before the enabled flag so that, when SetIsEnabled runs, the
                // business config receives the new command.
                _inputCommandValue.SetValue(convertedDigitalInputCommand);
                _isEnabledValue.SetValue(digitalInputSetup.IsEnabled);
            }
            else
            {
                _inputCommandValue.SetValue(_availableInputCommands[0]);
                _isEnabledValue.SetValue(false);
            }
        }

        /// <summary>
        /// The command is read back through the InputCommand property, while the flag comes
        /// straight from the field; both are converted back to setup enums.
        /// </summary>
        public DigitalInputSetup ExtractSetup()
        {
            return new DigitalInputSetup
            {
                ID = ID.ToUint(),
                InputCommand = SetupEnumsConverter.Convert(InputCommand.Value),
                IsEnabled = _isEnabled
            };
        }
    }
}
