/*
 * Base for volumetric cursors whose line shape comes from a computation zone and a specimen. It
 * owns the TwoDimensionalCursor and subscribes to the cursor value and the zone's change event;
 * either one calls the subclass's UpdateCursorSegments. The constructor only subscribes, so
 * subclasses build their first segments in their own constructors after this one finishes.
 */
using System;
using Minoza.Model.Layout.Axes;
using Minoza.Model.UltrasoundTechnology.TotalFocusingMethod;
using Minoza.Model.Data;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Utilities;

namespace Minoza.Model.Layout.Cursors
{
	/// <summary>
	/// Base ultrasound volumetric cursor.
	/// </summary>
	internal abstract class TfmVolumetricCursor : IDisposable
	{
        public TfmVolumetricCursor(IDisplayAxis indexAxis, IDisplayAxis depthAxis, INumericProperty<double> cursorValue, 
            IComputationZone computationZone, Specimen.IInternalSpecimen specimen, 
            CursorUsage cursorUsage, Color color, AxisType axisType)
		{
			_computationZone = computationZone;
			_specimen = specimen;
			_cursorValue = cursorValue;
            // The cursor value is passed on so that the TwoDimensionalCursor's label text can be
            // formatted from it.
            _cursor = new TwoDimensionalCursor(indexAxis.ReferenceAxis, depthAxis.ReferenceAxis, color, cursorUsage, axisType, _cursorValue);

			RegisterToEvents();
		}

		public TwoDimensionalCursor TwoDimensionalCursor
		{
			get { return _cursor; }
		}

		/// <summary>
		/// Unsubscribes before replacing the zone and value, so the handler is removed from the old
		/// zone. The main axis is kept from the existing cursor.
		/// </summary>
		public void Update(IDisplayAxis indexAxis, IDisplayAxis depthAxis, INumericProperty <double> cursorValue, IComputationZone computationZone)
		{
			UnregisterFromEvents();

			_computationZone = computationZone;
			_cursorValue = cursorValue;

            _cursor.UpdateAxis(indexAxis.ReferenceAxis, depthAxis.ReferenceAxis, _cursor.MainAxis, _cursorValue);

			UpdateCursorSegments();

			RegisterToEvents();
		}

		/// <summary>
		/// Child class must overwrite this method to indicate how the cursor should updates its segments
		/// </summary>
		protected abstract void UpdateCursorSegments();

		/// <summary>
		/// Ends the value subscription and the zone event handler.
		/// </summary>
		public void Dispose()
		{
			UnregisterFromEvents();
		}

		public void MoveCursor(double position)
		{
            _cursorValue.Value = position;
		}

		// Unregister all observers and events
		private void UnregisterFromEvents()
		{
			_disposables.Clear();
			// The new delegate has the same target and method as the one added, so it compares
			// equal and the handler is removed.
			_computationZone.ComputationZoneChanged -= new EventHandler(OnComputationZoneChanged);
		}

		// Register all observers and events
		private void RegisterToEvents()
		{
			_disposables.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_cursorValue, OnCursorChanged));
			_computationZone.ComputationZoneChanged += OnComputationZoneChanged;
		}

		private void OnCursorChanged(double newValue)
		{
			UpdateCursorSegments();
		}

		private void OnComputationZoneChanged(object sender, EventArgs args)
		{
			UpdateCursorSegments();
		}

		private readonly DisposableComposite _disposables = new DisposableComposite();
		private readonly TwoDimensionalCursor _cursor;
		private readonly Specimen.IInternalSpecimen _specimen;
		private INumericProperty<double> _cursorValue;
		private IComputationZone _computationZone;

		protected IComputationZone ComputationZone
		{
			get { return _computationZone; }
		}

		protected INumericProperty<double> CursorValue
		{
			get { return _cursorValue; }
		}
		
		protected Specimen.IInternalSpecimen Specimen
		{
			get { return _specimen; }
		}

		protected TwoDimensionalCursor Cursor
		{
			get { return _cursor; }
		}
	}
}
