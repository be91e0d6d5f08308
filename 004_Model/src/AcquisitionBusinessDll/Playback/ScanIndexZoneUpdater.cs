/*
 * Keeps the C-scan cursor zone of a non-TFM group in step with its scan and index cursors.
 * SetCurrentGroup stores the group, attaches a PositionObserver whose callback is
 * OnCursorsZoneChanged, and captures the four cursor positions. SetUpdateZoneOnCursorChanges turns
 * pushing on or off. When it is on, each cursor move rebuilds the positions and sends them as an
 * ordered scan and index range to the group's single-context C-scan configurator. It then replays
 * all data with minimum thickness readings. TFM groups are left to TfmZoneCursorUpdater.
 */
using Minoza.BusinessCore.Pipeline;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Position;
using Minoza.Model.UltrasoundTechnology;
using System;
using System.Linq;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Unit;

namespace Minoza.Model.Playback
{
    internal class ScanIndexZoneUpdater : IDisposable
   {
      private readonly IPlaybackCommandManager _playbackCommandManager;
      private readonly IBusinessPipelineConfigurator _pipelineConfigurator;
      private Reading.Accessor.ScanIndexZoneParams _scanIndexZoneParams;
      private PositionObserver _positionObserver;
      /// <summary>
      /// False until SetUpdateZoneOnCursorChanges enables it; while false, cursor moves are
      /// ignored.
      /// </summary>
      private bool _updateZoneOnCursorChanges;
      private IInternalGroup _group;

      public ScanIndexZoneUpdater( IPlaybackCommandManager playbackCommandManager, IBusinessPipelineConfigurator pipelineConfigurator )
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
         // A null group or a TFM group leaves the previous group, observer and zone untouched.
         if ( group == null )
         {
            return;
         }

         if (group.GroupTechnology.Value == Technology.Tfm)
         {
            return;
         }

         positionAccessorBuilder.ThrowIfNull( "positionAccessorBuilder" );

         _group = group;

         // The previous observer is disposed before it is replaced, so its callback stops firing
         // for the old group.
         _positionObserver?.Dispose();
         _positionObserver = new PositionObserver( positionAccessorBuilder, UnitType.Distance );
         _positionObserver.InitializeWithGroup( group, OnCursorsZoneChanged );

         _scanIndexZoneParams = GetNewScanIndexZoneParams();
      }

      public void SetUpdateZoneOnCursorChanges( bool updateZoneOnCursorChanges )
      {
         _updateZoneOnCursorChanges = updateZoneOnCursorChanges;

         // Before any group is set, the parameters are null and count as empty, so enabling only
         // records the flag.
         if ( updateZoneOnCursorChanges && !IsScanIndexZoneEmpty() )
         {
            UpdateCursorsZone();
         }
      }

      private bool IsScanIndexZoneEmpty()
      {
         return _scanIndexZoneParams?.IsEmpty() ?? true;
      }

      private Reading.Accessor.ScanIndexZoneParams GetNewScanIndexZoneParams()
      {
         return new Reading.Accessor.ScanIndexZoneParams(
            _positionObserver.FindPosition( Data.AxisType.Scan, PositionType.Measure ),
            _positionObserver.FindPosition(Data.AxisType.Scan, PositionType.Reference),
            _positionObserver.FindPosition(Data.AxisType.Index, PositionType.Measure),
            _positionObserver.FindPosition(Data.AxisType.Index, PositionType.Reference));
      }

      /// <summary>
      /// The position argument is ignored; the zone is rebuilt from all four cursors.
      /// </summary>
      private void OnCursorsZoneChanged( double position )
      {
         if ( !_updateZoneOnCursorChanges )
         {
            return;
         }

         UpdateCursorsZone();
         _playbackCommandManager.PlayAllWithMinimumThicknessReadings();
      }

      private void UpdateCursorsZone()
      {
         if ( _group == null )
         {
            return;
         }

         _scanIndexZoneParams = GetNewScanIndexZoneParams();
         var group = _group;
         var configurator = _pipelineConfigurator.GetSingleContextCScanDataConfigurator(group.ID);
         // When no configurator exists for the group ID, the refreshed parameters are still stored
         // but nothing is sent.
         configurator?.SetCursorZone(ConvertCursorsZoneParams(_scanIndexZoneParams));
      }

      private static ScanIndexZoneParameters ConvertCursorsZoneParams( Reading.Accessor.ScanIndexZoneParams indexZoneParams )
      {
         indexZoneParams.ThrowIfNull( "indexZoneParams" );

         // Min and Max order each pair whichever side the cursors are on; for example, scan
         // reference 40 and measure 10 give scanStart 10 and scanEnd 40.
         var scanStart = Math.Min( indexZoneParams.ScanReferencePosition.Value,
            indexZoneParams.ScanMeasurePosition.Value );
         var scanEnd = Math.Max( indexZoneParams.ScanReferencePosition.Value,
            indexZoneParams.ScanMeasurePosition.Value );
         var indexStart = Math.Min( indexZoneParams.IndexReferencePosition.Value,
            indexZoneParams.IndexMeasurePosition.Value );
         var indexEnd = Math.Max( indexZoneParams.IndexReferencePosition.Value,
            indexZoneParams.IndexMeasurePosition.Value );

         return new ScanIndexZoneParameters( scanStart, scanEnd, indexStart, indexEnd );
      }
   }
}
