using System;
using System.Collections.Generic;
using Minoza.Model.Layout.Axes;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology.Zoom;
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Layout.Scans
{
   /// <summary>
   /// <see cref="IMultiAxisZoom"/> implementation allowing to synchronize horizontal and vertical <see cref="IDisplayAxis"/> zoom controls.
   /// </summary>
   internal sealed class MultiAxisZoom : IMultiAxisZoom
   {
      #region MappableAxis inner class

      /// <summary>
      /// Stores the display axis zoom information for a specific orientation on which it has been mapped.
      /// </summary>
      /// <remarks>
      /// <para/>
      /// > The linked axis observers are not thread-safe by themselves as they are added and removed
      /// upon UI actions, always the enitre callback chain are executed by the same thread.
      /// </remarks>
      private sealed class MappableAxis : IDisposable
      {
         #region Properties declaration

         /// <summary>
         /// The linked axis observers.
         /// </summary>
         private readonly DisposableComposite _linkedAxisObservers;

         /// <summary>
         /// Corresponds to the _zoomFactorProperty updated value.
         /// </summary>
         private readonly BoundedValue<double> _zoomFactorValue;

         /// <summary>
         /// Corresponds to the _panFactorProperty updated value.
         /// </summary>
         private readonly BoundedValue<double> _panFactorValue;

         /// <summary>
         /// The horiontal axis zoom factor property.
         /// </summary>
         private readonly NumericProperty<double> _zoomFactorProperty;

         /// <summary>
         /// The horizontal axis pan factor property.
         /// </summary>
         private readonly NumericProperty<double> _panFactorProperty;

         /// <summary>
         /// Whether the axis is zoomable or not.
         /// </summary>
         private readonly ObservableValue<bool> _isAxisZoomableValue;

         /// <summary>
         /// The is axis zoomable property.
         /// </summary>
         private readonly ValueProperty<bool> _isAxisZoomableProperty;

         /// <summary>
         /// The axis direction value.
         /// </summary>
         private readonly ObservableValue<Direction> _directionValue;

         /// <summary>
         /// The axis direction value presenter property.
         /// </summary>
         private readonly ValueProperty<Direction> _directionProperty;

         /// <summary>
         /// The mapped axis id.
         /// </summary>
         private ZoomPanIdentifier? _identifier;

         /// <summary>
         /// Gets the axis zoom properties.
         /// </summary>
         public IAxisZoom RefereceAxisZoom { get; private set; }

         /// <summary>
         /// The <see cref="IMultiAxisZoom.HorizontalZoomFactor"/>.
         /// </summary>
         public INumericProperty<double> ZoomFactor => _zoomFactorProperty;

         /// <summary>
         /// The <see cref="IMultiAxisZoom.HorizontalPanFactor"/>.
         /// </summary>
         public INumericProperty<double> PanFactor => _panFactorProperty;

         /// <summary>
         /// The <see cref="IMultiAxisZoom.IsHorizontalAxisZoomable"/>.
         /// </summary>
         public IValueProperty<bool> IsAxisZoomable => _isAxisZoomableProperty;

         /// <summary>
         /// The <see cref="IMultiAxisZoom.HorizontalAxisDirection"/>.
         /// </summary>
         public IValueProperty<Direction> Direction => _directionProperty;

         /// <summary>
         /// Mapped means a reference axis zoom is held. MapAxis sets it, and UnMap clears it
         /// together with the identifier.
         /// </summary>
         internal bool IsMapped => RefereceAxisZoom != null;

         /// <summary>
         /// The zoom factor cache used to update the observers.
         /// </summary>
         private double _zoomFactor = 1D;

         /// <summary>
         /// The pan factor cache used to update the observers.
         /// </summary>
         private double _panFactor = 0.5D;

         #endregion

         #region Constructors

         /// <summary>
         /// Creates an instance of <see cref="MappableAxis"/>.
         /// </summary>
         /// <param name="defaultDirection">The axis default direction.</param>
         public MappableAxis(Direction defaultDirection)
         {
            _linkedAxisObservers = new DisposableComposite();

            // The getter reads the _zoomFactor cache through the lambda, so the value changes only
            // when UpdateZoomFactor writes the cache and notifies. The boundary is 1 to 10 * 1000
            // = 10000, and the starting cache of 1 sits on the lower bound.
            _zoomFactorValue = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>( )
                                               .SetValue( () => _zoomFactor )
                                               .SetFullBoundary( 1D, 10F * 1000F )
                                               .SetUnitType( UnitType.None )
                                               .SetReadOnly( true )
                                               .BuildResult( "ZoomFactor_Value" );

            _zoomFactorProperty = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>( )
                                                     .SetSourceValue( _zoomFactorValue )
                                                     .SetReadonly( true )
                                                     .BuildResult("ZoomFactor");

            // The pan factor is bounded to 0..1. It is read from the _panFactor cache the same
            // way, starting at 0.5.
            _panFactorValue = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>( )
                                                 .SetValue( () => _panFactor )
                                              .SetFullBoundary( 0F, 1D)
                                              .SetUnitType( UnitType.None )
                                              .SetReadOnly( true )
                                              .BuildResult( "PanFactor_Value" );

            _panFactorProperty = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>( )
                                                    .SetSourceValue( _panFactorValue )
                                                    .SetReadonly( true )
                                                    .BuildResult("PanFactor");

            _isAxisZoomableProperty = PropertiesUtils.CreateValueProperty( false, true, out _isAxisZoomableValue );

            _directionProperty = PropertiesUtils.CreateValueProperty( defaultDirection,
                                                                      true,
                                                                      out _directionValue );
         }

         #endregion

         #region Methods

         /// <summary>
         /// Gets the axis zoom and pan identifier.
         /// </summary>
         /// <returns>The zoom and pan identifier.</returns>
         public ZoomPanIdentifier GetIdentifier( )
         {
            // Only a mapped axis has an identifier. Callers must check mapping, or the zoomable
            // state (which implies mapping), before calling this.
            if ( !_identifier.HasValue )
            {
               throw new InvalidOperationException( "Cannot get unmapped identifier" );
            }

            return _identifier.Value;
         }

         /// <summary>
         /// Sets the corresponding zoom factor properties values.
         /// </summary>
         /// <param name="identifier">The zoom and pan identifier.</param>
         /// <param name="axisZoom">The axis zoom to be linked to this one.</param>
         /// <param name="direction">The axis direction.</param>
         public void MapAxis( ZoomPanIdentifier identifier, IAxisZoom axisZoom, Direction direction )
         {
            // Mapping an orientation that is already mapped throws NotSupportedException. The
            // previous axis must be unlinked first.
            EnsureUnmapped();

            _identifier = identifier;

            // The reference must be set before UpdateZoomableStatus, because IsZoomable reads it.
            // Otherwise the axis would stay non-zoomable and read-only.
            RefereceAxisZoom = axisZoom;

            // Initial values are copied directly because the observers are added only afterwards.
            SynchronizeValues( axisZoom, direction );

            UpdateZoomableStatus();

            // Observe changes of the linked axis
            AddObservers( axisZoom );
         }

         /// <summary>
         /// Calling this again is harmless. The cached zoom, pan and direction keep their last
         /// values and are not reset to the defaults. Only the zoomable state drops to false.
         /// </summary>
         public void UnMap( )
         {
            _identifier = null;
            RefereceAxisZoom = null;

            // Removes the three observers added by AddObservers, so changes of the former axis
            // zoom stop being forwarded here.
            _linkedAxisObservers.Clear();

            // With no reference left, this sets the axis to non-zoomable and its factors to
            // read-only.
            UpdateZoomableStatus();
         }

         public void Dispose()
         {
            // Unmapping first drops the observers, so no change handler can notify values that are
            // disposed just below.
            UnMap();

            _zoomFactorProperty.Dispose();
            _panFactorProperty.Dispose();
            _isAxisZoomableProperty.Dispose();
            _directionProperty.Dispose();

            _zoomFactorValue?.Dispose();
            _panFactorValue?.Dispose();

            _isAxisZoomableValue?.Dispose();
            _directionValue?.Dispose();

            _linkedAxisObservers.Dispose();
         }

         private void UpdateZoomFactor( double zoomFactor )
         {
            _zoomFactor = zoomFactor;
            // The bounded value reads the cache lazily, so the cache must be written before the
            // notification.
            _zoomFactorValue.NotifyValuePropertyChanged( );
         }

         private void UpdatePanFactor( double panFactor )
         {
            _panFactor = panFactor;
            _panFactorValue.NotifyValuePropertyChanged( );
         }

         private void UpdateAxisDirection( Direction direction )
         {
            // Unlike zoom and pan, the direction is not observed afterwards. It keeps the value
            // given at mapping time.
            _directionValue.SetValue( direction );
         }

         private void HandleAxisZoomFactorChange( double zoomFactor )
         {
            UpdateZoomFactor( zoomFactor );
         }

         private void HandleAxisPanFactorChange( double panFactor )
         {
            UpdatePanFactor( panFactor );
         }

         /// <summary>
         /// The new value is ignored. The state is recomputed from the reference axis so that an
         /// unmapped axis always reports false.
         /// </summary>
         private void HandleAxisIsZoomableChange( bool unused )
         {
            UpdateZoomableStatus();
         }

         private void AddObservers( IAxisZoom axisZoom )
         {
            _linkedAxisObservers.Add( PropertyChangeActionTriggerFactory.CreateValueActionTrigger(
                                          axisZoom.ZoomFactor,
                                          HandleAxisZoomFactorChange ) );

            _linkedAxisObservers.Add( PropertyChangeActionTriggerFactory.CreateValueActionTrigger(
                                          axisZoom.PanFactor,
                                          HandleAxisPanFactorChange ) );

            _linkedAxisObservers.Add( PropertyChangeActionTriggerFactory.CreateValueActionTrigger(
                                          axisZoom.IsZoomable,
                                          HandleAxisIsZoomableChange ) );
         }

         /// <summary>
         /// Checks the reference rather than the identifier. Both are set and cleared together in
         /// MapAxis and UnMap.
         /// </summary>
         private void EnsureUnmapped()
         {
            if ( RefereceAxisZoom != null )
            {
               throw new NotSupportedException( "Cannot map twice the same orientation." );
            }
         }

         private bool IsZoomable()
         {
            if ( RefereceAxisZoom == null )
            {
               return false;
            }

            // The value is read live from the reference axis, not from a cache.
            return RefereceAxisZoom.IsZoomable.Value;
         }

         private void UpdateZoomableStatus()
         {
            bool isZoomable = IsZoomable();

            SetZoomableState( isZoomable );
         }

         /// <summary>
         /// The zoom and pan values are writable only while the axis is zoomable. An unmapped or
         /// non-zoomable axis always exposes read-only factors.
         /// </summary>
         private void SetZoomableState( bool isZoomable )
         {
            _isAxisZoomableValue.SetValue( isZoomable );

            bool isReadOnly = !isZoomable;
            _zoomFactorValue.IsReadOnly = isReadOnly;
            _panFactorValue.IsReadOnly = isReadOnly;
         }

         /// <summary>
         /// The direction comes from the caller, not from the axis zoom.
         /// </summary>
         private void SynchronizeValues(IAxisZoom axisZoom, Direction direction)
         {
            UpdateZoomFactor( axisZoom.ZoomFactor.Value );
            UpdatePanFactor( axisZoom.PanFactor.Value );
            UpdateAxisDirection( direction );
         }

         #endregion
      }

      #endregion

      #region Properties declaration

      /// <summary>
      /// The zooming mode enabled property.
      /// </summary>
      private readonly ValueProperty<bool> _isZoomingModeEnabledProperty;

      /// <summary>
      /// The horizontal axis state.
      /// </summary>
      private readonly MappableAxis _horizontalAxis;

      /// <summary>
      /// The vertical axis state.
      /// </summary>
      private readonly MappableAxis _verticalAxis;

      /// <summary>
      /// The reset zoom/pan command.
      /// </summary>
      private readonly IZoomCommand _zoomCommand;

      /// <summary>
      /// <see cref="IMultiAxisZoom.IsZoomingModeEnabled"/>.
      /// </summary>
      public IValueProperty<bool> IsZoomingModeEnabled
      {
         get
         {
            return _isZoomingModeEnabledProperty;
         }
      }

      /// <summary>
      /// <see cref="IMultiAxisZoom.HorizontalZoomFactor"/>.
      /// </summary>
      public INumericProperty<double> HorizontalZoomFactor
      {
         get
         {
            return _horizontalAxis.ZoomFactor;
         }
      }

      /// <summary>
      /// <see cref="IMultiAxisZoom.HorizontalPanFactor"/>.
      /// </summary>
      public INumericProperty<double> HorizontalPanFactor
      {
         get
         {
            return _horizontalAxis.PanFactor;
         }
      }

      /// <summary>
      /// <see cref="IMultiAxisZoom.IsHorizontalAxisZoomable"/>.
      /// </summary>
      public IValueProperty<bool> IsHorizontalAxisZoomable
      {
         get
         {
            return _horizontalAxis.IsAxisZoomable;
         }
      }

      /// <summary>
      /// <see cref="IMultiAxisZoom.HorizontalAxisDirection"/>.
      /// </summary>
      public IValueProperty<Direction> HorizontalAxisDirection
      {
         get
         {
            return _horizontalAxis.Direction;
         }
      }

      /// <summary>
      /// <see cref="IMultiAxisZoom.VerticalZoomFactor"/>.
      /// </summary>
      public INumericProperty<double> VerticalZoomFactor
      {
         get
         {
            return _verticalAxis.ZoomFactor;
         }
      }

      /// <summary>
      /// <see cref="IMultiAxisZoom.VerticalPanFactor"/>.
      /// </summary>
      public INumericProperty<double> VerticalPanFactor
      {
         get
         {
            return _verticalAxis.PanFactor;
         }
      }

      /// <summary>
      /// <see cref="IMultiAxisZoom.IsVerticalAxisZoomable"/>.
      /// </summary>
      public IValueProperty<bool> IsVerticalAxisZoomable
      {
         get
         {
            return _verticalAxis.IsAxisZoomable;
         }
      }

      /// <summary>
      /// <see cref="IMultiAxisZoom.VerticalAxisDirection"/>.
      /// </summary>
      public IValueProperty<Direction> VerticalAxisDirection
      {
         get
         {
            return _verticalAxis.Direction;
         }
      }

      /// <summary>
      /// Whether axes are both unmapped or not.
      /// </summary>
      public bool IsEmpty
      {
         get
         {
            return !_horizontalAxis.IsMapped && !_verticalAxis.IsMapped;
         }
      }

      /// <summary>
      /// Whether the horizontal axis is mapped or not.
      /// </summary>
      public bool IsHorizontalMapped
      {
         get
         {
            return _horizontalAxis.IsMapped;
         }
      }

      /// <summary>
      /// Whether the vertical axis is mapped or not.
      /// </summary>
      public bool IsVerticalMapped
      {
         get
         {
            return _verticalAxis.IsMapped;
         }
      }

      #endregion

      #region Constructors

      /// <summary>
      /// Creates an instance of <see cref="MultiAxisZoom"/>.
      /// </summary>
      /// <param name="zoomCommand">The command used to zoom and pan.</param>
      /// <exception cref="ArgumentNullException">If argument <paramref name="zoomCommand"/> is null.</exception>
      public MultiAxisZoom(IZoomCommand zoomCommand)
      {
         // Throws ArgumentNullException when the command is null.
         zoomCommand.ThrowIfNull( "zoomCommand" );

         _zoomCommand = zoomCommand;
         _isZoomingModeEnabledProperty = PropertiesUtils.CreateValueProperty( false );
         
         // These are the default directions until an axis is mapped: horizontal Forward, vertical
         // Backward. Unmapping does not restore them.
         _horizontalAxis = new MappableAxis( Direction.Forward );
         _verticalAxis = new MappableAxis( Direction.Backward );
      }

      #endregion

      #region Methods

      /// <summary>
      ///    Links a <see cref="IDisplayAxis"/> to this object.
      /// </summary>
      /// <param name="groupId">
      ///    The ID for the group
      /// </param>
      /// <param name="displayAxis">
      ///    An <see cref="IDisplayAxis"/> object.
      /// </param>
      public void LinkAxis( uint groupId, IDisplayAxis displayAxis )
      {
         // Any orientation other than Horizontal is treated as vertical.
         Orientation orientation = displayAxis.Orientation.Value;

         // The identifier combines the group id with the type of the display axis' reference axis.
         var identifier = ZoomPanIdentifier.Create( groupId, displayAxis.ReferenceAxis.Type );

         // Throws NotSupportedException if this orientation is already linked.
         if ( orientation == Orientation.Horizontal )
         {
            _horizontalAxis.MapAxis( identifier, displayAxis.Zoom, displayAxis.Direction.Value );
         }
         else
         {
            _verticalAxis.MapAxis( identifier, displayAxis.Zoom, displayAxis.Direction.Value );
         }
      }

      /// <summary>
      ///    Unlinks a <see cref="IDisplayAxis"/> from this object.
      /// </summary>
      /// <param name="displayAxis">
      ///    The <see cref="IDisplayAxis"/> to unlink.
      /// </param>
      public void UnlinkAxis( IDisplayAxis displayAxis )
      {
         // Only the orientation is used, so whichever axis is mapped to that orientation is
         // unmapped, even if it was linked from a different display axis.
         if ( displayAxis.Orientation.Value == Orientation.Horizontal )
         {
            _horizontalAxis.UnMap();
         }
         else
         {
            _verticalAxis.UnMap();
         }
      }

      /// <summary>
      ///    Unlinks any <see cref="IDisplayAxis"/> from this object.
      /// </summary>
      public void UnlinkAll()
      {
         _horizontalAxis.UnMap( );
         _verticalAxis.UnMap( );
      }

      /// <summary>
      /// Values for a non-zoomable or unmapped axis are silently ignored. The local factors are not
      /// written here; they update through the observers when the reference axis zoom changes.
      /// </summary>
      public void SetAll( double horizontalZoomFactor, double horizontalPanFactor, double verticalZoomFactor, double verticalPanFactor )
      {
         // A zoomable state implies a non-null reference, because IsZoomable returns false without
         // one.
         if ( _horizontalAxis.IsAxisZoomable.Value )
         {
            _horizontalAxis.RefereceAxisZoom.SetZoomPan( horizontalZoomFactor, horizontalPanFactor );
         }

         if ( _verticalAxis.IsAxisZoomable.Value )
         {
            _verticalAxis.RefereceAxisZoom.SetZoomPan( verticalZoomFactor, verticalPanFactor );
         }
      }

      /// <summary>
      /// Resets zoom and pan through the command, for the zoomable axes only.
      /// </summary>
      public void ResetAll()
      {
         var zoomPanIdentifiers = new List<ZoomPanIdentifier>( 2 );

         // Guarding on zoomable state keeps GetIdentifier from throwing, since only mapped axes
         // can be zoomable.
         if ( _horizontalAxis.IsAxisZoomable.Value )
         {
            ZoomPanIdentifier id = _horizontalAxis.GetIdentifier();
            zoomPanIdentifiers.Add( id );
         }

         if ( _verticalAxis.IsAxisZoomable.Value )
         {
            ZoomPanIdentifier id = _verticalAxis.GetIdentifier();
            zoomPanIdentifiers.Add( id );
         }

         // The list may be empty when neither axis is zoomable. The command is still called with
         // it.
         _zoomCommand.ResetMultipleZoomAndPan( zoomPanIdentifiers );
      }

      public void Dispose()
      {
         // The axes unmap again in their own Dispose. This first call is harmless because UnMap
         // can be repeated.
         UnlinkAll( );

         _isZoomingModeEnabledProperty.Dispose();

         _horizontalAxis.Dispose();
         _verticalAxis.Dispose();
      }

      #endregion
   }
}
