using System;

namespace Minoza.Model.Tool
{
    /// <summary>
    /// The capabilities of a bounded value defining its minimum, maximum and resolution.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal struct BoundedValueCapabilities<T> where T : IComparable
    {
        /// <summary>
        /// Gets or sets the minimum allowed value.
        /// </summary>
        public T Minimum { get; set; }

        /// <summary>
        /// Gets or sets the maximum allowed value.
        /// </summary>
        public T Maximum { get; set; }

        /// <summary>
        /// Gets or sets the resolution of the allowed value.
        /// </summary>
        public T Resolution { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BoundedValueCapabilities&lt;T&gt;"/> struct.
        /// </summary>
        /// <param name="minimum">A value defining the minimum possible value.</param>
        /// <param name="maximum">A value defining the maximum possible value.</param>
        /// <param name="resolution">A value defining the accuracy of a value.</param>
        public BoundedValueCapabilities(T minimum, T maximum, T resolution)
            : this()
        {
            // Chaining to this() zero-initializes the struct first, which older C# compilers
            // require before auto-properties can be assigned in a struct constructor. Values are
            // stored as given, with no ordering or range checks.
            Minimum = minimum;
            Maximum = maximum;
            Resolution = resolution;
        }
    }
}
