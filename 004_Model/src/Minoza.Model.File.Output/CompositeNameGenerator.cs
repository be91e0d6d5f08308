using System;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.File.Output
{
    /// <summary>
    /// Composes the names of the files saved: the prefix, then the date and the number given by the incrementers.
    /// </summary>
    public sealed class CompositeNameGenerator : ICompositeNameGenerator, IDisposable
    {
        private readonly FileDateIncrementer _dateIncrementer;
        private readonly FileNumberIncrementer _numberIncrementer;
        private readonly ValueProperty<string> _prefix;

        /// <summary>
        /// Initializes a new instance of the <see cref="CompositeNameGenerator"/> class.
        /// </summary>
        public CompositeNameGenerator(FileDateIncrementer dateIncrementer, FileNumberIncrementer numberIncrementer)
        {
            dateIncrementer.ThrowIfNull(nameof(dateIncrementer));
            numberIncrementer.ThrowIfNull(nameof(numberIncrementer));
            _dateIncrementer = dateIncrementer;
            _numberIncrementer = numberIncrementer;
            _prefix = PropertyBuilderPool.Instance.GetLocalValuePropertyBuilderInstance<string>().SetValue(string.Empty).BuildResult("SaveNamePrefix_Property");
        }

        /// <summary>
        /// Gets the prefix of the names.
        /// </summary>
        public IValueProperty<string> Prefix => _prefix;

        /// <summary>
        /// Composes the next name: prefix_date_number.
        /// </summary>
        internal string GenerateName()
        {
            return $"{_prefix.Value}_{_dateIncrementer.GetNextPart()}_{_numberIncrementer.GetNextPart()}";
        }

        /// <summary>
        /// Releases the prefix.
        /// </summary>
        public void Dispose()
        {
            _prefix.Dispose();
        }
    }
}
