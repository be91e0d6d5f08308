using System;
using System.Globalization;

namespace Minoza.Model.File.Output
{
    /// <summary>
    /// The number part of the names of the files saved: a counter incremented at each name, on three digits.
    /// </summary>
    public sealed class FileNumberIncrementer : IDisposable
    {
        private int _number;
        private bool _disposed;

        /// <summary>
        /// Gets the number part of the next name and increments the counter.
        /// </summary>
        internal string GetNextPart()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(nameof(FileNumberIncrementer));
            }

            _number++;
            return _number.ToString("000", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Releases the incrementer.
        /// </summary>
        public void Dispose()
        {
            _disposed = true;
        }
    }
}
