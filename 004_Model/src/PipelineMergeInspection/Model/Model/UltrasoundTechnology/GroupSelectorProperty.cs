/*
 * Exposes a GroupSelector to upper layers as an IChoiceProperty<IGroup>. The constructor builds a
 * ChoiceProperty from the pooled builder with the selector as its source value, then wraps that
 * property in a NullCoercedChoicePropertyDecorator. Value, availability, colour, unit and the
 * navigation calls all go through the decorator. Property changes raised by the decorator are
 * re-raised with this object as sender. ForceRaiseChanged alone bypasses the decorator and calls
 * the raw selector.
 */
using BaseUtil.Net;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value.Presentation;

// ReSharper disable once CheckNamespace
namespace Minoza.Model.UltrasoundTechnology
{
    using System.ComponentModel;
    using BaseUtil.Net.Collections;
    using BaseUtil.Net.Unit;
    using BaseUtil.Net.Value;

    using Minoza.Model.Tool.Property;

    /// <summary>
    /// Adapts the <see cref="IGroup"/>-based selector to <see cref="UltrasoundTechnology.IGroup"/> used by the model (and upper layers).
    /// </summary>
    /// <seealso cref="IChoiceProperty{IGroup}" />
    internal sealed class GroupSelectorProperty : IChoiceProperty<IGroup>
    {
        //--------------------------------------------------------------------------------
        #region Members

        private readonly GroupSelector _groupSelectorValue;
        /// <summary>
        /// Despite its name, this is the decorator, not the raw selector. Every public read, write
        /// and navigation call passes through it, so any coercion it applies reaches callers.
        /// </summary>
        private readonly NullCoercedChoicePropertyDecorator<IGroup> _groupSelector;
        /// <summary>
        /// The built property behind the decorator. It is kept for DebugInformation access and for
        /// disposal.
        /// </summary>
        private readonly ChoiceProperty<IGroup> _groupSelectorProperty;

        #endregion Members

        #region Properties

        /// <nodoc />
        // ReSharper disable once MemberCanBePrivate.Global
        public IObservableReadOnlyList<IGroup> AvailableValues => _groupSelector.AvailableValues;

        /// <nodoc />
        public BaseUtil.Net.Value.Presentation.Color Color => _groupSelector.Color;

        /// <nodoc />
        public bool IsAvailable => _groupSelector.IsAvailable;

        /// <nodoc />
        // ReSharper disable once MemberCanBePrivate.Global
        public bool IsEmpty => _groupSelector.IsEmpty;

        // ReSharper disable once UnusedMember.Global
        /// <nodoc />
        public bool IsNull => _groupSelector == null;

        /// <nodoc />
        // ReSharper disable once MemberCanBePrivate.Global
        public bool IsReadOnly => _groupSelector.IsReadOnly;

        /// <nodoc />
        // ReSharper disable once MemberCanBePrivate.Global
        public UnitType Unit => _groupSelector.Unit;

        /// <nodoc />
        // ReSharper disable once UnusedMember.Global
        public IGroup Value
        {
            get => _groupSelector.Value;
            set => _groupSelector.Value = value;
        }

        #endregion Properties

        #region IPresenterProperty

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        /// DebugInformation
        public DebugInformation DebugInformation
        {
            // DebugInformation is reached through a cast to the interface, so the interface's
            // member is used rather than any class member of the same name.
            get => ((IChoiceProperty<IGroup>)_groupSelectorProperty).DebugInformation;
            set => ((IChoiceProperty<IGroup>)_groupSelectorProperty).DebugInformation = value;
        }

        #endregion

        #region Events

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Events

        //--------------------------------------------------------------------------------
        #region Public

        /// <inheritdoc />
        public GroupSelectorProperty(GroupSelector groupSelector)
        {
            groupSelector.ThrowIfNull(nameof(groupSelector));
            _groupSelectorValue = groupSelector;

            // The builder is given the raw selector as its source value. The resulting property is
            // named "GroupSelector_Property".
            _groupSelectorProperty = PropertyBuilderPool.Instance.GetChoicePropertyBuilderInstance<IGroup>(null, ".ctor").
                SetSourceValue(_groupSelectorValue).BuildResult("GroupSelector_Property");
            _groupSelectorProperty.UpdateDebugInformation(GetType().FullName, ".ctor");
            _groupSelector = new NullCoercedChoicePropertyDecorator<IGroup>(_groupSelectorProperty);
            // Subscribed once, here. OnInnerSelectorPropertyChanged forwards every change with
            // this object as sender and the same event arguments.
            _groupSelector.PropertyChanged += OnInnerSelectorPropertyChanged;
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Only the built property is disposed here. The GroupSelector passed to the
            // constructor is not disposed, so its owner keeps that duty.
            _groupSelectorProperty?.Dispose();
        }

        /// <nodoc />
        public void SelectFirst()
        {
            // Navigation goes through the decorator, not directly to the raw selector.
            _groupSelector.SelectFirst();
        }

        /// <nodoc />
        public void SelectLast()
        {
            _groupSelector.SelectLast();
        }

        /// <nodoc />
        public void SelectNext()
        {
            _groupSelector.SelectNext();
        }

        /// <nodoc />
        public void SelectPrevious()
        {
            _groupSelector.SelectPrevious();
        }

        /// <nodoc />
        public void ForceRaiseChanged()
        {
            // Calls the raw selector directly. It raises the Value change inside the selector's
            // stop/start scope even when the selection has not changed.
            _groupSelectorValue.ForceRaiseChanged();
        }

        #endregion Public

        //--------------------------------------------------------------------------------
        #region Private

        private void OnInnerSelectorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

        #endregion Private
    }
}
