namespace Minoza.Model.Position
{
    using BaseUtil.Net.Extensions;
    using BaseUtil.Net.Value;

    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Defines the <see cref="PositionLinker" />
    /// </summary>
    internal sealed class PositionLinker : IValueAccessor<double>
    {
        /// <summary>
        /// Defines the _positionsToLink
        /// </summary>
        private IReadOnlyList<Position> _positionsToLink;

        /// <summary>
        /// Defines the _settingChildren
        /// </summary>
        private bool _settingChildren;

        /// <summary>
        /// Gets the FirstPosition
        /// </summary>
        private Position FirstPosition => this._positionsToLink[0];

        /// <summary>
        /// Value of the position accessor changed
        /// </summary>
        public event EventHandler<double> ChildPositionChangedFromAnExternalSet;

        /// <summary>
        /// Gets or sets the Value
        /// </summary>
        public double Value
        {
            // Reads the first position only. Setting Value writes the same value to all positions,
            // so they agree after any set done through this linker.
            get => this.GetPositionValue();
            set => this.SetPositionValue(value);
        }

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="PositionLinker"/>.
        /// </summary>
        /// <param name="positionsToLink">The positions to link.</param>
        public PositionLinker(IReadOnlyList<Position> positionsToLink)
        {
            // Throws on a null or empty list, so FirstPosition is always valid after construction.
            this.SetPositionList(positionsToLink);
        }

        /// <summary>
        /// The SetPositionList
        /// </summary>
        /// <param name="positionsToLink">The positionsToLink<see cref="IReadOnlyList{Position}"/></param>
        public void SetPositionList(IReadOnlyList<Position> positionsToLink)
        {
            positionsToLink.ThrowIfNull(nameof(positionsToLink));

            // At least one position is required because FirstPosition indexes element 0.
            if (positionsToLink.Count < 1)
            {
                throw new ArgumentException(
                    $"{nameof(PositionLinker)} : The list given in parameter must have at least one position in it");
            }

            // The old positions are detached before the list is replaced. Passing the same list
            // again just re-subscribes without doubling handlers.
            this.UnregisterToPositions();

            this._positionsToLink = positionsToLink;

            // Swapping the list raises nothing; callers compare values themselves, as
            // PositionAccessor does.
            this.RegisterToPositions();
        }

        /// <summary>
        /// The Dispose
        /// </summary>
        public void Dispose()
        {
            // Only removes subscriptions. The positions are not disposed, and the list reference
            // is kept.
            this.UnregisterToPositions();
        }

        /// <summary>
        /// This method unregisters the registered positions.
        /// </summary>
        private void UnregisterToPositions()
        {
            // The list is null only during the first SetPositionList call from the constructor.
            if (this._positionsToLink == null)
            {
                return;
            }

            foreach (var position in this._positionsToLink)
            {
                position.PositionChanged -= this.OnChildPositionChanged;
            }
        }

        /// <summary>
        /// This method registers the position.
        /// </summary>
        private void RegisterToPositions()
        {
            foreach (var position in this._positionsToLink)
            {
                position.PositionChanged += this.OnChildPositionChanged;
            }
        }

        /// <summary>
        /// This method returns the position Value
        /// </summary>
        private double GetPositionValue()
        {
            return this.FirstPosition.Value;
        }

        /// <summary>
        /// This method sets the position Value
        /// </summary>
        /// <param name="value">Position value to set</param>
        private void SetPositionValue(double value)
        {
            // Every position is written before any notification, so each handler sees the final
            // value in all positions.
            foreach (var position in this._positionsToLink)
            {
                position.Value = value;
            }

            // Prevent to forward value
            this._settingChildren = true;

            // The flag is held only around the explicit notifications, so PositionChanged raised
            // by these calls is not forwarded as an external change.
            this.TriggerPositionNotify();

            this._settingChildren = false;
        }

        /// <summary>
        /// This method send position changed events
        /// </summary>
        private void TriggerPositionNotify()
        {
            foreach (var position in this._positionsToLink)
            {
                // Value is expected to be retrieved from EventHandler argument
                // But this value is not updated from receiver until the method has been done
                // So retrieve it from the preferred position.
                position.TriggerPositionChanged();
            }
        }

        /// <summary>
        /// This method is called from the position object to forward event
        /// </summary>
        /// <param name="sender">This sender.</param>
        /// <param name="e">The newPosition value.</param>
        private void OnChildPositionChanged(object sender, double e)
        {
            // Notifications raised from SetPositionValue are swallowed here. Only changes made
            // directly on a position reach subscribers.
            if (this._settingChildren)
            {
                // Do not forward notification when it has been done internally
                return;
            }

            // Forwards the child's value unchanged. With several linked positions, subscribers get
            // one event for each position that raises.
            this.ChildPositionChangedFromAnExternalSet?.Invoke(this, e);
        }
    }
}
