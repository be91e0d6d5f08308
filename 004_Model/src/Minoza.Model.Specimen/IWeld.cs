using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Specimen
{
    /// <summary>
    /// The weld of a part: its bevel, caps and heat affected zone.
    /// </summary>
    public interface IWeld
    {
        /// <summary>
        /// Gets the kind of bevel.
        /// </summary>
        IChoiceProperty<WeldType> Type { get; }

        /// <summary>
        /// Gets how the two sides relate.
        /// </summary>
        IChoiceProperty<WeldSymmetry> Symmetry { get; }

        /// <summary>
        /// Gets the template the weld follows.
        /// </summary>
        IChoiceProperty<WeldTemplateType> Template { get; }

        /// <summary>
        /// Gets the offset.
        /// </summary>
        INumericProperty<double> Offset { get; }

        /// <summary>
        /// Gets the width of the heat affected zone.
        /// </summary>
        INumericProperty<double> HazWidth { get; }

        /// <summary>
        /// Gets whether the weld has an offset.
        /// </summary>
        IValueProperty<bool> HasOffset { get; }

        /// <summary>
        /// Gets whether the weld has a root.
        /// </summary>
        IValueProperty<bool> HasRoot { get; }

        /// <summary>
        /// Gets the upper cap.
        /// </summary>
        IWeldCap UpperCap { get; }

        /// <summary>
        /// Gets the lower cap.
        /// </summary>
        IWeldCap LowerCap { get; }

        /// <summary>
        /// Gets the fill.
        /// </summary>
        IAngularWeldSection Fill { get; }

        /// <summary>
        /// Gets the hot pass.
        /// </summary>
        IAngularWeldSection HotPass { get; }

        /// <summary>
        /// Gets the land for cross penetration.
        /// </summary>
        IWeldSection LandForCrossPenetration { get; }

        /// <summary>
        /// Gets the root.
        /// </summary>
        IAngularWeldSection Root { get; }
    }
}
