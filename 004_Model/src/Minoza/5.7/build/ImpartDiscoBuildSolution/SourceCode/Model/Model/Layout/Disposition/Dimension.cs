/*
 * Describes a layout dimension: a proportion, minimum and maximum pixel limits, a multi-last-node
 * flag, and an observable pixel size. Each instance builds its own numeric property over a bounded
 * integer value. The copy constructor reuses that setup and then copies the values over.
 */
using System;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using JetBrains.Annotations;
using Minoza.Model.Tool;

namespace Minoza.Model.Layout.Disposition
{
    public class Dimension : IDimension
    {
        /// <summary>
        /// One instance is shared by every user, so changing its settable properties affects them
        /// all.
        /// </summary>
        [NotNull]
        public static Dimension Fill { get; } = new Dimension
                                                {
                                                    LayoutProportion = 1.0f
                                                };

        public float LayoutProportion { get; set; }
        public int MinimumPixels { get; set; }
        public int MaximumPixels { get; set; }
        public INumericProperty<int> RealSizePixels { get; }
        public bool IsMultiLastNode { get; set; }

        public Dimension()
        {
            IBoundedValue<int> boundedValue;
            // Builds an integer with a minimum of 0, unlimited resolution, writable and starting
            // at 0. The using scope disposes the builder handle once the value is built.
            using(BuilderUtils.CreateBoundedValueBuilder(out BoundedValueBuilder<int> builder, BaseUtil.Net.Utilities.ValueBuilderPool.Instance.NotificationLock))
            {
                boundedValue = builder.SetMinimumBoundary(0)
                                      .SetUnlimitedResolution()
                                      .SetReadOnly(false)
                                      .SetValue(0)
                                      .BuildResult();
            }

            // Wraps the bounded value in a numeric property, so RealSizePixels follows the 0
            // minimum and can report changes.
            using(BuilderUtils.CreateNumericPropertyBuilder(out NumericPropertyBuilder<int> builder, BaseUtil.Net.Utilities.PropertyBuilderPool.Instance.NotificationLock))
            {
                RealSizePixels = builder.SetSourceValue(boundedValue)
                                        .BuildResult();
            }
        }

        /// <summary>
        /// Chaining to this() creates a new RealSizePixels first, so the copy gets its own property
        /// and only the current value is copied. A null argument throws ArgumentNullException.
        /// </summary>
        public Dimension(IDimension other) : this()
        {
            if(other == null)
            {
                throw new ArgumentNullException(nameof(other));
            }

            LayoutProportion = other.LayoutProportion;
            MinimumPixels = other.MinimumPixels;
            MaximumPixels = other.MaximumPixels;
            // The value is copied into this instance's property, so later changes to either
            // dimension do not affect the other.
            RealSizePixels.Value = other.RealSizePixels.Value;
            IsMultiLastNode = other.IsMultiLastNode;
        }
    }
}
