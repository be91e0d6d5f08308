/*
 * Does for TFM groups what ScanIndexZoneUpdater does for the others: it ties the C-scan cursors
 * zone to the depth and TFM index cursors. SetCurrentGroup attaches a PositionObserver and
 * captures the four cursor positions once into _zoneParams. That same object is sent to the
 * configurator on every later update. A cursor move pushes the zone and replays at the current
 * data cursor. The initial push from SetCurrentGroup and the push on enabling do not replay, and
 * no push happens while updates are off.
 */
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Position;
using Minoza.BusinessCore.Pipeline;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Unit;
using System;
using Minoza.Model.Data;
using Minoza.Model.Reading.Accessor;

namespace Minoza.Model.Playback
{
    internal sealed class TfmZoneCursorUpdater : IDisposable
   {
      private readonly IPlaybackCommandManager _playbackCommandManager;
      private readonly IBusinessPipelineConfigurator _pipelineConfigurator;
      private ZoneParams _zoneParams;
      private PositionObserver _positionObserver;
      private bool _updateZoneOnCursorChanges;
      private IInternalGroup _group;

      public TfmZoneCursorUpdater( IPlaybackCommandManager playbackCommandManager, IBusinessPipelineConfigurator pipelineConfigurator )
      {
         playbackCommandManager.ThrowIfNull( "playbackCommandManager" );
         pipelineConfigurator.ThrowIfNull( "pipelineConfigurator" );

         _playbackCommandManager = playbackCommandManager;
         _pipelineConfigurator = pipelineConfigurator;
      }

      public void Dispose()
      {
         _positionObserver?.Dispose();
      }

      public void SetCurrentGroup( IInternalGroup group, IPositionAccessorBuilder positionAccessorBuilder )
      {
         if ( group == null )
         {
            return;
         }

         // Non-TFM groups return early, leaving the stored group and observer unchanged.
         if (group.GroupTechnology.Value != Technology.Tfm)
         {
            return;
         }

         positionAccessorBuilder.ThrowIfNull( "positionAccessorBuilder" );

         _group = group;

         _positionObserver?.Dispose();
         _positionObserver = new PositionObserver( positionAccessorBuilder, UnitType.Distance );
         _positionObserver.InitializeWithGroup( group, OnCursorsZoneChanged );

         _zoneParams = new ZoneParams(
            _positionObserver.FindPosition( AxisType.Depth, PositionType.Measure ),
            _positionObserver.FindPosition( AxisType.Depth, PositionType.Reference ),
            _positionObserver.FindPosition( AxisType.TfmIndex, PositionType.Measure ),
            _positionObserver.FindPosition( AxisType.TfmIndex, PositionType.Reference ) );

         // Pushes the zone for the new group without replaying data, and only if updates are
         // already enabled.
         OnCursorsZoneChanged( false );
      }

      private static IndexDepthZoneParameters ConvertCursorsZoneParams( ZoneParams cursorsZoneParams )
      {
         cursorsZoneParams.ThrowIfNull("cursorsZoneParams");

         // One converter, built from the index reference unit, converts all four values to length.
         // They are passed as index reference, index measure, depth reference and depth measure,
         // in that order, without reordering.
         var converter = new UnitConverter<double>( UnitType.Length, cursorsZoneParams.IndexReferencePosition.Unit );
         return new IndexDepthZoneParameters(
            converter.Convert( cursorsZoneParams.IndexReferencePosition.Value ),
            converter.Convert( cursorsZoneParams.IndexMeasurePosition.Value ),
            converter.Convert( cursorsZoneParams.DepthReferencePosition.Value ),
            converter.Convert( cursorsZoneParams.DepthMeasurePosition.Value ) );
      }

      public void SetUpdateZoneOnCursorChanges( bool updateZoneOnCursorChanges )
      {
         // Setting the current value again returns early, so enabling twice pushes the zone only
         // once.
         if ( _updateZoneOnCursorChanges == updateZoneOnCursorChanges )
         {
            return;
         }

         _updateZoneOnCursorChanges = updateZoneOnCursorChanges;
         if ( updateZoneOnCursorChanges )
         {
            UpdateCursorsZone( _zoneParams );
         }
      }

      private void UpdateCursorsZone( ZoneParams zoneParams )
      {
         if ( _group == null )
         {
            return;
         }

         var group = _group;
         var configurator = _pipelineConfigurator.GetSingleContextCScanDataConfigurator(group.ID);
         configurator?.SetCursorsZone(ConvertCursorsZoneParams(zoneParams));
      }

      /// <summary>
      /// Observer callback; the position is ignored and the update replays data.
      /// </summary>
      private void OnCursorsZoneChanged( double position )
      {
         OnCursorsZoneChanged( true );
      }

      /// <summary>
      /// playData is true for cursor moves and false for the initial push from SetCurrentGroup.
      /// </summary>
      private void OnCursorsZoneChanged( bool playData )
      {
         if ( !_updateZoneOnCursorChanges )
         {
            return;
         }

         UpdateCursorsZone( _zoneParams );
         if ( playData )
         {
            _playbackCommandManager.PlayAtCurrentDataCursor();
         }
      }
   }
}
