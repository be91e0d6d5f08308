/*
 * Replays the readings at the current data cursor whenever the specimen's plate or pipe thickness
 * raises PropertyChanged, but only while the state machine is in the Acquiring state. Dispose must
 * be called to unsubscribe, because until then both thickness objects keep a reference to this
 * handler.
 */
using System;
using System.ComponentModel;
using BaseUtil.Net.Extensions;

namespace Minoza.Model.Playback
{
   internal sealed class ReadingUpdater : IDisposable
   {
      private readonly IReadOnlyStateMachine _stateMachine;
      private readonly Specimen.ISpecimen _specimen;
      private readonly IPlaybackCommandManager _playback;

      public ReadingUpdater( IReadOnlyStateMachine stateMachine, Specimen.ISpecimen specimen,
         IPlaybackCommandManager playback )
      {
         stateMachine.ThrowIfNull( null );
         specimen.ThrowIfNull( null );
         playback.ThrowIfNull( null );

         _stateMachine = stateMachine;
         _specimen = specimen;
         _playback = playback;

         _specimen.Plate.Thickness.PropertyChanged += Thickness_PropertyChanged;
         _specimen.Pipe.Thickness.PropertyChanged += Thickness_PropertyChanged;
      }

      public void Dispose()
      {
         _specimen.Plate.Thickness.PropertyChanged -= Thickness_PropertyChanged;
         _specimen.Pipe.Thickness.PropertyChanged -= Thickness_PropertyChanged;
      }

      /// <summary>
      /// The property name is not checked, so any change notification on either thickness object
      /// triggers a refresh.
      /// </summary>
      private void Thickness_PropertyChanged( object sender, PropertyChangedEventArgs e )
      {
         RefreshReadingsWhenThicknessChange();
      }

      private void RefreshReadingsWhenThicknessChange()
      {
         if ( _stateMachine.CurrentState != State.Acquiring )
         {
            return;
         }

         _playback.PlayAtCurrentDataCursor();
      }
   }
}
