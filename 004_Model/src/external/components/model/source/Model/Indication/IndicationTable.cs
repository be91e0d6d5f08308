/*
 * Keeps the indications the user has recorded in two places: a dictionary keyed by identifier for
 * callers, and a list given to the selector as its available items. Both collections share one
 * notification lock. Add asks the identifier generator for the next identifier, has the factory
 * create the indication and inserts it into both collections. Remove and Clear undo this and
 * dispose the removed indications. CanAddIndication tracks whether the last generated identifier
 * still leaves room below the configured maximum, and it is recomputed after every add, clear or
 * capacity change. Screenshot requests from the factory are forwarded through ScreenShotRequested.
 */
namespace Minoza.Model.Indication
{
    using System;
    using System.Linq;

    using BaseUtil.Net.Collections;
    using BaseUtil.Net.Extensions;
    using BaseUtil.Net.Id;
    using BaseUtil.Net.Lock;
    using BaseUtil.Net.Utilities;
    using BaseUtil.Net.Value;
    using BaseUtil.Net.Value.Presentation;

    using Minoza.Model.Diagnostic;

    internal sealed class IndicationTable : IIndicationTable, IDisposable
    {
        private const int FirstId = 0;

        private readonly IIndicationFactory _factory;
        private readonly IIdGenerator<IndicationIdentifier> _idGenerator;

        private readonly LocalObservableList<Indication> _indications;

        private readonly ObservableDictionary<IndicationIdentifier, IIndication> _indicationDictionary;
        private readonly ChoiceProperty<IIndication> _selector;
        private readonly NotificationLock _notificationLock;
        private readonly ValueProperty<bool> _canAddIndication;

        /// <summary>
        /// Last identifier handed out, or FirstIndicationIdentifier when none has been;
        /// CanAddIndication is derived from it.
        /// </summary>
        private IndicationIdentifier _lastGeneratedIndicationIdentifier;
        /// <summary>
        /// Upper bound on identifiers; it starts at uint.MaxValue, and 0 means that no indication
        /// can be added.
        /// </summary>
        private uint _maximumCapacity;

        private static IndicationIdentifier FirstIndicationIdentifier
        {
            // Returns a new identifier with number FirstId each time it is read.
            get { return new IndicationIdentifier(FirstId, string.Empty, "FirstIndicationIdentifier"); } 
        }

        public IObservableReadOnlyDictionary<IndicationIdentifier, IIndication> Indications
        {
            get { return this._indicationDictionary; }
        }

        public IChoiceProperty<IIndication> IndicationSelector 
        {
            get { return this._selector; }
        }

        public IValueProperty<bool> CanAddIndication 
        { 
            get { return this._canAddIndication; }
        }

        public event EventHandler<ScreenShotEventArgs> ScreenShotRequested;

        public IndicationTable(IIndicationFactory factory)
        {
            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }

            this._factory = factory;

            // Capacity and the last identifier must be set before the can-add property is built,
            // because its starting value is computed from them.
            this._maximumCapacity = uint.MaxValue;
            this._idGenerator = InitializeIdGenerator(FirstIndicationIdentifier);
            this._lastGeneratedIndicationIdentifier = FirstIndicationIdentifier;

            this._canAddIndication = this.InitializeCanAddIndicationProperty();

            // The dictionary and list share this lock, so changes made inside one locked scope
            // cover both.
            this._notificationLock = new NotificationLock();
            this._indicationDictionary = new ObservableDictionary<IndicationIdentifier, IIndication>(this._notificationLock);
            this._indications = new LocalObservableList<Indication>(this._notificationLock);

            this.InitializeSelector(out this._selector);

            // Factory screenshot requests are relayed to this table's subscribers; Dispose
            // detaches the handler first.
            this._factory.ScreenShotEvent += this.OnScreenShotRequested;
        }

        public void Dispose()
        {
            this._factory.ScreenShotEvent -= this.OnScreenShotRequested;

            this.DisposeIndications();

            if (this._indicationDictionary != null)
            {
                this._indicationDictionary.Dispose();
            }

            if (this._selector != null)
            {
                this._selector.Dispose();
            }

            if (this._notificationLock != null)
            {
                this._notificationLock.Dispose();
            }

            this._lastGeneratedIndicationIdentifier = FirstIndicationIdentifier;

            if (this._canAddIndication != null)
            {
                this._canAddIndication.Dispose();
            }
        }

        /// <summary>
        /// Recomputes CanAddIndication at once. Existing indications are kept even when the new
        /// limit is below their identifiers.
        /// </summary>
        public void SetMaximumIdSupported(uint maximumCapacity)
        {
            this._maximumCapacity = maximumCapacity;
            this.UpdateCanAddIndication();
        }

