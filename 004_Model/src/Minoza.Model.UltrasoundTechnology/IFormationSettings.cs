using BaseUtil.Net.Value.Presentation;
using Minoza.Model.UltrasoundTechnology.MultiElement;
using Minoza.Model.UltrasoundTechnology.SingleElement;
using Minoza.Model.UltrasoundTechnology.TotalFocusingMethod;

namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// The formation settings of a group: its formation type and the formations it can take.
    /// </summary>
    public interface IFormationSettings
    {
        /// <summary>
        /// Gets the compound.
        /// </summary>
        IReadOnlyValueProperty<ICompoundFormation> Compound { get; }

        /// <summary>
        /// Gets the contexts.
        /// </summary>
        IValueProperty<IContextCollection> Contexts { get; }

        /// <summary>
        /// Gets the conventional.
        /// </summary>
        IReadOnlyValueProperty<IConventionalFormation> Conventional { get; }

        /// <summary>
        /// Gets the linear.
        /// </summary>
        IReadOnlyValueProperty<ILinearFormation> Linear { get; }

        /// <summary>
        /// Gets the sectorial.
        /// </summary>
        IReadOnlyValueProperty<ISectorialFormation> Sectorial { get; }

        /// <summary>
        /// Gets the total focusing method.
        /// </summary>
        IReadOnlyValueProperty<ITotalFocusingMethodFormation> TotalFocusingMethod { get; }

        /// <summary>
        /// Gets the type.
        /// </summary>
        IChoiceProperty<FormationType> Type { get; }

        /// <summary>
        /// Gets the ultrasound formation.
        /// </summary>
        IValueProperty<IUltrasoundFormation> UltrasoundFormation { get; }

        /// <summary>
        /// Gets the custom.
        /// </summary>
        IReadOnlyValueProperty<ICustomFormation> Custom { get; }
    }
}
