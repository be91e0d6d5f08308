using System;

namespace Minoza.Model.File.Output
{
    /// <summary>
    /// The date part of the names of the files saved: the day of the save, as yyyyMMdd.
    /// </summary>
    public sealed class FileDateIncrementer : IDisposable
    {
        private bool _disposed;

        /// <summary>
        /// Gets the date part of the next name.
        /// </summary>
        internal string GetNextPart()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(nameof(FileDateIncrementer));
            }

            return DateTime.Now.ToString("yyyyMMdd");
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
