/*
 * Draws one straight data cursor as a single segment of a TwoDimensionalCursor. The segment sits
 * at the value of a numeric data source and spans the range of the opposite axis. The class
 * subscribes to the source and to the Start and End of both axes, and any change rebuilds the
 * segment. Update swaps in new axes and a new source by dropping the old subscriptions,
 * repositioning, and then subscribing again; the orientation stays as constructed.
 */
using System;
using System.Collections.Generic;
using Minoza.Model.Layout.Axes;
using Minoza.Model.Display.Colors;
using Minoza.Model.Data;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Utilities;

namespace Minoza.Model.Layout.Cursors
{
	internal class DataCursor : IDisposable
	{
		private readonly Orientation _orientation;

		private INumericProperty<double> _cursorDataSource;
		private IAxis _sourceAxis;

		public DataCursor(IAxis horizontalAxis, IAxis verticalAxis, Orientation orientation, INumericProperty<double> cursorDataSource, IAxis sourceAxis, AxisType mainAxis)
		{
			_orientation = orientation;
			_cursorDataSource = cursorDataSource;
			_sourceAxis = sourceAxis;

            // Cursor must exist before Update, which calls UpdateAxis on it. The constructor then
            // reuses Update, so first setup and later rebinding share one path.
            Cursor = new TwoDimensionalCursor(horizontalAxis, verticalAxis, UltrasoundColors.DataCursorColor, CursorUsage.View, mainAxis);

			Update(horizontalAxis, verticalAxis, cursorDataSource, sourceAxis, mainAxis);
		}

		public TwoDimensionalCursor TwoDimensionalCursor
		{
			get { return Cursor; }
		}

		public void Dispose()
		{
			Dispose(disposing: true);
		}

		/// <summary>
		/// Unbinding first keeps handlers for the previous source and axes from firing after the
		/// switch.
		/// </summary>
		public void Update(IAxis horizontalAxis, IAxis verticalAxis, INumericProperty<double> cursorDataSource, IAxis sourceAxis, AxisType mainAxis)
		{
			UnbindConfiguration();

			_cursorDataSource = cursorDataSource;
			_sourceAxis = sourceAxis;
            Cursor.UpdateAxis(horizontalAxis, verticalAxis, mainAxis);
			UpdateDataCursorPosition();

			AddObservers();
		}

		public virtual void UnbindConfiguration()
		{
			_observers.Clear();
		}

		/// <summary>
		/// A read-only source makes Move do nothing.
		/// </summary>
		internal virtual bool IsMovable
		{
			get { return !_cursorDataSource.IsReadOnly; }
		}

		private void AddObservers()
		{
			_observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_cursorDataSource, OnCursorDataSourceChanged));
			_observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(Cursor.YAxis.Start, OnVerticalAxisChange));
			_observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(Cursor.YAxis.End, OnVerticalAxisChange));
			_observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(Cursor.XAxis.Start, OnHorizontalAxisChange));
			_observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(Cursor.XAxis.End, OnHorizontalAxisChange));
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				_observers.Dispose();
			    Cursor.Dispose();
			}
		}

		/// <summary>
		/// Compares by reference against the axis captured at the last Update.
		/// </summary>
		public bool IsSourceAxisMatch(IAxis axis)
		{
			return _sourceAxis == axis;
		}

		public void Move(double at)
		{
			if (!IsMovable) return;

			_cursorDataSource.Value = at;
		}

		/// <summary>
		/// Horizontal orientation gives a vertical line at X equal to the source value, running
		/// from the Y axis Start to its End. For example, value 5 with Y spanning 0 to 10 yields
		/// (5,0)-(5,10). Any other orientation gives a horizontal line at Y equal to the value
		/// across the X range. Swap replaces the whole dictionary with the single key 0.
		/// </summary>
		private void UpdateDataCursorPosition()
		{
			double dataSourceValue = _cursorDataSource.Value;

			bool isHorizontal = _orientation == Orientation.Horizontal;

            Cursor.SegmentsInternal.Swap(new Dictionary<int, TwoDimensionalSegment>
                                         {
                                             {
                                                 0, new TwoDimensionalSegment
		       	                                    {
		       	                                        Start = new TwoDimensionalPoint
		       	                                        {
		       	                                            X = (isHorizontal) ? dataSourceValue : Cursor.XAxis.Start.Value,
		       	                                            Y = (isHorizontal) ? Cursor.YAxis.Start.Value : dataSourceValue
		       	                                        },
		       	                                        End = new TwoDimensionalPoint
		       	                                        {
		       	                                            X = (isHorizontal) ? dataSourceValue : Cursor.XAxis.End.Value,
		       	                                            Y = (isHorizontal) ? Cursor.YAxis.End.Value : dataSourceValue
		       	                                        }
		       	                                    }
                                             }
                                         });
		}

		private void OnCursorDataSourceChanged(double dataPosition)
		{
			UpdateDataCursorPosition();
		}

		/// <summary>
		/// The axis handlers ignore the changed value and rebuild from all current axis bounds.
		/// </summary>
		private void OnVerticalAxisChange(double value)
		{
			UpdateDataCursorPosition();
		}

		private void OnHorizontalAxisChange(double value)
		{
			UpdateDataCursorPosition();
		}

		protected TwoDimensionalCursor Cursor { get; private set; }

		private readonly DisposableComposite _observers = new DisposableComposite();
	}
}
