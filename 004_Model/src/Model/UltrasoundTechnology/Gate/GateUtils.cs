using System;
using Minoza.Model.Display.Colors;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.UltrasoundTechnology.Gate
{
   public static class GateUtils
   {
      public static Color GetGateColor( uint gateId )
      {
         switch ( (GateID)gateId )
         {
            case GateID.Gate_A:
               return UltrasoundColors.GateAColor;
            case GateID.Gate_B:
               return UltrasoundColors.GateBColor;
            case GateID.Gate_I:
               return UltrasoundColors.GateIColor;
            default:
               // Any other ID, including an unknown cast value, throws instead of falling back to
               // a default colour.
               throw new InvalidOperationException( $"GateId {gateId} is invalid." );
         }
      }
   }
}
