/*
 * Mirrors the context collection of a group's current formation type into a local observable list
 * and a current-context property, so consumers keep one list object while the group switches
 * formations. The constructor fills both and then subscribes to the formation type. A formation
 * type change, or any change in the bound collection, runs UpdateContexts, which rebinds to the
 * collection picked by GetContexts. Dispose removes both handlers and disposes the list and
 * property created here.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Extensions;
using Minoza.Model.UltrasoundTechnology;
using BaseUtil.Net.Value.Presentation;
using FormationType = Minoza.Model.UltrasoundTechnology.FormationType;

namespace Minoza.Model.Tool
{
    /// <summary>
    /// Helper class to get wrap <see cref="IContextSelector{IContext}.Contexts"/>.
    /// </summary>
    public class ContextsWrapper : IDisposable
    {
        private readonly IGroup _group;
        private readonly ValueProperty<IContext> _currentContext;
        private readonly LocalObservableList<IContext> _contexts;
        /// <summary>
        /// The collection currently observed; null under TotalFocusingMethod or when no collection
        /// maps to the formation type.
        /// </summary>
        private IContextCollection _contextsSource;

        /// <summary>
        /// Gets the list of available contexts for the multigroup.
        /// </summary>
        public IObservableReadOnlyList<IContext> Contexts
        {
            get
            {
                return _contexts;
            }
        }

        /// <summary>
        /// Gets the current context selector.
        /// </summary>
        public IValueProperty<IContext> CurrentContext
        {
            get { return _currentContext; }
        }

        public ContextsWrapper(IGroup group)
        {
            group.ThrowIfNull("group");

            _group = group;

            _contexts = new LocalObservableList<IContext>(null);
            _currentContext = PropertiesUtils.CreateValueProperty<IContext>(null);

            // Fills the list before subscribing, so the formation type at construction is handled
            // without waiting for an event.
            UpdateContexts();

            _group.FormationSettings.Type.PropertyChanged += OnGroupFormationTypeChanged;
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            if (_group?.FormationSettings?.Type != null)
            {
                _group.FormationSettings.Type.PropertyChanged -= OnGroupFormationTypeChanged;
            }

            if (_contextsSource != null)
            {
                _contextsSource.CollectionChanged -= OnContextsSourceCollectionChanged;
            }

            _currentContext?.Dispose();
            _contexts?.Dispose();
        }

        private void UpdateContexts()
        {
            var formationType = _group.FormationSettings.Type.Value;
            // TotalFocusingMethod has no context collection, so everything is emptied and the
            // source detached.
            if (formationType == FormationType.TotalFocusingMethod)
            {
                CurrentContext.Value = null;
                _contexts.Clear();
                if (_contextsSource != null)
                {
                    _contextsSource.CollectionChanged -= OnContextsSourceCollectionChanged;
                }
                _contextsSource = null;
                return;
            }

            // Detach from the previous source before rebinding, so a source fetched again does not
            // end up with two handlers.
            if (_contextsSource != null)
            {
                _contextsSource.CollectionChanged -= OnContextsSourceCollectionChanged;
            }


            _contextsSource = GetContexts(_group, formationType);
            // When no collection maps to the formation type, the list and CurrentContext keep
            // their previous contents.
            if (_contextsSource != null)
            {
                CurrentContext.Value = _contextsSource.ContextSelector.Contexts.Value;
                // _contexts is readonly, so consumers keep the same list object while its contents
                // come from the new source.
                _contexts.Swap(_contextsSource);
                _contextsSource.CollectionChanged += OnContextsSourceCollectionChanged;
            }
        }

        /// <summary>
        /// Looks up the collection for the group's formation type at the time of the call; later
        /// changes are not tracked.
        /// </summary>
        public static IContextCollection GetContexts(IGroup group)
        {
            var formationType = group.FormationSettings.Type.Value;
            return GetContexts(group, formationType);
        }

        private static IContextCollection GetContexts(IGroup group, FormationType formationType)
        {
            switch (formationType)
            {
                case FormationType.Sectorial:
                    return group.FormationSettings.Sectorial.Value.Contexts;
                // All three VT multi-element generator types share the Linear settings' contexts.
                case FormationType.VTMultiElementGeneratorHalfMatrix:
                case FormationType.VTMultiElementGenerator:
                case FormationType.VTMultiElementGeneratorMask:
                    return group.FormationSettings.Linear.Value.Contexts;
                case FormationType.Compound:
                    return group.FormationSettings.Compound.Value.Contexts;
                case FormationType.Custom:
                    return group.FormationSettings.Custom.Value.Contexts;
                case FormationType.Conventional:
                    return group.FormationSettings.Conventional.Value.Contexts;
                // TotalFocusingMethod and any unlisted type land here and yield null.
                default:
                    return null;
            }
        }

        private void OnGroupFormationTypeChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of the Value property means the formation type changed; other
            // notifications are ignored.
            if (e.PropertyName != nameof(IValueProperty<object>.Value))
            {
                return;
            }

            UpdateContexts();
        }

        private void OnContextsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change to the bound collection resynchronizes the whole list rather than
            // applying the change incrementally.
            UpdateContexts();
        }
    }
}
