// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;

namespace Minoza.BusinessCore.DigitalInput
{
    /// <summary>
    /// Keeps the command of a digital input and runs it when the input triggers.
    /// </summary>
    public sealed class DigitalInputConfig : IDigitalInputConfig, IDisposable
    {
        private readonly ObservableValue<IDigitalInputCommand> _command;

        /// <summary>
        /// Creates the input number <paramref name="id"/> without command.
        /// </summary>
        public DigitalInputConfig(uint id)
        {
            ID = id;
            _command = new ObservableValueBuilder<IDigitalInputCommand>(nameof(DigitalInputConfig))
                .SetValue((IDigitalInputCommand)null)
                .BuildResult(nameof(Command));
        }

        /// <inheritdoc/>
        public uint ID { get; }

        /// <inheritdoc/>
        public IObservableValue<IDigitalInputCommand> Command => _command;

        /// <summary>
        /// Triggers the input: runs its command, if any.
        /// </summary>
        public void Trigger()
        {
            _command.Value?.Execute();
        }

        /// <summary>
        /// Releases the value.
        /// </summary>
        public void Dispose()
        {
            _command.Dispose();
        }
    }
}
