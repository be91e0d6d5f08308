/*
 * Base class for layout scans: it tracks the group a scan targets, the scan's 2D cursors, and a
 * flag that says whether the scan's group is the one currently selected. A subclass calls
 * SetTargetGroup first and then BindToConfiguration. That call computes the flag and subscribes to
 * selector changes, storing the subscription in a composite that UnbindConfiguration empties and
 * Dispose disposes. The palette helpers take amplitude and position palette ranges from the target
 * group's settings.
 */
using System;
using Minoza.Model.Layout.Axes;
using Minoza.Model.Layout.Cursors;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.Display.Palette;
using Minoza.Model.Diagnostic;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Lock;

namespace Minoza.Model.Layout.Scans
{
	internal abstract class Scan : IDisposable
	{
		#region Private fields
		
		/// <summary>
		/// Built read-only; this class changes it only through SetValue in
		/// UpdateShowCurrentGroupIndicator.
		/// </summary>
		private readonly ObservableValue<bool> _showCurrentGroupIndicator;
		private readonly ObservableValue<uint> _groupId;
		private readonly LocalObservableList<TwoDimensionalCursor> _twoDimensionalCursors;
		/// <summary>
		/// Holds the selector-change trigger added by BindToConfiguration. UnbindConfiguration
		/// empties it and Dispose disposes it.
		/// </summary>
		private readonly DisposableComposite _disposables = new DisposableComposite();

		#endregion

		#region Public properties

		public IObservableValue<bool> ShowCurrentGroupIndicator
		{
			get
			{
				return _showCurrentGroupIndicator;
			}
		}

		public IObservableReadOnlyList<ITwoDimensionalCursor> TwoDimensionalCursors
		{
			get
			{
				return _twoDimensionalCursors;
			}
		}

		public IObservableValue<uint> GroupId
		{
			get
			{
				return _groupId;
			}
		}

		/// <summary>
		/// Reads through TargetGroup with no null check, so SetTargetGroup must have set a group
		/// before this is used.
		/// </summary>
		public INumericProperty<double> SoftGain
		{
			get
			{
				return TargetGroup.AmplitudeSettings.SoftGain;
			}
		}

		public bool IsMultiGroup
		{
			get;
			set;
		}

		protected IChoiceProperty<IGroup> GroupSelector
		{
			get;
			set;
		}

		protected IInternalGroup TargetGroup
		{
			get;
			set;
		}

		#endregion

		#region Constructors

		protected Scan()
		{
			_showCurrentGroupIndicator = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>()
				.SetValue(false)
				.SetReadOnly(true)
				.BuildResult();

			_groupId = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<uint>()
				.SetValue(0)
				.SetReadOnly(false)
				.BuildResult();

			_twoDimensionalCursors = new LocalObservableList<TwoDimensionalCursor>();
		}

		#endregion

		#region Public methods

		public virtual void UnbindConfiguration()
		{
			_disposables.Clear();
		}

		public void AddTwoDimensionalCursor(TwoDimensionalCursor twoDimensionalCursor)
		{
			if (twoDimensionalCursor == null)
			{
				throw new ArgumentNullException("twoDimensionalCursor");
			}
			_twoDimensionalCursors.Add(twoDimensionalCursor);
		}

		/// <summary>
		/// The scan owns every added cursor. Each one is disposed before the list is emptied, so a
		/// cursor must not be used elsewhere after this call.
		/// </summary>
		public void ClearAndDisposeTwoDimensionalCursors()
		{
			foreach (TwoDimensionalCursor twoDimensionalCursor in _twoDimensionalCursors)
			{
				twoDimensionalCursor.Dispose();
			}
			_twoDimensionalCursors.Clear();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Managed cleanup runs only when disposing is true. Cursors go first, then the list that
		/// held them, then the observable values and the bindings.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposing)
			{
				return;
			}

			ClearAndDisposeTwoDimensionalCursors();
			_twoDimensionalCursors.Dispose();

			// Member dispose
			_showCurrentGroupIndicator.Dispose();
			_groupId?.Dispose();

			// Binding disposes
			_disposables.Dispose();
		}

		/// <summary>
		/// Both the selector and the target group must already be set through SetTargetGroup;
		/// otherwise the flag keeps its initial false and no trigger is added.
		/// </summary>
		protected virtual void BindToConfiguration()
		{
			if (GroupSelector != null && TargetGroup != null)
			{
				UpdateShowCurrentGroupIndicator();
				_disposables.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(GroupSelector, OnCurrentGroupChange));
			}
		}

		/// <summary>
		/// A null group leaves GroupId at its previous value, while the stored group and selector
		/// are still replaced.
		/// </summary>
		protected void SetTargetGroup(IInternalGroup targetGroup, IChoiceProperty<IGroup> groupSelector)
		{
			TargetGroup = targetGroup;
			GroupSelector = groupSelector;

			if (targetGroup != null)
			{
				GroupId.Value = targetGroup.ID;
			}
		}

		protected void UpdateAmplitudePaletteAxisLimits(DisplayAxisCollection displayAxes)
		{
			if (TargetGroup == null)
			{
				return;
			}

			IInternalDisplayAxis amplitudePaletteAxis;
			if (!displayAxes.InternalPaletteAxes.TryGetValue(PaletteType.TopographyAmplitude, out amplitudePaletteAxis))
			{
				return;
			}

			// RF signals are signed, so the palette spans -100 to 100 (start -100, range 200); any
			// other rectification spans 0 to 100 (start 0, range 100).
			double minimumLimit = TargetGroup.AmplitudeSettings.RectificationType.Value == RectificationType.RF ? -100.0 : 0.0;
			double range = 100.0 - minimumLimit;

			amplitudePaletteAxis.ReferenceAxis.Start.Value = minimumLimit;
			amplitudePaletteAxis.ReferenceAxis.Range.Value = range;
		}

		protected void UpdatePositionPaletteAxisLimits(DisplayAxisCollection displayAxes)
		{
			if (TargetGroup == null)
			{
				return;
			}

			IInternalDisplayAxis positionPaletteAxis;
			if (!displayAxes.InternalPaletteAxes.TryGetValue(PaletteType.TopographyPosition, out positionPaletteAxis))
			{
				return;
			}

			// Check compatibility of size between thickness and position axis
			if (TargetGroup.ThicknessSettings.ThicknessMaximum.Unit != positionPaletteAxis.ReferenceAxis.Range.Unit)
			{
				return;
			}

			// For example, a thickness minimum of 2 and maximum of 12 give start 2 and range 10.
			double thiknessMin = TargetGroup.ThicknessSettings.ThicknessMinimum.Value;
			double thickenessMax = TargetGroup.ThicknessSettings.ThicknessMaximum.Value;

			positionPaletteAxis.ReferenceAxis.Start.Value = thiknessMin;
			positionPaletteAxis.ReferenceAxis.Range.Value = thickenessMax - thiknessMin;
		}
		#endregion

		#region Private Methods

		private bool GetShowCurrentGroupIndicator()
		{
			// True only in multi-group mode when the selected group's ID equals this scan's target
			// ID. The caller's null checks guard the selector and target group, but not the
			// selected value.
			return IsMultiGroup && GroupSelector.Value.ID == TargetGroup.ID;
		}

		private void OnCurrentGroupChange(IGroup group)
		{
			UpdateShowCurrentGroupIndicator();
		}

		private void UpdateShowCurrentGroupIndicator()
		{
			_showCurrentGroupIndicator.SetValue(GetShowCurrentGroupIndicator());
		}
		#endregion
	}
}
