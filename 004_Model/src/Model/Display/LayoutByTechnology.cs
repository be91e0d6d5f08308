namespace Minoza.Model.Display
{
    using System;
    using System.Collections.Generic;
    using Minoza.Model.UltrasoundTechnology;

    /// <summary>This class manages the layout types for the technologies</summary>
    internal class LayoutByTechnology
    {
        /// <summary>
        /// Group-based mode reads and writes _multiLayouts, and every other mode uses
        /// _singleLayouts. The constructor fixes the keys, which are the only supported
        /// technologies.
        /// </summary>
        private readonly Dictionary<Technology, LayoutType> _singleLayouts = new Dictionary<Technology, LayoutType>();
        private readonly Dictionary<Technology, LayoutType> _multiLayouts = new Dictionary<Technology, LayoutType>();

        /// <summary>Initializes a new instance of the <see cref="LayoutByTechnology"/> class.</summary>
        internal LayoutByTechnology()
        {
            _singleLayouts[Technology.PhasedArray] = LayoutType.SinglePhasedArrayC;
            _singleLayouts[Technology.Conventional] = LayoutType.SingleConventionalC;
            _singleLayouts[Technology.Tofd] = LayoutType.SingleTofdC;

            _multiLayouts[Technology.PhasedArray] = LayoutType.MultiPhasedArrayC;
            _multiLayouts[Technology.Conventional] = LayoutType.MultiConventionalC;
            _multiLayouts[Technology.Tofd] = LayoutType.MultiTofdC;
        }

        /// <summary>Sets the layout associated with the technology</summary>
        /// <param name="type">The type of the layout</param>
        /// <param name="technology">The type of ultrasound technology</param>
        /// <param name="groupMode">The mode of display</param>
        public void SetCurrentLayout(LayoutType type, Technology technology, LayoutGroupMode groupMode)
        {
            var layouts = groupMode == LayoutGroupMode.GroupBased ? _multiLayouts : _singleLayouts;
            // Existing entries are replaced but never added. An unknown technology throws, so the
            // supported set stays the one built in the constructor.
            if (!layouts.ContainsKey(technology))
            {
                throw new NotSupportedException($"The following technology {technology} is not supported yet.");
            }

            layouts[technology] = type;
        }

        /// <summary>Gets the layout associated with the technology</summary>
        /// <param name="technology">The type of ultrasound technology</param>
        /// <param name="groupMode">The mode of display</param>
        /// <returns>The layout type of the technology</returns>
        public LayoutType GetCurrentLayout(Technology technology, LayoutGroupMode groupMode)
        {
            // Any mode other than GroupBased looks up the single-layout table.
            if (!(groupMode == LayoutGroupMode.GroupBased ? _multiLayouts : _singleLayouts).TryGetValue(technology, out var layoutType))
            {
                throw new NotSupportedException($"The following technology {technology} is not supported yet.");
            }

            return layoutType;
        }
    }
}
