/*
 * Data cursor on a scan or index axis whose visibility follows the inspection's state. It listens
 * to the state machine, to the configured encoders collection and to the Value of the current scan
 * encoder, and each change recomputes Cursor.IsVisible. The cursor can be moved only in the
 * EditCursor state. UnbindConfiguration and Dispose detach all three handlers.
 */
namespace Minoza.Model.Layout.Cursors
{
    using System;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using BaseUtil.Net.Data;
    using BaseUtil.Net.Value.Presentation;
    using Model.Data;
    using Axes;
    using Inspection;
    using Inspection.Encoder;

    internal class PatchDataCursor : DataCursor
    {
        /// <summary>
        /// Set by Update; the encoder and visibility logic read it afterwards.
        /// </summary>
        private IInspection _inspection;

        private readonly IStateMachine _stateMachine;

        /// <summary>
        /// The encoder configured for the scan axis, or null when there is none; its Value decides
        /// whether a scan cursor is time-based.
        /// </summary>
        private IChoiceProperty<EncoderIdentifier> _currentScanConfiguredEncoder;

        /// <summary>
        /// Adds the EditCursor state requirement on top of the base rule.
        /// </summary>
        internal override bool IsMovable => base.IsMovable && _stateMachine.CurrentState == State.EditCursor;

        public PatchDataCursor(IAxis horizontalAxis,
            IAxis verticalAxis,
            IInspection inspection,
            IStateMachine stateMachine,
            Orientation orientation,
            INumericProperty<double> cursorDataSource,
            IAxis sourceAxis,
            AxisType mainAxis)
            : base (horizontalAxis, verticalAxis, orientation, cursorDataSource, sourceAxis, mainAxis)
        {
            // Checked before Update, because Update subscribes to the state machine and reads its
            // state.
            _stateMachine = stateMachine ?? throw new ArgumentNullException(nameof(stateMachine));
            Update(horizontalAxis, verticalAxis, inspection, cursorDataSource, sourceAxis, mainAxis);
        }

        /// <summary>
        /// Validates its inputs, rebinds the base cursor, resolves the scan encoder, sets
        /// visibility and then subscribes to the collection and state events.
        /// </summary>
        public void Update(IAxis horizontalAxis,
            IAxis verticalAxis,
            IInspection inspection,
            INumericProperty<double> cursorDataSource,
            IAxis sourceAxis,
            AxisType mainAxis)
        {
            if (inspection == null)
            {
                throw new ArgumentNullException(nameof(inspection));
            }

            // Only the Scan and Index axes are accepted; any other axis throws.
            if (!IsPatchAxis(mainAxis))
            {
                throw new ArgumentException("Axis must be a patch axis.", nameof(mainAxis));
            }

            Update(horizontalAxis, verticalAxis, cursorDataSource, sourceAxis, mainAxis);
            _inspection = inspection;
            UpdateScanConfiguredEncoder();
            UpdateDataCursorVisibility();
            _inspection.ConfiguredEncoders.CollectionChanged += OnConfiguredEncodersCollectionChanged;
            _stateMachine.StateChanged += OnStateMachineStateChanged;
        }

        public override void UnbindConfiguration() 
        {
            InternalUnbindConfiguration();
            base.UnbindConfiguration();
        }

        /// <summary>
        /// Each detach is guarded so the method works before any binding and when it runs both from
        /// UnbindConfiguration and from Dispose.
        /// </summary>
        private void InternalUnbindConfiguration()
        {
            if (_stateMachine != null)
            {
                _stateMachine.StateChanged -= OnStateMachineStateChanged;
            }

            if (_inspection?.ConfiguredEncoders != null)
            {
                _inspection.ConfiguredEncoders.CollectionChanged -= OnConfiguredEncodersCollectionChanged;
            }

            if (_currentScanConfiguredEncoder != null)
            {
                _currentScanConfiguredEncoder.PropertyChanged -= OnCurrentEncoderIdPropertyChanged;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                InternalUnbindConfiguration();
            }

            base.Dispose(disposing);
        }

        private bool IsPatchAxis(AxisType mainAxis)
        {
            return mainAxis == AxisType.Scan || mainAxis == AxisType.Index;
        }

        private void OnConfiguredEncodersCollectionChanged(object sender,
            NotifyCollectionChangedEventArgs e)
        {
            UpdateScanConfiguredEncoder();
            UpdateDataCursorVisibility();
        }

        private void UpdateScanConfiguredEncoder()
        {
            // The old encoder is detached first, so only the current scan encoder drives
            // visibility.
            if (_currentScanConfiguredEncoder != null)
            {
                _currentScanConfiguredEncoder.PropertyChanged -= OnCurrentEncoderIdPropertyChanged;
            }

            _currentScanConfiguredEncoder = null;
            // When there is no Scan entry, TryGetValue leaves the field null and IsEncoderTime
            // returns false.
            if (_inspection.ConfiguredEncoders.TryGetValue(EncoderAxis.Scan, out _currentScanConfiguredEncoder))
            {
                _currentScanConfiguredEncoder.PropertyChanged += OnCurrentEncoderIdPropertyChanged;
            }
        }

        private void OnCurrentEncoderIdPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The property name is matched against Value ignoring case; changes to any other
            // property are ignored.
            if (String.Compare(e.PropertyName, nameof(IValueProperty<EncoderIdentifier>.Value), StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                return;
            }

            UpdateDataCursorVisibility();
        }

        private void OnStateMachineStateChanged()
        {
            UpdateDataCursorVisibility();
        }

        private void UpdateDataCursorVisibility()
        {
            var visible = GetVisibleState();
            Cursor.IsVisible.Value = visible;
        }

        private bool GetVisibleState()
        {
            if (_stateMachine.CurrentState == State.NoInspection)
            {
                if (Cursor.MainAxis == AxisType.Scan && IsEncoderTime())
                {
                    return false;
                }

                if (Cursor.MainAxis == AxisType.Index && _inspection.Type.Value == InspectionType.Line)
                {
                    return false;
                }
            }

            return true;
        }

        private bool IsEncoderTime()
        {
            if (_currentScanConfiguredEncoder == null)
            {
                return false;
            }

            return _currentScanConfiguredEncoder.Value == EncoderIdentifier.Time;
        }
    }
}
