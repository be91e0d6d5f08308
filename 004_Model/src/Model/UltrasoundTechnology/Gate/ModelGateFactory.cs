/*
 * Builds model gates around business gates and supplies the shared context each gate needs:
 * percentage mode, velocity, correction type, unit type and the playback command manager.
 */
using System;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore;
using Minoza.Model.Playback;

namespace Minoza.Model.UltrasoundTechnology.Gate
{
   internal class ModelGateFactory : IModelGateFactory
   {
      /// <summary>
      /// These are getters rather than values, so each Create reads whatever is current at that
      /// moment.
      /// </summary>
      private readonly Func<double> _percentageModeGetter;
      private readonly Func<IVelocity> _velocityGetter;
      private readonly IChoiceProperty<UltrasoundCorrectionType> _contextCorrectionType;
      private readonly IValueProperty<UltrasoundUnitType> _ultrasoundUnitType;
      private readonly IPlaybackCommandManager _playbackCommandManager;

      public ModelGateFactory( Func<double> percentageModeGetter, Func<IVelocity> velocityGetter, IChoiceProperty<UltrasoundCorrectionType> contextCorrectionType, IValueProperty<UltrasoundUnitType> ultrasoundUnitType, IPlaybackCommandManager playbackCommandManager )
      {
         if( null == velocityGetter )
            throw new ArgumentNullException( "velocityGetter" );
         if( null == contextCorrectionType )
            throw new ArgumentNullException( "contextCorrectionType" );
         if( null == ultrasoundUnitType )
            throw new ArgumentNullException( "ultrasoundUnitType" );

         _percentageModeGetter = percentageModeGetter;
         _velocityGetter = velocityGetter;
         _contextCorrectionType = contextCorrectionType;
         _ultrasoundUnitType = ultrasoundUnitType;
         _playbackCommandManager = playbackCommandManager;
      }

      public Gate Create(Minoza.BusinessCore.IGate businessGate, IObservableValue<double> contextRefractedAngle, IGateSynchronizerSourceUpdater synchronizerSourceUpdater, RectificationType rectificationType, AScanSynchronizationType ascanSynchronizationType)
      {
         // Samples the getters and the two property values at call time and passes plain values to
         // the gate. A gate created later therefore gets different settings than an earlier one if
         // they changed in between. The refracted angle is the only context passed as an
         // observable.
         return new Gate( businessGate, _percentageModeGetter(), _velocityGetter(), contextRefractedAngle, _contextCorrectionType.Value, _ultrasoundUnitType.Value, synchronizerSourceUpdater, _playbackCommandManager, rectificationType, ascanSynchronizationType);
      }
   }
}
