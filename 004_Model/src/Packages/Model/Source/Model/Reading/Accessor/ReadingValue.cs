using System;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Reading.Accessor
{
    /// <summary>
    /// A struct that gives details of how a reading will be presented.
    /// </summary>
    public struct ReadingValue
    {
        /// <summary>
        /// Gets the reading value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public Double Value { get; set; }

        /// <summary>
        /// Gets the display status.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        public ReadingStatus Status { get; set; }

        /// <summary>
        /// Gets the reading display element background color.
        /// </summary>
        /// <value>
        /// The color of the background.
        /// </value>
        public Color BackgroundColor { get; set; }
    }
}
