// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System.ComponentModel;

namespace BaseUtil.Net.Value.Presentation
{
    /// <summary>
    /// What a view needs to show a property: its colour and whether it can be used.
    /// </summary>
    public interface IReadOnlyPresenterProperty : INotifyPropertyChanged
    {
        /// <summary>
        /// The colour the property is shown with.
        /// </summary>
        Color Color { get; }

        /// <summary>
        /// Whether the property can be used now.
        /// </summary>
        bool IsAvailable { get; }

        /// <summary>
        /// Whether the property cannot be changed now.
        /// </summary>
        bool IsReadOnly { get; }
    }
}
