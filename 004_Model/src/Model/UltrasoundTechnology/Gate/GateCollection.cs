/*
 * Observable list of concrete gates that can also be read as IInternalGate through explicit
 * interface members.
 */
using BaseUtil.Net.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Minoza.Model.UltrasoundTechnology.Gate
{
   internal sealed class GateCollection : LocalObservableList<Gate>, IGateCollection
   {
      IInternalGate IReadOnlyList<IInternalGate>.this[int index] { get { return this[ index ]; } }

      IEnumerator<IInternalGate> IEnumerable<IInternalGate>.GetEnumerator()
      {
         return GetEnumerator();
      }

      public IInternalGate GetGate(GateID gateId)
      {
         // Linear search comparing each uint gate ID with the GateID cast to uint; yields default
         // when no gate matches.
         return this.FirstOrDefault<Gate>(g => g.ID == (uint)gateId);
      }

      public GateCollection()
         : base( null )
      {
      }

   }
}