        /// <summary>
        /// Returns null once the capacity is reached. The factory runs outside the lock; both
        /// collections are then updated inside one locked scope before the flag is recomputed.
        /// </summary>
        public IIndication Add()
        {
            if (!this._canAddIndication.Value)
            {
                return null;
            }

            var nextId = this._idGenerator.GetNext();
            this._lastGeneratedIndicationIdentifier = nextId;

            var newIndication = this._factory.Create(nextId);
            using (this._notificationLock.GetLockedScope())
            {
                this._indicationDictionary.Add(newIndication.Identifier, newIndication);
                this._indications.Add(newIndication);
            }
            this.UpdateCanAddIndication();

            return newIndication;
        }

        public bool Remove(IndicationIdentifier identifier)
        {
            // Returns false instead of throwing when InternalRemove raises
            // InvalidOperationException. Single raises it when no indication, or more than one,
            // has the identifier.
            try
            {
                this.InternalRemove(identifier);
                return true;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        /// <summary>
        /// Disposes and drops every indication, then resets the generator and the last identifier
        /// so that numbering starts again from FirstIndicationIdentifier.
        /// </summary>
        internal void Clear()
        {
            using (this._notificationLock.GetLockedScope())
            {
                this.DisposeIndications();

                this._indicationDictionary.Clear();
                this._indications.Clear();
                this._idGenerator.Reset();
                this._lastGeneratedIndicationIdentifier = FirstIndicationIdentifier;
                this.UpdateCanAddIndication();
            }
        }

        private ValueProperty<bool> InitializeCanAddIndicationProperty()
        {
            this._maximumCapacity.ThrowIfNull("_maximumCapacity");

            var canAddIndicationResultBuilder = PropertyBuilderPool.Instance.GetLocalValuePropertyBuilderInstance<bool>()
                                                          .SetValue(this.NextIdIsSupported())
                                                          .SetReadOnly(true);
            return canAddIndicationResultBuilder.BuildResult("CanAddIndication_Property");
        }

        private static IIdGenerator<IndicationIdentifier> InitializeIdGenerator(IndicationIdentifier firstIndicationIdentifier)
        {
            // Identifiers run from FirstIndicationIdentifier up to uint.MaxValue, stepped by
            // IndicationIdentifier.Increment.
            return new IdGenerator<IndicationIdentifier>(firstIndicationIdentifier, new IndicationIdentifier(uint.MaxValue), IndicationIdentifier.Increment);
        }

        private void InitializeSelector(out ChoiceProperty<IIndication> selector)
        {
            var selectorResultBuilder = PropertyBuilderPool.Instance.GetLocalChoicePropertyBuilderInstance<IIndication>()
                                                           .SetAvailableItems(this._indications);
            selector = selectorResultBuilder.BuildResult("IndicationSelector_Property");

            this._indications.Clear();
        }

        private void OnScreenShotRequested(object sender, ScreenShotEventArgs e)
        {
            if (this.ScreenShotRequested != null)
            {
                this.ScreenShotRequested(this, e);
            }
        }

        private void InternalRemove(IndicationIdentifier identifier)
        {
            using (this._notificationLock.GetLockedScope())
            {
                // The indication is looked up in the list, not the dictionary, and is disposed
                // only after it has left both collections.
                var removedIndication = this._indications.Single(i => i.Identifier == identifier);

                this._indicationDictionary.Remove(identifier);
                this._indications.Remove(removedIndication);

                removedIndication.Dispose();
            }
        }

        private void DisposeIndications()
        {
            foreach (var indication in this._indications)
            {
                indication.Dispose();
            }
        }

        /// <summary>
        /// True only when the last identifier is below maximum minus one. Example: with maximum 3,
        /// last 1 gives 1 &lt; 2, which is true; last 2 gives 2 &lt; 2, which is false. The zero
        /// check comes first because 0 - 1 would wrap around in uint arithmetic.
        /// </summary>
        private bool NextIdIsSupported()
        {
            if (this._maximumCapacity == 0)
            {
                return false;
            }
            return this._lastGeneratedIndicationIdentifier.ToUint() < this._maximumCapacity - 1;
        }

        /// <summary>
        /// Zero capacity forces false. Otherwise the flag follows NextIdIsSupported, and false is
        /// only written when the flag is currently true.
        /// </summary>
        private void UpdateCanAddIndication()
        {
            if (this._maximumCapacity == 0)
            {
                this._canAddIndication.ObservableValue.Value = false;
                return;
            }
            if (!this.NextIdIsSupported() && this._canAddIndication.Value)
            {
                this._canAddIndication.ObservableValue.Value = false;
                return;
            }
            if (this.NextIdIsSupported())
            {
                this._canAddIndication.ObservableValue.Value = true;
            }
        }
    }
}
